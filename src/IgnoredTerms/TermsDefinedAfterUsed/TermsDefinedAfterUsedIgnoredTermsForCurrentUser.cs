/*
 * Specializes the terms-defined-after-used filter around the per-user list keyed
 * "IGNORED_TERMS_DEFINED_AFTER_USED_LIST". The parent check consults that list, and no child is
 * ever reported as ignored. The single menu command removes a term from the list and then clears
 * its terms from the view.
 */
#region Using Directives

using System.Collections.Generic;
using Symenex.Filters.Properties;
using Symenex.IQ.Build;

#endregion

namespace Symenex.Filters.IgnoredTerms.TermsDefinedAfterUsed
{
    public class TermsDefinedAfterUsedIgnoredTermsForCurrentUser : Symenex.Filters.TermsDefinedAfterUsed
    {
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            // Returns true when the parent's full text is not found in the current user's list,
            // and false when it is.
            if (Common.TermWasIgnoredForCurrentUser(DataObjectIQ, parentNew.TextAll,
                                                    "IGNORED_TERMS_DEFINED_AFTER_USED_LIST") == false)
            {
                return true;
            }

            return false;
        }

        protected override bool ChildTermWasIgnored(GroupWordsIQ child, GroupWordsIQ parent)
        {
            return false;
        }

        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> groupOfMenuCommands =
                new Dictionary<int, Dictionary<string, object[]>>();

            Dictionary<string, object[]> groupCommands = new Dictionary<string, object[]>();

            // The object array pairs the execute delegate with its can-execute check, and both
            // take the selected group.
            groupCommands.Add(Resources.REMOVE_FROM_CUSTOM_LIST, new object[]
                {
                    (Function_Bool_1P_GroupWordsIQ)RemoveFromTheCustomList,
                    (Function_Bool_1P_GroupWordsIQ)CanExecuteRemoveFromTheCustomList
                });

            groupOfMenuCommands.Add(0, groupCommands);

            return groupOfMenuCommands;
        }

        private bool RemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            bool termRemoved = Common.RemoveFromTheCustomList(DataObjectIQ, groupWordsIQ,
                                                              "IGNORED_TERMS_DEFINED_AFTER_USED_LIST");
            // This runs whether or not the list removal succeeded, and the returned flag reports
            // only the list removal.
            Common.RemoveAllTerms(groupWordsIQ, Dispatcher);

            return termRemoved;
        }

        private bool CanExecuteRemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }
    }
}
