/*
 * Specializes the terms-defined-after-used filter for terms ignored only in the current document,
 * with the cached reviewed-terms list as shared state. The parent and child checks both read that
 * list. The restore command pulls a term and its ignored children back out of the list, removes
 * the term from its result level and refreshes the view. Restore is offered only when no
 * document-ignore disable file exists and the term's parent, if any, fails the base filter's
 * parent check.
 */
#region Using Directives

using System.Collections.Generic;
using Symenex.Filters.Properties;
using Symenex.IQ.Build;

#endregion

namespace Symenex.Filters.IgnoredTerms.TermsDefinedAfterUsed
{
    public class TermsDefinedAfterUsedIgnoredTermsForDocument : Symenex.Filters.TermsDefinedAfterUsed
    {
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            // Returns true only when no ignored instance shares this parent and the text is not
            // ignored for this document; either hit returns false.
            if (ThereAreIgnoredInstancesWithSameParent(parentNew) == false &&
                TermWasIgnoredForCurrentDocument(parentNew.TextAll) == false)
            {
                return true;
            }

            return false;
        }

        protected override bool ChildTermWasIgnored(GroupWordsIQ child, GroupWordsIQ parent)
        {
            IgnoredTermList reviewedTerms = Common.GetCachedTermsDefinedAfterUsedIgnoredErrorList(DataObjectIQ);
            var ignoredTermsList = Common.GetIgnoredTerms(reviewedTerms);

            // Returns true when the parent's text is absent from the reviewed list and the child
            // itself is not among that list's ignored terms.
            if (Common.TermExistInIgnoredList(parent.TextAll, reviewedTerms) == false &&
                ignoredTermsList.Contains(child) == false)
            {
                return true;
            }
            
            return false;
        }

        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> groupOfMenuCommands =
                new Dictionary<int, Dictionary<string, object[]>>();

            Dictionary<string, object[]> groupCommands = new Dictionary<string, object[]>();

            groupCommands.Add(Resources.RESTORE_FROM_CURRENT_DOCUMENT, new object[]
                {
                    (Function_Bool_1P_GroupWordsIQ)RestoreFromCurrentDocument,
                    (Function_Bool_1P_GroupWordsIQ)CanExecuteRestoreFromCurrentDocument
                });

            groupOfMenuCommands.Add(0, groupCommands);

            // A fresh dictionary is required because group 0 still holds the first one, so groups
            // 0 and 1 each carry their own copy of the same command.
            groupCommands = new Dictionary<string, object[]>();
            groupCommands.Add(Resources.RESTORE_FROM_CURRENT_DOCUMENT, new object[]
                {
                    (Function_Bool_1P_GroupWordsIQ)RestoreFromCurrentDocument,
                    (Function_Bool_1P_GroupWordsIQ)CanExecuteRestoreFromCurrentDocument
                });

            groupOfMenuCommands.Add(1, groupCommands);

            return groupOfMenuCommands;
        }

        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            IgnoredTermList reviewedTerms = Common.GetCachedTermsDefinedAfterUsedIgnoredErrorList(DataObjectIQ);
            // The term's ignored children are restored from the list before the term itself is
            // deleted from it.
            Common.RestoreIgnoredChildren(groupWordsIQ, reviewedTerms, false);

            reviewedTerms.Delete(groupWordsIQ);

            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);

            return true;
        }

        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            if (Common.DisableDocumentIgnoreFileExists())
            {
                return false;
            }

            // This calls the base class check rather than this class's override, so the parent is
            // judged by the underlying filter's rule.
            if (groupWordsIQ.Parent != null && base.ParentTermWasIgnored(groupWordsIQ.Parent))
            {
                return false;
            }

            return true;
        }
    }
}
