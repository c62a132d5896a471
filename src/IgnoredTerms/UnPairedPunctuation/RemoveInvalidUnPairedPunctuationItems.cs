/*
 * Finds every cached unpaired-punctuation entry whose combined parent text matches an ignored
 * term, and returns the children of each matching entry for removal.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.IQ.Build;
namespace Symenex.Filters.IgnoredTerms.UnPairedPunctuation
{
    public class RemoveInvalidUnPairedPunctuationItems : RemoveInvalidItems
    {
        private readonly IFilter _filter;
        public RemoveInvalidUnPairedPunctuationItems(IFilter filter) : base(filter)
        {
            _filter = filter;
        }

        protected override List<GroupWordsIQ> GetAllInstancesOfTerm(IgnoredTerm ignoredTerm)
        {
            var termsToRemove = new List<GroupWordsIQ>();

            string parentTerm;

            foreach (GroupWordsIQ entry in _filter.CachedDataResult.Results.Keys.ToList())
            {
                parentTerm = Common.GetCombinedParentText(entry);

                // The stored ParentTerm.Text is compared with GetHashCode64 of the combined text
                // in string form, so the ignore list holds that hashed form rather than the text
                // itself.
                if (parentTerm.GetHashCode64().ToString() == ignoredTerm.ParentTerm.Text)
                {
                    foreach (var keyValuePair in entry.Children)
                    {
                        termsToRemove.Add(keyValuePair.Key);
                    }
                }
            }
            return termsToRemove;
        }

    }
}
