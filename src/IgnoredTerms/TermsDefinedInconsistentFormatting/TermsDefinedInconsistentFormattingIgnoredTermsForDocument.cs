/*
 * Shows terms from the inconsistent-formatting check that were ignored for the current document,
 * and lets the user restore them. The parent and child tests both return true for items that are
 * not in the document's cached ignore list. The same restore command is registered under keys 0
 * and 1. Restoring puts the ignored children back, deletes the entry from the cached list, drops
 * the row from its level and refreshes the view.
 */
using Symenex.IQ.Build;
using System.Collections.Generic;
using Symenex.IQ.Extensions;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.IgnoredTerms.TermsDefinedInconsistentFormatting;
using Symenex.Filters.Properties;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedInconsistentFormatting
{
    public class TermsDefinedInconsistentFormattingIgnoredTermsForDocument : Symenex.Filters.TermsDefinedInconsistentFormatting
    {
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            // True only when no ignored instance shares this parent and the text is not ignored
            // for the document, so either condition alone keeps the term.
            if (!ThereAreIgnoredInstancesWithSameParent(parentNew) && !TermWasIgnoredForCurrentDocument(parentNew.TextAll))
                return true;

            return false;
        }
        protected override bool ChildTermWasIgnored(GroupWordsIQ child, GroupWordsIQ parent)
        {
            var cache = Common.GetCachedTermsDefinedInconsistentFormattingIgnoredErrorList(DataObjectIQ);
            var ignoredTerms = Common.GetIgnoredTerms(cache);
            // True only when neither the parent's full text nor the child group itself is in the
            // cached ignore list.
            if (!Common.TermExistInIgnoredList(parent.TextAll, cache) && !ignoredTerms.Contains(child))
                return true;
            return false;
        }

        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> returnList = new Dictionary<int, Dictionary<string, object[]>>();
            var _delegates = new Dictionary<string, object[]>();
            _delegates.Add(Resources.RESTORE_FROM_CURRENT_DOCUMENT, new Function_Bool_1P_GroupWordsIQ[] { new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument), new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument) });
            returnList.Add(0, _delegates);

            _delegates = new Dictionary<string, object[]>();
            _delegates.Add(Resources.RESTORE_FROM_CURRENT_DOCUMENT, new Function_Bool_1P_GroupWordsIQ[] { new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument), new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument) });
            returnList.Add(1, _delegates);
            return returnList;
        }
        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            IgnoredTermList cache = Common.GetCachedTermsDefinedInconsistentFormattingIgnoredErrorList(DataObjectIQ);
            // Children are restored from the cache before the entry itself is deleted from it.
            Common.RestoreIgnoredChildren(groupWordsIQ, cache, false);
            cache.Delete(groupWordsIQ);

            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ);

            return true;
        }
        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {// don't offer for restore the child if the Parent has been Ignored 
            if (Common.DisableDocumentIgnoreFileExists())
                return false;

            // Calls the base class test directly and bypasses this class's override. A top-level
            // item with no parent is offered unless the disable file exists.
            if (groupWordsIQ.Parent != null)
                if (base.ParentTermWasIgnored(groupWordsIQ.Parent))
                    return false;

            return true;
        }
    }
}
