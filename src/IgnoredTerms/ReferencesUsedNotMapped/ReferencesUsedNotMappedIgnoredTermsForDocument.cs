/*
 * Supplies the unmapped-references filter for terms ignored in the current document, with a single
 * group-level menu command that restores such a term. GetMenuCommands pairs the restore action
 * with its enabled check. Restoring deletes the term from the cached ignore list, removes the
 * group from its result level and refreshes the view.
 */
using Microsoft.Office.Interop.Word;
using Symenex.Filters.Properties;
using Symenex.IQ.Build;
using System.Collections.Generic;

namespace Symenex.Filters.IgnoredTerms.ReferencesUsedNotMapped
{
    internal class ReferencesUsedNotMappedIgnoredTermsForDocument : Symenex.Filters.ReferencesUsedNotMapped
    {
        protected override bool ParentTermWasIgnored(GroupWordsIQ parent)
        {
            return !TermWasIgnoredForCurrentDocument(parent);
        }

        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var mainCommands = new Dictionary<int, Dictionary<string, object[]>>();
            var dic = new Dictionary<string, object[]>();

            // Each command entry is an object array with the action delegate first and its
            // can-execute check second, and both take the clicked group.
            object[] arrGetAllReferences = new Function_Bool_1P_GroupWordsIQ[] { new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument),
                                             new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument) };
            dic.Add(Resources.RESTORE_FROM_CURRENT_DOCUMENT, arrGetAllReferences);
            mainCommands.Add((int)MenuCommands.GroupCommands, dic);
            return mainCommands;
        }

        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            // The term leaves the document's cached ignore list before the group is removed from
            // its level, so the list changes before the view is refreshed.
            IgnoredTermList possibleOutlookErrorIgnoredList = Common.GetCachedReferencesUsedNotMappedIgnoredErrorList(DataObjectIQ);
            possibleOutlookErrorIgnoredList.Delete(groupWordsIQ);
            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);
            return true;
        }

        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            // Restore is disabled whenever Common.DisableDocumentIgnoreFileExists reports true.
            return !Common.DisableDocumentIgnoreFileExists();
        }
    }
}
