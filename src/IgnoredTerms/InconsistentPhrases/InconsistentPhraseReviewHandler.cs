/*
 * Marks phrase results as reviewed or not reviewed and keeps an ignored-term list in step with
 * that flag. Results form a three-level tree, and both Review and NotReview act only on its
 * leaves. A root expands to all of its grandchildren, a middle node to its children, and a leaf
 * acts on itself. The Document, DocumentIQ, DataObjectIQ, Dispatcher and IgnoredTermList
 * properties must be set before Review, because every entry it adds is built from them. NotReview
 * instead takes the list to delete from as an argument.
 */
using System;
using System.Windows.Threading;

using Symenex.IQ.Extensions.IgnoredItem;
using Symenex.Filters.IgnoredTerms;
using Symenex.IQ.Build;

using Document = Microsoft.Office.Interop.Word.Document;

namespace Symenex.Filters.IgnoredTerms.InconsistentPhrases
{
    public class InconsistentPhraseReviewHandler : IDisposable
    {
        #region Properties

        public DocumentIQ DocumentIQ { get; set; }
        public Object Document { get; set; }
        public DataObjectIQ DataObjectIQ { get; set; }
        
        public Dispatcher Dispatcher { get; set; }

        public IgnoredTermList IgnoredTermList { get; set; }
        #endregion

        #region Members

        /// <summary>
        /// Builds the list entries. It is supplied once through the constructor, and Dispose does
        /// not clear it.
        /// </summary>
        private readonly IgnoredTermFactory _ignoredErrorFactory;

        #endregion

        #region Constructor

        public InconsistentPhraseReviewHandler(IgnoredTermFactory ignoredErrorFactory)
        {
            _ignoredErrorFactory = ignoredErrorFactory;
        }

        #endregion

        /// <summary>
        /// Always returns true. Example: called on a root with two children of three leaves each,
        /// it adds six entries and flags those six leaves. The root and the two middle nodes keep
        /// their own IsReviewed value.
        /// </summary>
        public bool Review(GroupWordsIQ groupWordsIQ)
        {
            if (groupWordsIQ.Parent == null)
            {
                foreach (var child in groupWordsIQ.ChildrenWatch)
                {
                    foreach (var grandchild in child.ChildrenWatch)
                    {
                        AddTermToIgnoreList(grandchild);
                        grandchild.IsReviewed = true;
                    }
                }
            }
            else if (groupWordsIQ.Parent != null)
            {
                if (groupWordsIQ.Parent.Parent == null)
                {
                    foreach (var child in groupWordsIQ.ChildrenWatch)
                    {
                        AddTermToIgnoreList(child);
                        child.IsReviewed = true;
                    }
                }
                else
                {
                    AddTermToIgnoreList(groupWordsIQ);
                    groupWordsIQ.IsReviewed = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Mirrors Review with the same depth rules, but deletes each leaf from the given list
        /// rather than from IgnoredTermList, and clears the leaf's flag. It also always returns
        /// true.
        /// </summary>
        public bool NotReview(GroupWordsIQ groupWordsIQ, IgnoredTermList ignoredTermList)
        {
            if (groupWordsIQ.Parent == null)
            {
                foreach (var child in groupWordsIQ.ChildrenWatch)
                {
                    foreach (var grandchild in child.ChildrenWatch)
                    {
                        ignoredTermList.Delete(grandchild);
                        grandchild.IsReviewed = false;
                    }
                }
            }
            else if (groupWordsIQ.Parent != null)
            {
                if (groupWordsIQ.Parent.Parent == null)
                {
                    foreach (var child in groupWordsIQ.ChildrenWatch)
                    {
                        ignoredTermList.Delete(child);
                        child.IsReviewed = false;
                    }
                }
                else
                {
                    ignoredTermList.Delete(groupWordsIQ);
                    groupWordsIQ.IsReviewed = false;
                }
            }

            return true;
        }

        /// <summary>
        /// These two checks read only the item's own IsReviewed flag. For a root or middle node
        /// they therefore reflect that node's flag, which Review and NotReview leave unchanged.
        /// </summary>
        public bool CanExecuteUnReviewForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return groupWordsIQ.IsReviewed;
        }

        public bool CanExecuteReviewForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return !groupWordsIQ.IsReviewed;
        }

        private void AddTermToIgnoreList(GroupWordsIQ termToIgnore)
        {
            // Document is cast to the Word interop Document type here, so a non-null value of any
            // other type makes this throw.
            var ignoredTerm = _ignoredErrorFactory.CreateIgnoredTerm(termToIgnore, (Document)Document, DataObjectIQ, DocumentIQ, Dispatcher);
            ignoredTerm.GroupWordsIQ = termToIgnore;

            IgnoredTermList.Add(ignoredTerm);
        }

        /// <summary>
        /// Drops only the document-related references; Dispatcher, IgnoredTermList and the factory
        /// stay set.
        /// </summary>
        public void Dispose()
        {
            DocumentIQ = null;
            Document = null;
            DataObjectIQ = null;
        }
    }
}
