/*
 * A variant of the reference-mapped-document filter that lists the documents ignored for the
 * current document instead of hiding them. It inverts the parent-ignore check so that only ignored
 * parents load into the visible result. It replaces the whole menu with a single restore command,
 * which deletes the ignore entry and drops the group from the view.
 */
using System.Collections.Generic;
using Symenex.IQ.Build;
using System;

namespace Symenex.Filters.IgnoredTerms.ReferencesMappedDocument
{
    public class ReferencesMappedDocumentIgnoredTermsForDocument : Filters.ReferencesMappedDocument
    {
        protected override bool ParentTermWasIgnored(GroupWordsIQ parent)
        {
            string text = Common.RemoveInvalidXmlChars(parent.TextAll).Trim();
            // Returns true when the text is not in the ignored list.
            // LoadResults_ReferencesMappedDocument then skips that parent, so only ignored
            // document names remain.
            if (!TermWasIgnoredForCurrentDocument(text))           
                return true;
            
            return false;
        }

        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<String, Object[]>> menuCommands = new Dictionary<int, Dictionary<String, Object[]>>();
            Dictionary<String, Object[]> menuOptions = new Dictionary<String, Object[]>();

            menuOptions.Add(Properties.Resources.RESTORE_FROM_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument), new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument) });

            menuCommands.Add(0, menuOptions);
            return menuCommands;
        }

        /// <summary>
        /// Removes the entry from the cached ignored-error list, then takes the group out of its
        /// result level and refreshes the view. It always reports success.
        /// </summary>
        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
			IgnoredTerms.IgnoredTermList ignoredTermList = Common.GetCachedReferencesMappedDocumentIgnoredErrorList(DataObjectIQ);
            ignoredTermList.Delete(groupWordsIQ);
            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);
            return true;
        }

        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
			// Restore is available only while Common.DisableDocumentIgnoreFileExists returns
			// false.
			return !Common.DisableDocumentIgnoreFileExists();
        }
   }
}
