/*
 * A TermsDefinedNotUsed filter tied to the current document's cached ignore list. It decides each
 * term with a negated document-ignore check. Its one command restores a term by deleting it from
 * that list and dropping every result with the same TextAll from the view.
 */
namespace Symenex.Filters.IgnoredTerms.TermsDefinedNotUsed
{
    using System.Collections.Generic;
    using IQ.Build;

    public class TermsDefinedNotUsedIgnoredTermsForDocument : Symenex.Filters.TermsDefinedNotUsed
    {
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            // True when the term is not ignored for this document, false when it is.
            return !TermWasIgnoredForCurrentDocument(parentNew) ? true : false;
        }

        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            return new Dictionary<int, Dictionary<string, object[]>>
            {
                {
                    0, new Dictionary
                    <string, object[]>
                    {
                        {
                            Properties.Resources.RESTORE_FROM_CURRENT_DOCUMENT, new object[]
                            {
                                (Function_Bool_1P_GroupWordsIQ) RestoreFromCurrentDocument, ( Function_Bool_1P_GroupWordsIQ) CanExecuteRestoreFromCurrentDocument
                            }
                        }
                    }
                }
            };
        }  

        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            // The term is deleted from the cached list before results are removed. The method
            // reports success whatever Delete does.
            var termList = Common.GetCachedTermsDefinedNotUsedIgnoredErrorList(DataObjectIQ);
            termList.Delete(groupWordsIQ);
            RemoveAllTerms(groupWordsIQ);
            return true;
        }

        /// <summary>
        /// Removes every result whose TextAll matches the chosen term; the view is refreshed once
        /// per match found.
        /// </summary>
        private void RemoveAllTerms(GroupWordsIQ groupWordsIQ)
        {
            var dataResult = groupWordsIQ.DataResult;
            // Matches are gathered first and removed in a second loop, so Results is not changed
            // while it is being enumerated.
            var list = new List<GroupWordsIQ>();
            foreach (var result in dataResult.Results)
            {
                if (result.Key.TextAll == groupWordsIQ.TextAll)
                {
                    list.Add(result.Key);
                }   
            }

            foreach (var removed in list)
            {
                dataResult.RemoveGroupWordsIQFromLevel(removed);
                Common.RefreshView(groupWordsIQ, false);
            }
        }

        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            // Enabled only while Common.DisableDocumentIgnoreFileExists() returns false, the same
            // check that leaves out the document ignore command in TermsDefinedSectionNoOrder.
            return !Common.DisableDocumentIgnoreFileExists();
        }
    }
}
