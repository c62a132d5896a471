using System;
using System.Collections.Generic;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// A request or notice sent to the host about a document object (a paragraph to reprocess, new
    /// instances in paragraphs ...). AdditionalData holds the paragraph ids concerned.
    /// </summary>
    public class IQEventArgs : EventArgs, IDisposable
    {
        public IQEventArgs(string text, eDocumentObject documentObject, eDocumentOperation documentOperation, object data, List<string> additionalData)
        {
            Text = text;
            DocumentObject = documentObject;
            DocumentOperation = documentOperation;
            Data = data;
            AdditionalData = additionalData;
        }

        public string Text { get; private set; }
        public eDocumentObject DocumentObject { get; private set; }
        public eDocumentOperation DocumentOperation { get; private set; }
        public object Data { get; private set; }
        public List<string> AdditionalData { get; private set; }

        public void Dispose()
        {
            Data = null;
            AdditionalData = null;
        }
    }

    /// <summary>
    /// Raised by a paragraph when it is restarted (reprocessed) or disposed.
    /// </summary>
    public class IQEventArgsPosition : EventArgs
    {
    }

    /// <summary>
    /// Raised by a group of words when its state changes.
    /// </summary>
    public class IQEventOperation : EventArgs
    {
        public IQEventOperation(eOperation operation)
        {
            Operation = operation;
        }

        public eOperation Operation { get; private set; }
    }
}
