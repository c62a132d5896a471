/*
 * Lists the terms already ignored for the current document and offers one command that restores
 * them. It reuses the base inconsistent-numbering loading but reverses the ignore test, so only
 * ignored terms stay in the results. It also replaces the base ignore and review menu with the
 * single restore command.
 */
using System.Collections.Generic;
using Symenex.IQ.Build;
using Symenex.Filters.IgnoredTerms.InconsistentNumbering;
using Symenex.IQ.Extensions.IgnoredItem;
using Symenex.Filters;

namespace Symenex.Filters.IgnoredTerms.InconsistentNumbering
{
    public class InconsistentNumberingIgnoredTermsForDocument : Filters.InconsistentNumbering
    {
        public InconsistentNumberingIgnoredTermsForDocument()
        {
        }


        /// <summary>
        /// Returning true makes the base loader dispose and skip the term. That happens when the
        /// term is absent from the cached ignored list, so only terms already ignored are kept.
        /// </summary>
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (!TermWasIgnoredForCurrentDocument(parentNew))
                return true;

            return false;
        }

        /// <summary>
        /// Replaces the base ignore and review commands. The result holds one command set under key
        /// 0, which maps the restore label to an array of its execute delegate followed by its
        /// can-execute delegate.
        /// </summary>
        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var listHashtables = new Dictionary<int, Dictionary<string, object[]>>();
            var hashtableCommands = new Dictionary<string, object[]>();

            var functionRestoreFromCurrentDocument = new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument);
            var canExecuteFunctionRestoreFromCurrentDocument = new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument);
            hashtableCommands.Add(Symenex.Filters.Properties.Resources.RESTORE_FROM_CURRENT_DOCUMENT, new object[] { functionRestoreFromCurrentDocument, canExecuteFunctionRestoreFromCurrentDocument });



            listHashtables.Add(0,hashtableCommands);

            return listHashtables;
        }

        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            var ignoredTermListForDocument = Common.GetCachedInconsistentNumberingIgnoredErrorList(DataObjectIQ);
            // Deleting the term from the cached ignored list means the base filter no longer drops
            // it on a later load. The term is then taken off its level in this view and the view
            // is refreshed.
            ignoredTermListForDocument.Delete(groupWordsIQ);

            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);
            return true;
        }

        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            // Enabled only while Common.DisableDocumentIgnoreFileExists reports false, which is
            // the same condition under which the base filter adds its ignore command.
            return !Common.DisableDocumentIgnoreFileExists();
        }
    }
}
