/*
 * Two result views built on the base filter that list only the terms it would otherwise hide: one
 * keeps terms on the current user's custom ignore list, the other keeps terms ignored for the
 * current document. Each inverts ParentTermWasIgnored, so during the visible load a term is
 * skipped unless its list holds it. Each replaces the base menu with one undo command that takes
 * the term out of its list and then drops the matching entries from the shown results.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using Symenex.IQ.Build;
using Symenex.Filters.Properties;
using Symenex.Filters.IgnoredTerms;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedButNotCapitalized
{
    public class TermsDefinedButNotCapitalizedIgnoredTermsForCurrentUser : Symenex.Filters.TermsDefinedButNotCapitalized
    {
        /// <summary>
        /// Returns true, meaning skip, when the term's TextAll is not in the user list under the
        /// IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST key, so only listed terms stay.
        /// </summary>
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (!Common.TermWasIgnoredForCurrentUser(DataObjectIQ, parentNew.TextAll, "IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST"))
                return true;
            return false;
        }
        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var functionKeyValues = new Dictionary<int, Dictionary<string, object[]>>();
            var headerKeyValues = new Dictionary<string, object[]>();
            var functions = new[] { new Function_Bool_1P_GroupWordsIQ(RemoveFromTheCustomList), new Function_Bool_1P_GroupWordsIQ(CanExecuteRemoveFromTheCustomList) };
            headerKeyValues.Add(Properties.Resources.REMOVE_FROM_CUSTOM_LIST, functions);
            functionKeyValues.Add(0, headerKeyValues);
            return functionKeyValues;
        }
        /// <summary>
        /// Returns the removal result from Common; the shown entries are cleared through
        /// Common.RemoveAllTerms whatever that result is.
        /// </summary>
        bool RemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            var result = Common.RemoveFromTheCustomList(DataObjectIQ, groupWordsIQ, "IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST");
            Common.RemoveAllTerms(groupWordsIQ, Dispatcher);
            return result;
        }
        bool CanExecuteRemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }
    }
    public class TermsDefinedButNotCapitalizedIgnoredTermsForDocument : Symenex.Filters.TermsDefinedButNotCapitalized
    {
        /// <summary>
        /// Same inversion as the user view, but checked against the cached document ignore list,
        /// with the symbol translation the base check applies.
        /// </summary>
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (!TermWasIgnoredForCurrentDocument(parentNew))
                return true;
            return false;
        }
        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var functionKeyValues = new Dictionary<int, Dictionary<string, object[]>>();
            var headerKeyValues = new Dictionary<string, object[]>();
            var stDependents = new[] { new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument), new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument) };
            headerKeyValues.Add(Properties.Resources.RESTORE_FROM_CURRENT_DOCUMENT, stDependents);
            functionKeyValues.Add(0, headerKeyValues);
            return functionKeyValues;
        }
        bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            var ignoreErrorList = Common.GetCachedTermsDefinedButNotCapitalizedIgnoredErrorList(DataObjectIQ);
            ignoreErrorList.Delete(groupWordsIQ);
            RemoveAllTerms(groupWordsIQ);
            return true;
        }
        /// <summary>
        /// Matches are gathered first and removed in a second loop, because removing from Results
        /// while the foreach enumerates it would break the loop; the text match is exact and
        /// case-sensitive, and the view is refreshed once per removed entry.
        /// </summary>
        void RemoveAllTerms(GroupWordsIQ groupWordsIQ)
        {
            var currectResult = groupWordsIQ.DataResult;
            var pairsUnwantedToRemove = new List<GroupWordsIQ>();
            foreach (var item in currectResult.Results)
            {
                var currentTerm = item.Key.TextAll;
                if (currentTerm == groupWordsIQ.TextAll)
                    pairsUnwantedToRemove.Add(item.Key);
            }
            foreach (GroupWordsIQ unwanted in pairsUnwantedToRemove)
            {
                currectResult.RemoveGroupWordsIQFromLevel(unwanted);
                Common.RefreshView(groupWordsIQ, false);
            }
        }
        /// <summary>
        /// Restoring is offered only when the file that disables document ignores is absent.
        /// </summary>
        bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return !Common.DisableDocumentIgnoreFileExists();
        }
    }
}
