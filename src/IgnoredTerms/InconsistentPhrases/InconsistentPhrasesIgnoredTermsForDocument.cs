/*
 * A variant of the inconsistent-phrases filter that changes which terms LoadResults skips and
 * offers one command, restore from the current document, at result levels 0 and 1. The overridden
 * skip checks look terms up in the cached document ignore list, both by the parent's text and
 * through ignored items that share the parent's hash. Restoring a term undoes its ignore in the
 * cached list, takes it out of its result level and refreshes the view.
 */
using System;
using System.Collections.Generic;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.Properties;
using Symenex.IQ.Build;

namespace Symenex.Filters.IgnoredTerms.InconsistentPhrases
{
    public class InconsistentPhrasesIgnoredTermsForDocument : Symenex.Filters.InconsistentPhrases
    {
        #region GetParams
        /// <summary>
        /// LoadResults skips a parent when this returns true, which happens only when no ignored
        /// item carries this parent's hash as its parent and the parent's own TextAll is not in the
        /// ignore list.
        /// </summary>
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (!ThereAreIgnoredInstancesWithSameParent(parentNew)
                && !TermWasIgnoredForCurrentDocument(parentNew.TextAll))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true, so LoadResults drops the child, unless the parent's TextAll is in the
        /// cached ignore list or the child is among the ignored terms taken from that list.
        /// </summary>
        protected override bool ChildTermWasIgnored(GroupWordsIQ child, GroupWordsIQ parent)
        {
            var ignoredTermlist = Common.GetCachedInconsistentPhrasesIgnoredErrorList(DataObjectIQ);
            var cachedIgnoredTerms = Common.GetIgnoredTerms(ignoredTermlist);

            if (!Common.TermExistInIgnoredList(parent.TextAll, ignoredTermlist) && !cachedIgnoredTerms.Contains(child))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Menucommands
        /// <summary>
        /// Levels 0 and 1 each get their own dictionary holding the same restore entry: a caption
        /// mapped to the execute delegate and then the can-execute delegate.
        /// </summary>
        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var menucommands = new Dictionary<int, Dictionary<string, object[]>>();
            var commands = new Dictionary<string, object[]>();
            commands.Add(Resources.RESTORE_FROM_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument), new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument) });
            menucommands.Add(0, commands);

            commands = new Dictionary<string, object[]>();
            commands.Add(Resources.RESTORE_FROM_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument), new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument) });
            menucommands.Add(1, commands);
            return menucommands;
        }

        /// <summary>
        /// Steps run in this order: restore the term's ignored children, delete the term from the
        /// cached ignore list, remove it from its result level, then refresh; the result is always
        /// true.
        /// </summary>
        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            var cachedIgnoredTermlist = Common.GetCachedInconsistentPhrasesIgnoredErrorList(DataObjectIQ);
            Common.RestoreIgnoredChildren(groupWordsIQ, cachedIgnoredTermlist, false);
            cachedIgnoredTermlist.Delete(groupWordsIQ);
            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);
            return true;
        }

        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            if (Common.DisableDocumentIgnoreFileExists()) return false;
            // Calls the base class lookup, not the override above, so a child whose parent is
            // itself in the ignore list cannot be restored on its own.
            if (groupWordsIQ.Parent != null && base.ParentTermWasIgnored(groupWordsIQ.Parent)) return false;
            return true;
        }
        #endregion
    }
}
