/*
 * Lists the terms defined more than once that the current user has put on the custom ignore list.
 * It reuses the base filter's duplicate search and changes only which parents are kept and which
 * menu is offered. When not loading all, the base filter calls ParentTermWasIgnored for each
 * parent it builds. This class turns that test around, so a parent is dropped unless its text is
 * on the user list under IGNORED_TERMS_DEFINED_DUPLICATES_LIST. The single menu command removes
 * the term from that list and then clears it from the view.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity;
using Symenex.Filters.Properties;
using Symenex.IQ.Build;
using DataTable = System.Data.DataTable;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedDuplicates
{
    public class TermsDefinedDuplicatesIgnoredTermsForCurrentUser : Filters.TermsDefinedDuplicates
    {
        /// <summary>
        /// Returns true, meaning drop this parent, when the text is not on the user list. A term on
        /// the list returns false and so stays in this view, the reverse of the base filter.
        /// </summary>
        protected override bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (!Common.TermWasIgnoredForCurrentUser(DataObjectIQ, parentNew.TextAll, "IGNORED_TERMS_DEFINED_DUPLICATES_LIST"))
            {
                return true;//Exit if Parent Should be Ignored.
            }
            return false;
        }

        protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> result = new Dictionary<int, Dictionary<string, object[]>>();
            Dictionary<string, object[]> menuItemDictionary = new Dictionary<string, object[]>
            {
                {
                    Resources.REMOVE_FROM_CUSTOM_LIST,
                    new object[]
                        {
                            new Function_Bool_1P_GroupWordsIQ(RemoveFromTheCustomList),
                            new Function_Bool_1P_GroupWordsIQ(CanExecuteRemoveFromTheCustomList)
                        }
                }
            };
            result.Add(0, menuItemDictionary);
            return result;
        }

        /// <summary>
        /// The return value comes from the list removal alone; Common.RemoveAllTerms runs
        /// afterwards whether or not anything was removed.
        /// </summary>
        private bool RemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            bool removed = Common.RemoveFromTheCustomList(DataObjectIQ, groupWordsIQ, "IGNORED_TERMS_DEFINED_DUPLICATES_LIST");
            Common.RemoveAllTerms(groupWordsIQ, Dispatcher);

            return removed;
        }

        private bool CanExecuteRemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }

        private static void DeleteSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            using (var docVarsData = new TermDefinitionStorage())
            {
                FileInfo fileInto = TermDefinitionStorage.USER_DATA_STORAGE_FILE;
                if (fileInto.Exists)
                {
                    docVarsData.ReadXml(fileInto.FullName);
                    var rows = docVarsData.SideFilter.Select(string.Format("FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND T0 = '{3}'",
                            stringType,
                            stringTag,
                            stringTriggerCollectionType,
                            stringTriggerText.Replace("'", "''")));
                    if (rows != null)
                        for (int i = 0; i < rows.Length; i++)
                        {
                            rows[i].Delete();
                        }
                    docVarsData.AcceptChanges();
                    docVarsData.WriteXml(fileInto.FullName);
                }
            }
        }
    }
}
