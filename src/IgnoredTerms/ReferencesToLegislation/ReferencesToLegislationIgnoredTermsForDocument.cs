/*
 * Turns the references-to-legislation filter into a view that shows only the terms ignored for the
 * current document, with a single command that restores a term. The inverted ignore check makes
 * the base PopulateResult drop every cached term that is not in the ignored list. The restore
 * command deletes from that same cached list and removes the term from the shown result.
 */
using System.Collections.Generic;
using Symenex.IQ.Build;
using Symenex.Filters.IgnoredTerms;

namespace Symenex.Filters.IgnoredTerms.ReferencesToLegislation
{
    internal class ReferencesToLegislationIgnoredTermsForDocument : Symenex.Filters.ReferencesToLegislation
    {
        /// <summary>
        /// Returns true for terms absent from the ignored list, so PopulateResult skips them; a
        /// term found in the ignored list returns false and is copied into this view.
        /// </summary>
        protected override bool ParentTermWasIgnored(GroupWordsIQ parent)
        {
            if (!TermWasIgnoredForCurrentDocument(parent))
            {
                return true;
            }
            return false;
        }

        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> dictionaryCommand = new Dictionary<int, Dictionary<string, object[]>>(2);
            Dictionary<string, object[]> dictionaryDocumentCommands = new Dictionary<string, object[]>();

            // The command array pairs the action with its can-execute check in the same order the
            // base class uses; a delegate-typed array is accepted as object[] through array
            // covariance.
            dictionaryDocumentCommands.Add(Symenex.Filters.Properties.Resources.RESTORE_FROM_CURRENT_DOCUMENT, new Function_Bool_1P_GroupWordsIQ[] 
            {
                RestoreFromCurrentDocument,
                CanExecuteRestoreFromCurrentDocument
            });

            dictionaryCommand.Add(0, dictionaryDocumentCommands);

            return dictionaryCommand;
        }

        /// <summary>
        /// Deletes the term from the cached ignored list, detaches it from its result level and
        /// refreshes the view, so the restored term leaves this list.
        /// </summary>
        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            IgnoredTermList ignoredTermsDocument = Common.GetCachedReferencesToLegislationIgnoredErrorList(DataObjectIQ);
            ignoredTermsDocument.Delete(groupWordsIQ);

            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);
            return true;
        }

        /// <summary>
        /// Enabled only while the disable-document-ignore file is absent.
        /// </summary>
        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return !Common.DisableDocumentIgnoreFileExists();
        }
    }
}
