/*
 * Reconciles a stored IgnoredTermList with a filter's live cached results. Each saved entry is
 * either re-bound to a matching live GroupWordsIQ or deleted from the list. Matching compares the
 * 64-bit hash string of a group's cleaned, trimmed text with the entry's Term or ParentTerm text.
 * Entries with a serialized paragraph position must also match a position rebuilt from the live
 * candidates, while the others need only a text match. IgnoredTermList must be set, and the
 * filter's CachedDataResult filled, before RemoveInvalidAndMapToLive runs.
 */
using System.Linq;
using System.Windows.Threading;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.IgnoredItem;
using System;
using System.Collections.Generic;

namespace Symenex.Filters.IgnoredTerms
{
    public class RemoveInvalidItems : IRemoveInvalidAndMapToLive
    {
        private readonly IFilter _filter;

        public DataObjectIQ DataObjectIQ { get; set; }

        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Read and pruned in place by RemoveInvalidAndMapToLive.
        /// </summary>
        public IgnoredTermList IgnoredTermList { get; set; }

        public RemoveInvalidItems(IFilter filter)
        {
            _filter = filter;
        }

        public void RemoveInvalidAndMapToLive()
        {
            // The loop walks backwards so that deleting the current entry does not shift the
            // indices still to be visited.
            for (int i = IgnoredTermList.IgnoredItems.Count - 1; i >= 0; i--)
            {
                var ignoredTerm = IgnoredTermList.IgnoredItems[i] as IgnoredTerm;
                if (!String.IsNullOrEmpty(ignoredTerm.SerializedPositionedParagraphId))
                {
                    List<ParagraphIdIQ> ignoredTermParagraphIdLoad = ParagraphIdIQ.GetParagraphIdIQPositioned(ignoredTerm.SerializedPositionedParagraphId);

                    string parent = string.Empty;
                    if (ignoredTerm.ParentTerm != null)
                    {
                        parent = ignoredTerm.ParentTerm.Text;
                    }
                    List<GroupWordsIQ> parentTerm;
                    // A stored parent text means the entry was saved as a child, so the candidates
                    // are the children of matching parents. Otherwise the candidates are top-level
                    // results whose hash equals the entry's own text.
                    if (!string.IsNullOrEmpty(parent))
                    {
                        parentTerm = GetAllInstancesOfTerm(ignoredTerm);
                    }
                    else
                    {
                        parentTerm = GetParentTerm(ignoredTerm);
                    }
                    // Candidates are sorted into document order before GetLiveList numbers
                    // positions within paragraphs. found is later used as an index into this
                    // sorted list.
                    parentTerm.Sort(DocumentIQ.GetComparisonGroupPosition());
                    List<ParagraphIdIQ> liveTermsHashFirstWordOfParentTerm = GetLiveList(parentTerm);

                    int found;
                    // found is used as an index into parentTerm. This relies on GetLiveList
                    // producing one entry per sorted candidate, in the same order.
                    if (!ParagraphIdIQ.ValidateObject(liveTermsHashFirstWordOfParentTerm, ignoredTermParagraphIdLoad, 
                        ParagraphIdIQ.eMatchOption.MatchOnAllDetails, out found))
                    {
                        // No saved position matches a live one, so the entry is dropped.
                        IgnoredTermList.Delete(ignoredTerm);
                    }
                    else
                    {
                        // The entry is bound to the value returned by CreateCopy, not to the
                        // result-tree instance.
                        GroupWordsIQ foundTerm = parentTerm[found].CreateCopy();
                        ignoredTerm.GroupWordsIQ = foundTerm;
                    }
                }
                else
                {
                    List<GroupWordsIQ> parentTerm;
                    // This branch checks ParentTerm for null before reading its text, like the
                    // positioned branch above.
                    if (ignoredTerm.ParentTerm != null && !String.IsNullOrEmpty(ignoredTerm.ParentTerm.Text))
                    {
                        parentTerm = GetAllInstancesOfTerm(ignoredTerm);
                    }
                    else
                    {
                        parentTerm = GetParentTerm(ignoredTerm);
                    }

                    // No live candidate exists, so the entry is dropped.
                    if(parentTerm.Count == 0)
                    {
                        IgnoredTermList.Delete(ignoredTerm); 
                    }
                    else
                    {
                        string term;
                        // Binds the first candidate whose hash matches the entry's own text. The
                        // variable term only holds the cleaned text and is not read afterwards.
                        foreach (GroupWordsIQ current in parentTerm.Where(current => (term = Common.RemoveInvalidXmlChars(current.TextAll).Trim()).GetHashCode64().ToString() == ignoredTerm.Term.Text))
                        {
                            ignoredTerm.GroupWordsIQ = current;
                            break;
                        }
                        // When no candidate matched and the entry had no bound group, it is
                        // deleted.
                        if (ignoredTerm.GroupWordsIQ == null)
                            IgnoredTermList.Delete(ignoredTerm);
                    }
                }
            }
        }

        /// <summary>
        /// Collects every child of every top-level cached result whose hash equals ParentTerm.Text.
        /// Duplicate parents each contribute all of their children. This method is virtual so
        /// subclasses can search at another depth.
        /// </summary>
        protected virtual List<GroupWordsIQ> GetAllInstancesOfTerm(IgnoredTerm ignoredTerm)
        {
            var result = new List<GroupWordsIQ>();
            foreach (GroupWordsIQ term in _filter.CachedDataResult.Results.Keys.ToList<GroupWordsIQ>())
            {
                string text = Common.RemoveInvalidXmlChars(term.TextAll).Trim();
                if (text.GetHashCode64().ToString() == ignoredTerm.ParentTerm.Text)
                {
                    foreach (GroupWordsIQ nestedTerm in term.Children.Keys)
                    {
                        result.Add(nestedTerm);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the top-level cached results whose cleaned text hashes to Term.Text. Duplicates
        /// are all included.
        /// </summary>
        private List<GroupWordsIQ> GetParentTerm(IgnoredTerm ignoredTerm)
        {
            var result = new List<GroupWordsIQ>();
            foreach (GroupWordsIQ term in _filter.CachedDataResult.Results.Keys.ToList<GroupWordsIQ>())
            {
                string text = Common.RemoveInvalidXmlChars(term.TextAll).Trim();
                if (text.GetHashCode64().ToString() == ignoredTerm.Term.Text)
                {
                    result.Add(term);
                }                
            }
            return result;
        }

        /// <summary>
        /// Builds one paragraph id per term, copied with that term's detail. Consecutive terms in
        /// the same paragraph are numbered 0, 1, 2, and the count resets to 0 at each change of
        /// paragraph. For example, terms in paragraphs A, A, B, A get positions 0, 1, 0, 0. The
        /// input must therefore be sorted for the count to mean order within a paragraph.
        /// </summary>
        private List<ParagraphIdIQ> GetLiveList(List<GroupWordsIQ> ignoredTerms)
        {
            var result = new List<ParagraphIdIQ>();
            int positionInParagraph = 0;
            for (int i = 0; i < ignoredTerms.Count; i++)
            {
                GroupWordsIQ ignoredTerm = ignoredTerms[i];
                if (i != 0)
                {
                    GroupWordsIQ previous = ignoredTerms[i - 1];
                    positionInParagraph = previous.FirstWord.Sentence.Paragraph == ignoredTerm.FirstWord.Sentence.Paragraph
                                              ? positionInParagraph + 1
                                              : 0;
                }
                var paragrpahId = ignoredTerm.FirstWord.Sentence.Paragraph.ParagraphId.CopyWithDetail(ignoredTerm);

                paragrpahId.PositionInParagraph = positionInParagraph;
                result.Add(paragrpahId);
            }
            return result;
        }
    }
}
