namespace Symenex.Helpers.Events.Arguments
{
    /// <summary>
    /// Published by the host before a document closes.
    /// </summary>
    public class DocumentBeforeCloseArgs
    {
        public DocumentBeforeCloseArgs(string documentFullPath)
        {
            DocumentFullPath = documentFullPath;
        }

        public string DocumentFullPath { get; private set; }
    }
}
