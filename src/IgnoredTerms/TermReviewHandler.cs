/*
 * Marks result groups as reviewed or not reviewed for one document, and records reviewed items
 * through an injected factory into a settable IgnoredTermList. A group without a parent is treated
 * as top-level: Review records and flags each child, and NotReview restores the children through
 * Common and clears their flags. A group with a parent is recorded or deleted on its own. The
 * ParentOnly variants record or delete just the given group, yet still set or clear the flag on it
 * and on every child. The properties must be set before reviewing.
 */
using Microsoft.Office.Interop.Word;
using Symenex.IQ.Build;
using System;
using System.Windows.Threading;
using Document = Microsoft.Office.Interop.Word.Document;

namespace Symenex.Filters.IgnoredTerms
{
    public class TermReviewHandler : IDisposable
    {
        private readonly IgnoredTermFactory _ignoredErrorFactory;

        public DocumentIQ DocumentIQ { get; set; }

        public object Document { get; set; }

        public DataObjectIQ DataObjectIQ { get; set; }

        public Dispatcher Dispatcher { get; set; }

        public IgnoredTermList IgnoredTermList { get; set; }

        public TermReviewHandler(IgnoredTermFactory ignoredErrorFactory)
        {
            _ignoredErrorFactory = ignoredErrorFactory;
        }

        public bool Review(GroupWordsIQ groupWordsIQ)
        {
            // A top-level group is neither added to the list nor flagged here, and only its
            // children are.
            if (groupWordsIQ.Parent == null)
            {
                AddChildrenToReviewedList(groupWordsIQ);
            }
            else
            {
                AddTermToIgnoreList(groupWordsIQ);
                groupWordsIQ.IsReviewed = true;
            }

            return true;
        }

        private void AddChildrenToReviewedList(GroupWordsIQ groupWordsIQ)
        {
            foreach (GroupWordsIQ child in groupWordsIQ.ChildrenWatch)
            {
                var ignoredErrorIQ = GetIgnoredTerm(child);
                IgnoredTermList.Add(ignoredErrorIQ);
                child.IsReviewed = true;
            }
        }

        private IgnoredTerm GetIgnoredTerm(GroupWordsIQ termToIgnore)
        {
            IgnoredTerm ignoredTerm = _ignoredErrorFactory.CreateIgnoredTerm(termToIgnore, (Document)Document, DataObjectIQ, DocumentIQ, Dispatcher);
            // The created term is linked back to the group it was made from, unlike the term built
            // in TermIgnoreHandler.
            ignoredTerm.GroupWordsIQ = termToIgnore;
            return ignoredTerm;
        }

        public bool ReviewParentOnly(GroupWordsIQ groupWordsIQ)
        {
            AddTermToIgnoreList(groupWordsIQ);

            foreach (GroupWordsIQ child in groupWordsIQ.ChildrenWatch)
            {
                child.IsReviewed = true;
            }
            groupWordsIQ.IsReviewed = true;
            return true;
        }

        /// <summary>
        /// Unlike Review, this method takes the list to delete from as a parameter instead of using
        /// the IgnoredTermList property.
        /// </summary>
        public bool NotReview(GroupWordsIQ groupWordsIQ, IgnoredTermList ignoredTermList, bool isUsedCombinedParentText = false)
        {
            if (groupWordsIQ.Parent == null)
            {
                Common.RestoreIgnoredChildren(groupWordsIQ, ignoredTermList, isUsedCombinedParentText);
                foreach (GroupWordsIQ child in groupWordsIQ.ChildrenWatch)
                {
                    child.IsReviewed = false;
                }
            }
            else
            {
                ignoredTermList.Delete(groupWordsIQ);
                groupWordsIQ.IsReviewed = false;
            }

            return true;
        }

        public bool NotReviewParentOnly(GroupWordsIQ groupWordsIQ, IgnoredTermList ignoredTermList, bool deleteWithAdditionalCheckByText = true)
        {
            // deleteWithAdditionalCheckByText is passed straight to Delete. Its default of true
            // differs from NotReview, which calls Delete with only the group.
            ignoredTermList.Delete(groupWordsIQ, deleteWithAdditionalCheckByText);
            groupWordsIQ.IsReviewed = false;
            foreach (GroupWordsIQ child in groupWordsIQ.ChildrenWatch)
            {
                child.IsReviewed = false;
            }
            return true;
        }

        /// <summary>
        /// The two checks are exact opposites, so for any group exactly one of review or unreview
        /// is enabled.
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
            IgnoredTerm ignoredTerm = GetIgnoredTerm(termToIgnore);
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
