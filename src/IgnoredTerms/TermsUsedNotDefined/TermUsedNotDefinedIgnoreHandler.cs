/*
 * Ignores an undefined-term entry. It first adds the entry to the ignore list through the base
 * class, then removes it from its result level and refreshes the view.
 */
using Symenex.IQ.Build;

namespace Symenex.Filters.IgnoredTerms.TermsUsedNotDefined
{
    public class TermUsedNotDefinedIgnoreHandler : TermIgnoreHandler
    {
        public TermUsedNotDefinedIgnoreHandler(IgnoredTermFactory ignoredErrorFactory) : base(ignoredErrorFactory){}

        public override bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            AddTermToIgnoreList(groupWordsIQ);

            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);

            Common.RefreshView(groupWordsIQ, true);

            return true;
        }
    }
}
