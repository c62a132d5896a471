/*
 * Narrows the candidate lookup used by RemoveInvalidItems to one level deeper. It hashes the
 * cleaned, trimmed text of each child of every cached top-level result and compares that hash
 * string with the ignored term's parent text. On a match it returns that child's own children, and
 * it stops at the first match found.
 */
using System.Linq;
using System.Windows.Threading;
using Symenex.IQ.Build;
using System.Collections.Generic;

namespace Symenex.Filters.IgnoredTerms.InconsistentPhrases
{
    public class RemoveInvalidInconsistentReviewedItems : RemoveInvalidItems
    {
        private readonly IFilter _filter;

        public RemoveInvalidInconsistentReviewedItems(IFilter filter)
            : base(filter)
        {
            _filter = filter;
        }

        protected override List<GroupWordsIQ> GetAllInstancesOfTerm(IgnoredTerm ignoredTerm)
        {
            var result = new List<GroupWordsIQ>();
            bool found = false;

            foreach (GroupWordsIQ parent in _filter.CachedDataResult.Results.Keys.ToList())
            {
                foreach (GroupWordsIQ child in parent.Children.Keys)
                {
                    string text = Common.RemoveInvalidXmlChars(child.TextAll).Trim();
                    // Only the first matching child in the first matching parent contributes. The
                    // found flag lets the outer loop stop as well, so any later duplicates are
                    // never returned.
                    if (text.GetHashCode64().ToString() == ignoredTerm.ParentTerm.Text)
                    {
                        foreach (GroupWordsIQ nestedTerm in child.Children.Keys)
                        {
                            result.Add(nestedTerm);
                        }
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }
            return result;
        }
    }
}
