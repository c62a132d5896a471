/*
 * Shows terms from the inconsistent-formatting check that the current user has put in a custom
 * list, and lets the user take them out again. The parent test returns true for terms that are
 * absent from that list, and children are never reported as ignored. One menu command, under key
 * 0, removes the term from the list and then clears its entries.
 */
using Symenex.IQ.Build;
using System.Collections.Generic;
using Symenex.IQ.Extensions;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.IgnoredTerms.TermsDefinedInconsistentFormatting;
using Symenex.Filters.Properties;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedInconsistentFormatting
{
    public class TermsDefinedInconsistentFormattingIgnoredTermsForCurrentUser : Symenex.Filters.TermsDefinedInconsistentFormatting
    {
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            // True when the term's full text is not in the user's list for this check, so a true
            // result marks the terms that are not in the list.
            if (!Common.TermWasIgnoredForCurrentUser(DataObjectIQ, parentNew.TextAll, FilterDatabaseFields.IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST.ToString()))
                return true;

            return false;
        }
        protected override bool ChildTermWasIgnored(GroupWordsIQ child, GroupWordsIQ parent)
        {
            return false;
        }

        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> returnList = new Dictionary<int, Dictionary<string, object[]>>();
            var _delegates = new Dictionary<string, object[]>();
            // Each menu entry pairs the action delegate with its can-execute delegate, and the
            // can-execute delegate here always allows the action.
            _delegates.Add(Resources.REMOVE_FROM_CUSTOM_LIST, new Function_Bool_1P_GroupWordsIQ[] { new Function_Bool_1P_GroupWordsIQ(RemoveFromTheCustomList), new Function_Bool_1P_GroupWordsIQ(CanExecuteRemoveFromTheCustomList) });
            returnList.Add(0, _delegates);
            return returnList;
        }

        private bool RemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            var result = Common.RemoveFromTheCustomList(DataObjectIQ, groupWordsIQ, FilterDatabaseFields.IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST.ToString());

            // RemoveAllTerms runs whatever the list removal returned, and the removal result is
            // what the method returns.
            Common.RemoveAllTerms(groupWordsIQ, Dispatcher);
            return result;
        }
        private bool CanExecuteRemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }
    }
}
