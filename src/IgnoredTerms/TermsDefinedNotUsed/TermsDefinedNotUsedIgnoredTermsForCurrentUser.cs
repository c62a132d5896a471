/*
 * A TermsDefinedNotUsed filter tied to the current user's custom list under the key
 * "IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST". It decides each term against that list and offers one
 * menu command that takes a term off the list.
 */
namespace Symenex.Filters.IgnoredTerms.TermsDefinedNotUsed
{
    using System.Collections.Generic;
    using IQ.Build;

    public class TermsDefinedNotUsedIgnoredTermsForCurrentUser : Symenex.Filters.TermsDefinedNotUsed
    {
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            // Negated lookup: returns true when TextAll is not on the current user's list, and
            // false when it is.
            return !Common.TermWasIgnoredForCurrentUser(DataObjectIQ, parentNew.TextAll, "IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST") ? true : false;
        }

        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            // One menu group, under key 0; its single entry pairs the execute delegate with its
            // can-execute delegate.
            return new Dictionary<int, Dictionary<string, object[]>>
            {
                {
                    0, new Dictionary
                    <string, object[]>
                    {
                        {
                            Properties.Resources.REMOVE_FROM_CUSTOM_LIST, new object[]
                            {
                                (Function_Bool_1P_GroupWordsIQ) RemoveFromTheCustomList,
                                (Function_Bool_1P_GroupWordsIQ) CanExecuteRemoveFromTheCustomList
                            }
                        }
                    }
                }
            };
        }

        private bool RemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            var listRemoved = Common.RemoveFromTheCustomList(DataObjectIQ, groupWordsIQ, "IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST");
            // Every result with this term is removed, whether or not Common reported taking
            // anything off the list; that report is what is returned.
            Common.RemoveAllTerms(groupWordsIQ, Dispatcher);
            return listRemoved;
        }

        private bool CanExecuteRemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            // The remove command is enabled for every term.
            return true;
        }
    }
}
