/*
 * Adds a document-level restore command to the inherited section-terms filter. The menu action
 * deletes a term from the cached ignored list for the data object, drops the term from its result
 * level and refreshes the view. The command is enabled only while
 * Common.DisableDocumentIgnoreFileExists returns false.
 */
using System.Collections.Generic;
using Symenex.IQ.Build;
using Symenex.Filters.Properties;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedSectionNoOrder
{
    public class TermsDefinedSectionNoOrderIgnoredTermsForDocument : Symenex.Filters.TermsDefinedSectionNoOrder
    {
        /// <summary>
        /// Returns the negation of TermWasIgnoredForCurrentDocument, so a parent counts here only
        /// when that check is false.
        /// </summary>
        protected override bool ParentTermWasIgnored(GroupWordsIQ parent)
        {
            if (!TermWasIgnoredForCurrentDocument(parent))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the context menu choices for the filter
        /// </summary>
        /// <returns>The context menu choices.</returns>
        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var menuItems = new Dictionary<int, Dictionary<string, object[]>>();

            // Key 0 holds a single entry whose array pairs the action with its can-execute check,
            // in that order.
            var dictionary1 = new Dictionary<string, object[]> {{Resources.RESTORE_FROM_CURRENT_DOCUMENT,
                                                                    new Function_Bool_1P_GroupWordsIQ[]{RestoreFromCurrentDocument,CanExecuteRestoreFromCurrentDocument}}};
            menuItems.Add(0, dictionary1);
            return menuItems;
        }

        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            // The term is deleted from the cached list first, then removed from its level, then
            // the view is refreshed; the result is always true.
            IgnoredTermList ignoredTermList = Common.GetCachedTermsDefinedSectionNoOrderIgnoredErrorList(DataObjectIQ);
            ignoredTermList.Delete(groupWordsIQ);
            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);
            return true;
        }

        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return !Common.DisableDocumentIgnoreFileExists();
        }
    }
}
