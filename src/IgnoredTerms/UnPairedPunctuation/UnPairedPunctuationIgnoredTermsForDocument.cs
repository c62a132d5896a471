/*
 * Decides whether unpaired-punctuation terms count as ignored for the current document and
 * supplies menu commands that restore a term from that document's ignore list. Both the checks and
 * the restore action read the cached ignored-error list for DataObjectIQ, so changes made by a
 * restore are seen by later checks. Restoring works on the children first, then the term itself,
 * then the view.
 */
using System;
using System.Collections.Generic;
using Unity;
using Symenex.IQ.Extensions;
using Symenex.IQ.Build;

namespace Symenex.Filters.IgnoredTerms.UnPairedPunctuation
{
    public class UnPairedPunctuationIgnoredTermsForDocument : Filters.UnPairedPunctuation
    {
        /// <summary>
        /// Returns true only when no ignored instance shares this parent and the parent's full text
        /// is not ignored for the current document; if either holds, it returns false.
        /// </summary>
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (!ThereAreIgnoredInstancesWithSameParent(parentNew) && !TermWasIgnoredForCurrentDocument(parentNew.TextAll))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the parent's text is absent from the cached ignored list and the
        /// child is not among the terms drawn from that same list.
        /// </summary>
        protected override bool ChildTermWasIgnored(GroupWordsIQ child, GroupWordsIQ parent)
        {
            var ignoredTermList =
                Common.GetCachedUnPairedPunctuationIgnoredErrorList(DataObjectIQ);

            var ignoredList = Common.GetIgnoredTerms(ignoredTermList);

            if (!Common.TermExistInIgnoredList(parent.TextAll, ignoredTermList) && !ignoredList.Contains(child))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Key 0 holds commands for individual terms and key 1 for global terms. Both map the same
        /// label to a two-element delegate array: the action first, then its enabling check.
        /// </summary>
        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var result = new Dictionary<int, Dictionary<string, Object[]>>();
            var forIndividualTerms = new Dictionary<string, Object[]>();
            forIndividualTerms.Add(Properties.Resources.RESTORE_FROM_CURRENT_DOCUMENT,
                                   new Function_Bool_1P_GroupWordsIQ[]
                                       {
                                           new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument),
                                           new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument),
                                       });
            result.Add(0, forIndividualTerms);


            var forGlobalTerms = new Dictionary<string, Object[]>();

            forGlobalTerms.Add(Properties.Resources.RESTORE_FROM_CURRENT_DOCUMENT,
                               new Function_Bool_1P_GroupWordsIQ[]
                                   {
                                       new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument),
                                       new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument),
                                   });
            result.Add(1, forGlobalTerms);

            return result;
        }

        /// <summary>
        /// The children are restored while the term is still in the list; only then is the term
        /// deleted, removed from its level and the view refreshed. It always returns true.
        /// </summary>
        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            var ignoredTermList = Common.GetCachedUnPairedPunctuationIgnoredErrorList(DataObjectIQ);

            Common.RestoreIgnoredChildren(groupWordsIQ, ignoredTermList, false);

            ignoredTermList.Delete(groupWordsIQ);

            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);

            Common.RefreshView(groupWordsIQ, false);

            return true;
        }

        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            if (Common.DisableDocumentIgnoreFileExists())
                return false;

            // Calling base here skips this class's override, so the check uses the inherited logic
            // for the parent.
            if (groupWordsIQ.Parent != null && base.ParentTermWasIgnored(groupWordsIQ.Parent))
                return false;

            return true;
        }
    }
}
