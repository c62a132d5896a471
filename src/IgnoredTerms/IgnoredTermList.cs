/*
 * Holds ignored terms and decides whether one is already ignored. A candidate matches a stored
 * item when the serialized paragraph id, the parent-term text and the term text are all ordinally
 * equal. Deletes scan from the end and remove only the first match found. Each removal is made at
 * the same index in IgnoredItems and in the adapter, which keeps the two aligned.
 */
using System;
using System.Linq;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.IgnoredItem;

namespace Symenex.Filters.IgnoredTerms
{
    public class IgnoredTermList : IgnoredItemList
    {
        public IgnoredTermList(IgnoredItemListAdapter ignoredItemListAdapter) : base(ignoredItemListAdapter)
        {
            
        }

        // Defaults to false.
        public bool CheckParentTermForMatches { get; set; }

        public override bool ThereIsIgnoredItemInIgnoredItemList(IgnoredItem ignoredItem)
        {
            var ignoredTerm = ignoredItem as IgnoredTerm;
            // An item that is not an IgnoredTerm yields false; otherwise items are filtered by
            // paragraph id, then checked for a term match.
            return ignoredTerm != null && IgnoredItems.Where(item => PositionedParagraphIdMatches(item as IgnoredTerm, ignoredTerm)).Any(item => TermMatches(item as IgnoredTerm, ignoredTerm));
        }

        private  bool TermMatches(IgnoredTerm item, IgnoredTerm ignoredTerm)
        {
            var matches = false;
            // If either ParentTerm is null, the result is false even when the Term texts are
            // equal. Two empty parent texts do compare equal.
            if (item.ParentTerm != null && ignoredTerm.ParentTerm != null)
            {
                matches = (string.Compare(item.ParentTerm.Text, ignoredTerm.ParentTerm.Text,
                                          StringComparison.Ordinal) == 0);
            }
            return (matches && (String.Compare(item.Term.Text, ignoredTerm.Term.Text,
                                              StringComparison.Ordinal) == 0));
        }

        public override void Delete(IgnoredItem ignoredTerm)
        {
            var item = ignoredTerm as IgnoredTerm;
            // Iterating backwards removes the last matching item, and RemoveAt never shifts an
            // index that is still to be visited.
            for (int i = IgnoredItems.Count - 1; i >= 0; i--)
            {
                var ignoredItem = IgnoredItems[i] as IgnoredTerm;
                if (TermMatches(item, ignoredItem) && PositionedParagraphIdMatches(item, ignoredItem))
                {
                    IgnoredItems.RemoveAt(i);
                    IgnoredItemListAdapter.DeleteIgnoredItem(i);
                    return;
                }
            }
        }

        private bool PositionedParagraphIdMatches(IgnoredTerm ignoredTerm, IgnoredTerm ignoredTerm_)
        {
            return string.Compare(ignoredTerm.SerializedPositionedParagraphId, ignoredTerm_.SerializedPositionedParagraphId, StringComparison.Ordinal) == 0;
        }


        public override void Delete(GroupWordsIQ groupWordsIQ)
        {
            // The default path also allows the hashed-text fallback.
            Delete(groupWordsIQ, withAdditionalCheckByText: true);
        }

        /// <summary>
        /// If any other reasons for delete require that it NOT be deleted by the text comparison
        /// then this must be set to false.
        /// </summary>
        /// <param name="groupWordsIQ"></param>
        /// <param name="withAdditionalCheckByText"></param>
        public void Delete(GroupWordsIQ groupWordsIQ, bool withAdditionalCheckByText)
        {
            for (int i = IgnoredItems.Count - 1; i >= 0; i--)
            {
                var ignoredItem = IgnoredItems[i] as IgnoredTerm;
                // Reference comparison against the GroupWordsIQ recorded on the item.
                if (groupWordsIQ == ignoredItem.GroupWordsIQ)
                {
                    IgnoredItems.RemoveAt(i);
                    IgnoredItemListAdapter.DeleteIgnoredItem(i);
                    return;
                }
                // The text fallback applies only to top-level groups and ignores paragraph ids. A
                // group with text " Foo " matches an item whose Term.Text is the 64-bit hash of
                // "Foo", which is how IgnoredTermFactory stores terms.
                if (groupWordsIQ.Parent == null)
                {
                    if (withAdditionalCheckByText)
                    {
                        if (string.Compare(Common.RemoveInvalidXmlChars(groupWordsIQ.TextAll).Trim().GetHashCode64().ToString(), ignoredItem.Term.Text, StringComparison.Ordinal) == 0)
                        {
                            IgnoredItems.RemoveAt(i);
                            IgnoredItemListAdapter.DeleteIgnoredItem(i);
                            return;
                        }
                    }
                }
            }
        }
    }
}
