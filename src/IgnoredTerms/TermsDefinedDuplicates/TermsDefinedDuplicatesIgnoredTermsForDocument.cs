/*
 * Lists the duplicated terms that were ignored for the current document, keeping only the parents
 * found in the cached document ignore list and dropping the rest. Its one menu command restores a
 * term: it deletes the entry from that cached list, takes the term off its result level and
 * refreshes the view. The command is disabled whenever the file that turns off document ignores
 * exists.
 */
using System.Collections.Generic;

using Symenex.Filters.Properties;
using Symenex.IQ.Build;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedDuplicates
{
    public class TermsDefinedDuplicatesIgnoredTermsForDocument : Filters.TermsDefinedDuplicates
    {

        /// <summary>
        /// Inverse of the base test: true drops a parent whose text is not in the document ignore
        /// list.
        /// </summary>
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (!base.TermWasIgnoredForCurrentDocument(parentNew))
            {
                return true;//Exit if Parent Should be Ignored.
            }
            return false;
        }
        
        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> result = new Dictionary<int, Dictionary<string, object[]>>();
            Dictionary<string, object[]> menuItemDictionary = new Dictionary<string, object[]>();
            menuItemDictionary.Add(Resources.RESTORE_FROM_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument), new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument) });

            result.Add(0, menuItemDictionary);
            return result;
        }

        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            IgnoredTermList ignoredTermList =  Common.GetCachedTermsDefinedDuplicatesIgnoredErrorList(DataObjectIQ);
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
