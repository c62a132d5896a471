/*
 * Variant of the multiple-hits filter that lists only hits already ignored for the current
 * document, so the user can restore them. ParentTermWasIgnored is inverted, so the base loading
 * loop drops every hit that is not in the document's cached ignore list. The menu is replaced with
 * a single restore action. That action deletes the term from the cached list and takes it out of
 * the displayed result.
 */
using Symenex.IQ.Build;

using System.Collections.Generic;

namespace Symenex.Filters.IgnoredTerms.ReferencesMappedMultipleHits
{
    public class ReferencesMappedMultipleHitsIgnoredTermsForDocument : Symenex.Filters.ReferencesMappedMultipleHits
    {
        /// <summary>
        /// Returning true makes the base loop dispose and skip the hit, so only hits found in the
        /// document ignore list survive; the per-user list checked by the base class is not
        /// consulted here.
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
            Dictionary<int, Dictionary<string, object[]>> dictionaryMenuActionLevel0 = new Dictionary<int, Dictionary<string, object[]>>();
            Dictionary<string, object[]> levelMenu0 = new Dictionary<string, object[]>();
            // The only menu entry pairs the restore action with its can-execute check, replacing
            // the base ignore and review entries entirely.
            levelMenu0.Add(Symenex.Filters.Properties.Resources.RESTORE_FROM_CURRENT_DOCUMENT, new Function_Bool_1P_GroupWordsIQ[]
            {
                    new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument),
                    new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument)
            });
            dictionaryMenuActionLevel0.Add(0, levelMenu0);

            return dictionaryMenuActionLevel0;
        }
        /// <summary>
        /// Deletes the term from the cached document ignore list, removes it from its level in the
        /// result, then refreshes the view; it always reports true.
        /// </summary>
        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            IgnoredTermList ignoredTerms = Common.GetCachedReferencesMappedMultipleHitsIgnoredErrorList(DataObjectIQ);
            ignoredTerms.Delete(groupWordsIQ);
            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);
            return true;
        }
        /// <summary>
        /// Restoring is offered only when no disable-document-ignore file exists, the same
        /// condition under which the base filter offers Ignore.
        /// </summary>
        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return !Common.DisableDocumentIgnoreFileExists();
        }
    }
}
