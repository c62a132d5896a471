/*
 * Runs after load and lists the terms-used-not-defined results that the current user has ignored.
 * Process takes the cached results and lets Common.RemoveIgnoredItemsForCurrentUser split out the
 * items matching the GIgnore group. It then clears any reviewed flag on them and loads them into
 * the DataResult. The remove command deletes an entry from the in-memory ignore Hashtable kept
 * under AgainstSelf and "Ignored Entries", and from the user's XML storage file, then drops it
 * from the display. The menu checks read the data object that Process stores; LoadResults and
 * CachedDataResult are not supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Symenex.Filters.Properties;
using Symenex.IQ.Build;
using System.Data;
using System.IO;
using System.Windows.Threading;

namespace Symenex.Filters.IgnoredTerms.TermsUsedNotDefined
{
    public class IgnoredTermsForCurrentUser : IFilter
    {
        private DataObjectIQ _dataObjectIQ;
        /// <summary>
        /// Built once by the static constructor and shared by all instances; it reflects the side
        /// filters present when the type is first used.
        /// </summary>
        private static List<Tuple<string, bool, bool>> GROUP_GI;

        public object Document { get; set; }

        public string Id
        {
            get
            {
                return GetType().Name;
            }
        }

        public string[] PreProcessors
        {
            // A new array of preprocessor ids is returned on each read.
            get { return new string[]{"LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP", "TermsUsedNotDefined"}; }
        }

        public eRunScope RunScope
        {
            get { return eRunScope.AfterLoad; }
        }

        static IgnoredTermsForCurrentUser()
        {
            // Reads the static side filters and their regexes at first use of the type, so later
            // changes to them do not rebuild this group.
            GROUP_GI = Common.GetDynamicGroup("GIgnore", DataObjectIQ.SideFilters, DataObjectIQ.SideFiltersRegexes);
        }

        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            _dataObjectIQ = dataObjectIQ;
            var cachedDataResult = Common.GetCachedTermsUsedNotDefinedList(_dataObjectIQ);

            List<GroupWordsIQ> groupWordIQs = new List<GroupWordsIQ>();
            // Works on a copy of the cached keys rather than on the cached dictionary itself.
            groupWordIQs.AddRange(cachedDataResult.Results.Keys.ToList());
            SortedList<string, List<GroupWordsIQ>> innerKeyNodeOne;
            Common.RemoveIgnoredItemsForCurrentUser("IgnoredTermsForCurrentUser Filter", GROUP_GI, groupWordIQs, out innerKeyNodeOne, dataObjectIQ);

            List<GroupWordsIQ> mainGroupOne = new List<GroupWordsIQ>();
            // Only when the split yields exactly one group is that group shown; zero or several
            // groups leave the list empty.
            if (innerKeyNodeOne.Count == 1)
            {
                mainGroupOne = innerKeyNodeOne.ElementAt(0).Value;
            }

            // LoadResults is bracketed by the reset and the release of the ExistsInCurrentResults
            // state, and FirstLoad is cleared only after both.
            dataResult.RunReset_ExistsInCurrentResults(null);
            MarkAsNotReviewed(mainGroupOne);
            // An empty sorted list and an empty dictionary are passed, so only mainGroupOne
            // supplies results.
            Symenex.IQ.Build.Filters.LoadResults(dataResult, mainGroupOne, new SortedList<string, List<GroupWordsIQ>>(), DocumentIQ.GetComparisonGroupTextPosition(), new Dictionary<string, string>(), dispatcher);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
            dataResult.FirstLoad = false;
        }

        private void MarkAsNotReviewed(List<GroupWordsIQ> dataToDisplay)
        {
            // Clears IsReviewed on every item in the list; items already false are left unchanged.
            foreach (var groupWordsIQ in dataToDisplay)
            {
                if (groupWordsIQ.IsReviewed) //since it's in the ignored item it shouldn't be marked as reviewed!
                {
                    groupWordsIQ.IsReviewed = false;
                }
            }
        }

        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            var dataResult = new DataResult(Id, dispatcher);
            // The description for Id is added or overwritten with the caption, so repeated calls
            // keep the latest caption.
            dataResult.RemoveChildless = true;
            dataResult.RemoveResultChildrenCount = 2;
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }

            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);
            dataResult.DataDelegates = GetMenuCommands();
            return dataResult;
        }

        public Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            // Key 0 maps the remove command to its action and can-execute check; key 100 carries
            // ShowMenuDropDown with only a predicate and a null second slot.
            var menuItems = new Dictionary<int, Dictionary<string, object[]>> { {0, new Dictionary<string, object[]>{{Resources.REMOVE_FROM_CUSTOM_LIST, new Function_Bool_1P_GroupWordsIQ[]
                                                                                                                                                           {RemoveFromTheCustomList, CanExecuteRemoveFromTheCustomList}}}},

                                                                {100, new Dictionary<string, object[]>{{"ShowMenuDropDown", new Function_Bool_1P_GroupWordsIQ[]{CanShowMenuDropDown_TermsUsedNotDefined, null}}}}
            };

            return menuItems;
        }

        private bool RemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            // Stays true when the ignore collection does not exist, and becomes false only when
            // the collection exists but lacks the term; the view is refreshed in every case.
            bool returnValue = true;
            if (_dataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.AgainstSelf) &&
                _dataObjectIQ.SideFiltersRun[eSideFilterType.AgainstSelf].ContainsKey("Ignored Entries") &&
                _dataObjectIQ.SideFiltersRun[eSideFilterType.AgainstSelf]["Ignored Entries"].ContainsKey(eSideFilterTriggersCollectionType.Ignore))
            {
                var ignoreCollection = (Hashtable) _dataObjectIQ.SideFiltersRun[eSideFilterType.AgainstSelf]["Ignored Entries"][eSideFilterTriggersCollectionType.Ignore];
                if (ignoreCollection.ContainsKey(groupWordsIQ.TextAll))
                {
                    // The entry is removed from memory first, then from the user data file, then
                    // from the first result level.
                    ignoreCollection.Remove(groupWordsIQ.TextAll);
                    DeleteSideTrigger(eSideFilterType.AgainstSelf.ToString(), "Ignored Entries",
                                      eSideFilterTriggersCollectionType.Ignore.ToString(), groupWordsIQ.TextAll);
                    groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevelOne(groupWordsIQ);
                }
                else
                {
                    returnValue = false;
                }
            }
            Common.RefreshView(groupWordsIQ, true);
            return returnValue;
        }

        private bool CanShowMenuDropDown_TermsUsedNotDefined(GroupWordsIQ groupWordIQ)
        {
            return CanShowMenuDropDown(groupWordIQ);            
        }
        
        /// <summary>
        /// Level 0 nodes qualify when their first child has words; level 1 nodes qualify when their
        /// parent has no words and its text starts with "Ignored Entries"; any other depth returns
        /// false.
        /// </summary>
        private bool CanShowMenuDropDown(GroupWordsIQ groupWordIQ)
        {
            var returnValue = false;
            switch (groupWordIQ.LevelDeep)
            {
                case 0:
                    if (groupWordIQ.Children.Values.Count > 0 && groupWordIQ.Children.Values.ToList()[0].Words.Count > 0)
                    {
                        returnValue = true;
                    }
                    break;
                case 1:
                    if (groupWordIQ.Parent.Words.Count == 0 && groupWordIQ.Parent.Text.StartsWith("Ignored Entries"))
                    {
                        returnValue = true;
                    }
                    break;
            }
            return returnValue;
        }

        private bool CanExecuteAddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            // Before Process has run there is no data object, so adding is refused.
            if (_dataObjectIQ == null)
            {
                return false;
            }

            // Stays true when no ignore collection exists, and turns false only when the Hashtable
            // holds the term's TextAll.
            var returnValue = true;
            if (_dataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.AgainstSelf) &&
                _dataObjectIQ.SideFiltersRun[eSideFilterType.AgainstSelf].ContainsKey("Ignored Entries") &&
                _dataObjectIQ.SideFiltersRun[eSideFilterType.AgainstSelf]["Ignored Entries"].ContainsKey(eSideFilterTriggersCollectionType.Ignore))
            {
                var ignoreCollection = (Hashtable) _dataObjectIQ.SideFiltersRun[eSideFilterType.AgainstSelf]["Ignored Entries"][eSideFilterTriggersCollectionType.Ignore];
                if ((ignoreCollection != null) && (ignoreCollection.ContainsKey(groupWordsIQ.TextAll)))
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        private bool CanExecuteRemoveFromTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            // As the negation, removal is offered when the term is in the collection, and also
            // when Process has not run yet.
            return !CanExecuteAddToTheCustomList(groupWordsIQ);
        }

        /// <summary>
        /// Loads the user data file, deletes every SideFilter row matching type, tag, collection
        /// type and T0, and writes the file back; nothing happens when the file does not exist.
        /// </summary>
        private static void DeleteSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            using (TermDefinitionStorage dataSet = new TermDefinitionStorage())
            {
                FileInfo userDataFile = TermDefinitionStorage.USER_DATA_STORAGE_FILE;

                if (userDataFile.Exists)
                {
                    dataSet.ReadXml(userDataFile.FullName);

                    // Single quotes are doubled to keep the Select filter expression valid, e.g.
                    // can't becomes can''t.
                    DataRow[] rows = dataSet.SideFilter.Select(string.Format("FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND T0 = '{3}'",
                                                               stringType, stringTag, stringTriggerCollectionType, stringTriggerText.Replace("'", "''")));
                    if (rows != null)
                    {
                        for (int i = 0; i < rows.Length; i++)
                        {
                            rows[i].Delete();
                        }
                    }
                    // AcceptChanges drops the deleted rows from the tables before the set is
                    // written back to the same file.
                    dataSet.AcceptChanges();
                    dataSet.WriteXml(userDataFile.FullName);
                }
            }
        }

        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            // Results for this filter come only through Process.
            throw new NotSupportedException();
        }

        public DataResult CachedDataResult
        {
            get { throw new NotSupportedException(); }
        }
    }
}
