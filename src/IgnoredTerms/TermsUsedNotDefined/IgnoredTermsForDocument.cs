/*
 * Shows the Terms Used Not Defined entries that are on the current document's ignore list, so they
 * can be restored. Process takes the cached terms list, keeps those whose text matches the cached
 * ignore list, clears their reviewed flag and loads them into the result. CreateDataResult builds
 * the result with its title and menu delegates. The restore command reads the ignore list through
 * the field that Process sets, so Process must run before the command is used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Symenex.IQ.Build;
using Symenex.Filters.Properties;

namespace Symenex.Filters.IgnoredTerms.TermsUsedNotDefined
{
    public class IgnoredTermsForDocument : IFilter
    {
        /// <summary>
        /// Set by Process and read again by RestoreFromCurrentDocument, which has no other way to
        /// reach the cached ignore list.
        /// </summary>
        private DataObjectIQ _dataObjectIQ;
        public object Document { get; set; }
        /// <summary>
        /// The runtime type name, which also keys this filter's caption in
        /// DataObjectIQ.DataDescriptions.
        /// </summary>
        public string Id { get { return GetType().Name; } }
        public string[] PreProcessors
        {
            get
            {
                // Preprocessors named in this order; a new array is returned on each call.
                return new[]
                    {
                        "LocateTermsDefinitions",
                        "LocateSection",
                        "LocateTermsInstances",
                        "LoadDefinitionParagraphsPP",
                        "TermsUsedNotDefined"
                    };
            }
        }
        public eRunScope RunScope { get { return eRunScope.Element; } }

        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            _dataObjectIQ = dataObjectIQ;

            // The keys of this cached result are the GroupWordsIQ entries already found by the
            // TermsUsedNotDefined preprocessor.
            DataResult cachedTerms = Common.GetCachedTermsUsedNotDefinedList(_dataObjectIQ);

            var ignoredItemsByCategory = new SortedList<string, List<GroupWordsIQ>>();

            var ignoredTerms = Common.GetCachedTermsUsedNotDefinedIgnoredErrorList(_dataObjectIQ);

            AddTermsToIgnoredTermsByCategory(cachedTerms.Results.Keys.ToList(), ignoredItemsByCategory, ignoredTerms);

            List<GroupWordsIQ> termsUsedNotDefined = new List<GroupWordsIQ>();

            // Only one category name is ever added, so the count is 1 when at least one term is
            // ignored and 0 otherwise; with none, an empty list is loaded.
            if (ignoredItemsByCategory.Count == 1)
            {
                termsUsedNotDefined = ignoredItemsByCategory.ElementAt(0).Value;
            }

            dataResult.RunReset_ExistsInCurrentResults(null);
            // Entries shown here start unreviewed, whatever flag they carried in the main results
            // list.
            MarkAsNotReviewed(termsUsedNotDefined);

            // Passes an empty category list and an empty dictionary, so only the flat list of
            // ignored entries is loaded.
            IQ.Build.Filters.LoadResults(dataResult, termsUsedNotDefined, new SortedList<string, List<GroupWordsIQ>>(),
                DocumentIQ.GetComparisonGroupTextPosition(), new Dictionary<string, string>(), dispatcher);

            // Called after the load, which the reset call before it brackets.
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
            dataResult.FirstLoad = false;
        }

        /// <summary>
        /// Sets IsReviewed to false on each entry that has it set; the list itself is not changed.
        /// </summary>
        private void MarkAsNotReviewed(List<GroupWordsIQ> dataToDisplay)
        {
            foreach (GroupWordsIQ groupWords in dataToDisplay)
            {
                if (groupWords.IsReviewed)
                {
                    groupWords.IsReviewed = false;
                }
            }
        }

        /// <summary>
        /// Adds to the single category, the one for the current document, each entry whose TextAll
        /// is on the ignore list; entries not on it are skipped.
        /// </summary>
        private void AddTermsToIgnoredTermsByCategory(List<GroupWordsIQ> termsUsedNotDefined,SortedList<string, List<GroupWordsIQ>> ignoredItemsByCategory, IgnoredTermList ignoredTerms)
        {
            // Walks from last to first, so entries are added in reverse order of the source list.
            for (int index = termsUsedNotDefined.Count - 1; index >= 0; index--)
            {
                GroupWordsIQ entry = termsUsedNotDefined[index];

                string termEntry = entry.TextAll;
                string categoryName = Resources.IGNORED_ENTRIES_FOR_CURRENT_DOCUMENT;

                if (Common.TermExistInIgnoredList(termEntry, ignoredTerms))
                {
                    // The category list is created on the first match, so the dictionary stays
                    // empty when nothing matches.
                    if (!ignoredItemsByCategory.ContainsKey(categoryName))
                    {
                        ignoredItemsByCategory.Add(categoryName, new List<GroupWordsIQ>());
                    }

                    ignoredItemsByCategory[categoryName].Add(entry);
                }
            }
        }

        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            var result = new DataResult(Id, dispatcher)
                {
                    RemoveChildless = true,
                    RemoveResultChildrenCount = 2,
                };

            // Add for Title Bar Caption
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                // Adds or replaces the caption, so the latest caption passed in is the one used
                // for the header below.
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }

            result.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);
            result.DataDelegates = GetMenuCommands();

            return result;
        }

        /// <summary>
        /// Maps a group number to menu items, each a caption with an array of two delegates: the
        /// action, then its can-execute check.
        /// </summary>
        public Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var fnStructure = new Dictionary<int, Dictionary<string, object[]>> {};

            var fnGroup1 = new Dictionary<string, object[]>
                {
                    {
                        Resources.RESTORE_FROM_CURRENT_DOCUMENT, new Function_Bool_1P_GroupWordsIQ[]
                            {
                                new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument),
                                new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument),
                            }
                    },
                };

            fnStructure.Add(0, fnGroup1);

            // Group 100 holds the ShowMenuDropDown check under a fixed key; its second slot is
            // null.
            var fnGroupHidden = new Dictionary<string, object[]>
                {
                    { "ShowMenuDropDown", new Function_Bool_1P_GroupWordsIQ[]
                        {
                            new Function_Bool_1P_GroupWordsIQ(CanShowMenuDropDown_TermsUsedNotDefined),
                            null,
                        }
                    },
                };

            fnStructure.Add(100, fnGroupHidden);
            return fnStructure;
        }

        private bool CanShowMenuDropDown_TermsUsedNotDefined(GroupWordsIQ groupWordIQ)
        {
            // The drop-down shows only when Common.DisableDocumentIgnoreFileExists returns false.
            return !Common.DisableDocumentIgnoreFileExists();
        }

        /// <summary>
        /// Removes the term from the cached ignore list, removes it from level one of its own
        /// result, refreshes the view, and always returns true.
        /// </summary>
        private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            IgnoredTermList cachedIgnoredTerms = Common.GetCachedTermsUsedNotDefinedIgnoredErrorList(_dataObjectIQ);

            cachedIgnoredTerms.Delete(groupWordsIQ);

            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevelOne(groupWordsIQ);

            Common.RefreshView(groupWordsIQ, true);

            return true;
        }

        private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            // Uses the same check as the drop-down, so restoring is blocked whenever the drop-down
            // is hidden.
            return !Common.DisableDocumentIgnoreFileExists();
        }

        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            throw new System.NotImplementedException();
        }

        public DataResult CachedDataResult { get { throw new System.NotImplementedException(); } }
    }
}
