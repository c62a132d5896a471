/*
 * Ignores a result group for one document. The caller first sets the document, data objects,
 * dispatcher and target IgnoredTermList. Ignore then builds an ignored term through the injected
 * factory, adds it to that list, removes the group from its result level and refreshes the view.
 * Dispose clears the document references but leaves Dispatcher and IgnoredTermList set.
 */
using Microsoft.Office.Interop.Word;
using Symenex.IQ.Build;
using System;
using System.Windows.Threading;
using Document = Microsoft.Office.Interop.Word.Document;

namespace Symenex.Filters.IgnoredTerms
{
    public class TermIgnoreHandler : IDisposable
    {
        protected readonly IgnoredTermFactory _ignoredErrorFactory;

        public DocumentIQ DocumentIQ { get; set; }

        public object Document { get; set; }

        public DataObjectIQ DataObjectIQ { get; set; }

        public Dispatcher Dispatcher { get; set; }

        public IgnoredTermList IgnoredTermList { get; set; }

        public TermIgnoreHandler(IgnoredTermFactory ignoredErrorFactory)
        {
            _ignoredErrorFactory = ignoredErrorFactory;
        }

        public virtual bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            AddTermToIgnoreList(groupWordsIQ);
            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);
            return true;
        }

        protected virtual void AddTermToIgnoreList(GroupWordsIQ termToIgnore)
        {
            // Document is cast to a Word Document here, so a non-null value of any other type
            // makes this call throw.
            IgnoredTerm ignoredTerm = _ignoredErrorFactory.CreateIgnoredTerm(termToIgnore, (Document)Document, DataObjectIQ, DocumentIQ, Dispatcher);
            IgnoredTermList.Add(ignoredTerm);
        }

        public void Dispose()
        {
            DocumentIQ = null;
            Document = null;
            DataObjectIQ = null;
        }
    }
}
