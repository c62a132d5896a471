using System.Collections.Generic;
using Symenex.IQ.Build;

namespace Symenex.Filters.IgnoredTerms.ReferencesMapped 
{
    using Symenex.Filters.Properties;

    /// <summary>
    ///     The references mapped.
    /// </summary>
    public class ReferencesMappedIgnoredTermsForDocument : Filters.ReferencesMapped
    {
        /// <summary>
        /// The parent term was ignored.
        /// </summary>
        /// <param name="parent">
        /// The parent.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected override bool ParentTermWasIgnored(GroupWordsIQ parent)
        {
            // Inverted test: in this variant everything not ignored for the current document is
            // hidden, so only ignored entries are listed.
            var parentString = Common.RemoveInvalidXmlChars(parent.TextAll).Trim();
            if (!TermWasIgnoredForCurrentDocument(parentString))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The get menu commands.
        /// </summary>
        /// <returns>
        /// The System.Collections.Generic.Dictionary`2[TKey -&gt; System.Int32, TValue -&gt; System.Collections.Generic.Dictionary`2[TKey -&gt; System.String, TValue -&gt; System.Object[]]].
        /// </returns>
        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var dictionary = new Dictionary<int, Dictionary<string, object[]>>();
            var dictionaryChildMenu = new Dictionary<string, object[]>();
            // Only the restore command is offered here; ignore and review are not available in
            // this list.
            dictionaryChildMenu.Add(
                Resources.RESTORE_FROM_CURRENT_DOCUMENT,
                new Function_Bool_1P_GroupWordsIQ[]
                    {
                        new Function_Bool_1P_GroupWordsIQ(this.RestoreFromCurrentDocument),
                        new Function_Bool_1P_GroupWordsIQ(this.CanExecuteRestoreFromCurrentDocument)
                    });
            dictionary.Add(0, dictionaryChildMenu);
            return dictionary;
        }

        /// <summary>
        /// The restore from current document.
        /// </summary>
        /// <param name="groupWordsIQ">
        /// The group words iq.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            IgnoredTermList list = Common.GetCachedReferencesMappedIgnoredErrorList(DataObjectIQ);
            // Removes the entry from the cached ignored list, then drops it from this view, since
            // it no longer belongs in the ignored listing.
            list.Delete(groupWordsIQ);

            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);

            return true;
        }

        /// <summary>
        /// The can execute restore from current document.
        /// </summary>
        /// <param name="groupWordsIQ">
        /// The group words iq.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return !Common.DisableDocumentIgnoreFileExists();
        }
    }
}
