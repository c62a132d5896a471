/*
 * Finds terms that the document defines more than once and shows each as a parent with one child
 * per distinct definition, with menu commands to ignore, add to a custom list or mark as reviewed.
 * Process first hands the document, data object and dispatcher to its ignore and review helpers,
 * then builds and caches the document ignored and reviewed lists. It next fills CachedDataResult
 * with an unfiltered load and runs the remove-invalid-and-map-to-live step for both lists. Only
 * then does it load the visible result, where ignored parents are dropped and review status is
 * set. Subclasses change the view by overriding ParentTermWasIgnored, ParentTermWasReviewed and
 * GetMenuCommands, and the custom list lives both in the run's side-filter tables and in the user
 * storage XML file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Windows.Threading;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.Properties;
using Symenex.IQ.Build;
using Symenex.Logging;
using DataTable = System.Data.DataTable;

namespace Symenex.Filters
{
    public class TermsDefinedDuplicates : IFilter
    {
        /// <summary>
        /// The factory is shared by the ignore and review handlers and receives CachedDataResult;
        /// the two IRemoveInvalidAndMapToLive instances are separate, one for ignored errors and
        /// one for reviewed terms.
        /// </summary>
        private readonly TermIgnoreHandler _documentIgnoreHandler;
        private readonly IgnoredTermFactory _ignoredErrorFactory;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        private readonly TermReviewHandler _documentReviewHandler;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;
        public DataObjectIQ DataObjectIQ { get; set; }
        public object Document { get; set; }
        public Dispatcher Dispatcher { get; set; }
        public DataResult CachedDataResult { get; set; }
        /// <summary>
        /// The runtime type name, so each subclass gets its own Id, data description key and cache
        /// name.
        /// </summary>
        public string Id
        {
            get { return GetType().Name; }
        }
        public string[] PreProcessors
        {
            get
            {
                return
                    new[]
                    {
                        "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP",
                    };
            }
        }
        public eRunScope RunScope
        {
            get { return eRunScope.DocGroup; }
        }

        /// <summary>
        /// Every helper is built with this filter, and each gets the run's document, data object
        /// and dispatcher only later, in Process.
        /// </summary>
        public TermsDefinedDuplicates()
        {
            _ignoredErrorFactory = new IgnoredTermFactory(this);
            _documentIgnoreHandler = new TermIgnoreHandler(_ignoredErrorFactory);
            _removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);
            _documentReviewHandler = new TermReviewHandler(_ignoredErrorFactory);
            _removeInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);
        }

        /// <summary>
        /// Registers the caption under Id, replacing any earlier one, and builds the header from
        /// it. The context menu comes from the virtual GetMenuCommands, so a subclass's menu is the
        /// one attached.
        /// </summary>
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            var dataResult = new DataResult(Id, dispatcher)
                                 {
                                     ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition(),
                                     RemoveChildless = true
                                 };
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            else
                DataObjectIQ.DataDescriptions[Id] = stringCaption;

            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);
            dataResult.DataDelegates = GetMenuCommands();
            return dataResult;
        }
        /// <summary>
        /// Both lists are created and cached before any load consults them. CacheDataResult runs
        /// before the remove-invalid step, so the factory already holds the new unfiltered results
        /// when that step runs.
        /// </summary>
        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            DataObjectIQ = dataObjectIQ;
            Dispatcher = dispatcher;
            _documentIgnoreHandler.DocumentIQ = documentIQ;
            _documentIgnoreHandler.DataObjectIQ = dataObjectIQ;
            _documentIgnoreHandler.Document = Document;
            _documentIgnoreHandler.Dispatcher = dispatcher;
            _removeInvalidIgnoredErrorsAndMapToLive.DataObjectIQ = dataObjectIQ;
            _removeInvalidIgnoredErrorsAndMapToLive.Dispatcher = dispatcher;
            _documentReviewHandler.DocumentIQ = documentIQ;
            _documentReviewHandler.DataObjectIQ = dataObjectIQ;
            _documentReviewHandler.Document = Document;
            _documentReviewHandler.Dispatcher = dispatcher;
            _removeInvalidReviewedTermsAndMapToLive.DataObjectIQ = dataObjectIQ;
            _removeInvalidReviewedTermsAndMapToLive.Dispatcher = dispatcher;

            Common.CreateAndCacheTermsDefinedDuplicatesDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheTermsDefinedDuplicatesDocumentReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);

            CacheDataResult(dispatcher);
            RemoveInvalidIgnoresAndReviews();
            LoadResults(dataResult, false);
        }

        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            _removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            _removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();
        }

        /// <summary>
        /// Rebuilds the cache only when the run is not a refresh caused by an ignore or review; in
        /// that case the previous cache, and the factory's reference to it, are kept. The old cache
        /// is disposed before replacement, and the new one is loaded with loadAll true so ignored
        /// terms stay in it.
        /// </summary>
        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {
            if (DataObjectIQ.RefreshViewDueToIgnoreOrReview == false)
            {
                if (CachedDataResult != null)
                    CachedDataResult.Dispose();
                CachedDataResult = new DataResult(Id + "Cache", dispatcher);
                LoadResults(CachedDataResult, true);
                _ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }

        /// <summary>
        /// Wraps the load in a reset-and-release pass: existence flags are reset first and entries
        /// met again during loading are flagged as existing.
        /// RunReleaseFromGui_BasedOn_ExistsInCurrentResults then acts on those flags, and names
        /// longer than the run's rd_intMaxLengthDescription value are cut to it.
        /// </summary>
        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            var intMaxLengthDescription = (int)DataObjectIQ.GetRunData("rd_intMaxLengthDescription");
            dataResult.RunReset_ExistsInCurrentResults(null);
            LoadResultsTermsDuplicated(dataResult,  loadAll, DataObjectIQ.GetRunDescriptions(eDescriptionType.Term), intMaxLengthDescription);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        public void LoadResultsTermsDuplicated(DataResult dataResult, bool loadAll, List<DescriptionIQ> descriptionsIQ, int intMaxLengthDescription)
        {
            // Terms are grouped by exact definition text in a sorted list, so parents come out in
            // ordinal key order. Inside each group, definitions are keyed by GetHashCode; a
            // definition equal to one already present is skipped, so it is seen once, and a
            // distinct definition with the same hash takes the next free key.
            dataResult.RemoveResultChildrenCount = 2;
            var dicWordXtoWordY = new SortedList<string, SortedList<int, GroupWordsIQ>>();
            var dicDescriptionXtoRunsText = new Dictionary<Tuple<string, int>, string>();
            for (int i = 0; i < descriptionsIQ.Count; i++)
            {
                var descriptionIQ = descriptionsIQ[i];
                // Only term descriptions and linked descriptions take part; within them,
                // definitions of type Undefined are skipped.
                if (descriptionIQ.DescriptionType == eDescriptionType.Term || descriptionIQ.Linked)
                {
                    for (int intCountDefinition = 0; intCountDefinition < descriptionIQ.Definitions.Count; intCountDefinition++)
                    {
                        if (descriptionIQ.Definitions[intCountDefinition].Type != eGroupWordsIQType.Undefined)
                        {
                            string termDefined = descriptionIQ.Definitions[intCountDefinition].Text;
                            // The builder only ever holds the definition text, so each child's
                            // stored name is the same text as its parent key.
                            var runsWordMLTermDefined = new StringBuilder();

                            runsWordMLTermDefined.Append(termDefined);
                            if (!dicWordXtoWordY.ContainsKey(termDefined))
                                dicWordXtoWordY.Add(termDefined, new SortedList<int, GroupWordsIQ>());
                            var groupWordsIQHash = descriptionIQ.Definitions[intCountDefinition].GetHashCode();
                            // Example: definitions A and B both read Buyer and both hash to 17 but
                            // are not equal. A is stored at 17, and B finds 17 taken by a
                            // different definition and moves to 18. A later C equal to A stops at
                            // 17 and is not added.
                            while (dicWordXtoWordY[termDefined].ContainsKey(groupWordsIQHash) &&
                                   !dicWordXtoWordY[termDefined][groupWordsIQHash].Equals(descriptionIQ.Definitions[intCountDefinition]))
                                groupWordsIQHash++;
                            if (!dicWordXtoWordY[termDefined].ContainsKey(groupWordsIQHash))
                            {
                                dicWordXtoWordY[termDefined].Add(groupWordsIQHash, descriptionIQ.Definitions[intCountDefinition]);
                                // Keyed by the term text and the same key, so equal hashes under
                                // different term texts stay apart.
                                dicDescriptionXtoRunsText.Add(Tuple.Create(termDefined, groupWordsIQHash),
                                                         runsWordMLTermDefined.ToString());
                            }
                        }
                    }
                }
            }
            // Read once; it is set on a parent only when that parent has symbol text.
            var xmlCharacterTranslation = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.CharacterMap]["CharacterMap"][eSideFilterTriggersCollectionType.Text_Triggers];
            for (var index = 0; index < dicWordXtoWordY.Count; index++)
            {
                // A term text with one distinct definition is not a duplicate and yields no
                // parent; two or more do.
                if (dicWordXtoWordY.Values[index].Count > 1)
                {
                    SortedList<int,GroupWordsIQ> parent = dicWordXtoWordY.Values[index];
                    // The definition with the lowest key supplies the WordML runs when the term
                    // has symbols.
                    var term = parent.Values[0];
                    TextExtendedIQ termTextExtendedIQ;
                    TextExtendedIQ termTextAllExtendedIQ;
                    if (term.HasSymbols)
                    {
                        termTextExtendedIQ = new TextExtendedIQ(term.RunsWordML, 0);
                        termTextAllExtendedIQ = new TextExtendedIQ(term.RunsWordML, 0);
                    }
                    else
                    {
                        termTextExtendedIQ = null;
                        termTextAllExtendedIQ = null;
                    }
                    var parentNew = new GroupWordsIQ(dicWordXtoWordY.Keys[index], dicWordXtoWordY.Keys[index], Dispatcher)
                                        {
                                            TextExtended = termTextExtendedIQ,
                                            TextAllExtended = termTextAllExtendedIQ,
                                            CharacterTranslation = termTextExtendedIQ == null ? null : xmlCharacterTranslation
                                        };

                    // With loadAll set, as for the cache, no parent is filtered; otherwise an
                    // ignored parent is disposed and not added.
                    if (!loadAll && ParentTermWasIgnored(parentNew))
                    {
                        parentNew.Dispose();
                        continue;
                    }

                    // Children are attached to the instance the result returns, not to parentNew,
                    // which is passed by reference.
                    var parentInCurrentResult = dataResult.AddGroupWordsIQ(ref parentNew);
                    parentInCurrentResult.ResultComparisonGroups = DocumentIQ.GetComparisonGroupPosition();

                    for (int x = 0; x < dicWordXtoWordY.Values[index].Values.Count; x++)
                    {
                        var gwsIQChild = dicWordXtoWordY.Values[index].Values[x];
                        var stringName = dicDescriptionXtoRunsText[Tuple.Create(dicWordXtoWordY.Keys[index], dicWordXtoWordY.Values[index].Keys[x])];
                        // Example: with a maximum of 40 and a 55-character name, the first 40
                        // characters are kept.
                        if (stringName.Length > intMaxLengthDescription)
                            stringName = stringName.Substring(0, intMaxLengthDescription);
                        
                        var child = new GroupWordsIQ(stringName, stringName, Dispatcher);
                        child.AddWords(gwsIQChild.Words, eGroupWordsIQType.HyperLinkDefinition);
                        child.TextSuffix = gwsIQChild.TextSuffix;
                        child.DocumentName = gwsIQChild.DocumentName;
                        child.DocumentNumber = gwsIQChild.DocumentNumber;
                        child.LinkedId = gwsIQChild.LinkedId;
                        // A child already present from an earlier load is only flagged as existing
                        // for the release step, and the new copy is disposed.
                        if (!parentInCurrentResult.Children.ContainsKey(child))
                        {
                            parentInCurrentResult.AddGroupWordsIQ(child);
                        }
                        else
                        {
                            parentInCurrentResult.Children[child].ExistsInCurrentResult = true;
                            child.Dispose();
                        }
                        // Review status depends only on the parent's TextAll in the cached
                        // reviewed list; children then take their status from the parent.
                        parentInCurrentResult.IsReviewed = ParentTermWasReviewed(parentInCurrentResult);
                        Common.SetReviewStatusForChildrenByParent(parentInCurrentResult);
                    }
                }
            }
        }

        #region Logic Checks

        /// <summary>
        /// Virtual hook used on each loaded parent; the base checks only the document reviewed-term
        /// list.
        /// </summary>
        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term))
            {
                return true;//Exit if Parent Should be Reviewed.
            }
            return false;
        }

        private bool TermWasReviewed(GroupWordsIQ term)
        {
            string termText = term.TextAll;
           
            return TermWasReviewedForCurrentDocument(termText);
        }

        protected bool TermWasReviewedForCurrentDocument(string term)
        {
            IgnoredTermList cachedInvalidIgnoreErrors = Common.GetCachedTermsDefinedDuplicatesReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(term, cachedInvalidIgnoreErrors);
        }

        /// <summary>
        /// Virtual hook the load uses to drop parents; subclasses reverse it to list only ignored
        /// terms.
        /// </summary>
        protected virtual bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (TermWasIgnored(parentNew))
            {
                return true;//Exit if Parent Should be Ignored.
            }
            return false;
        }

        /// <summary>
        /// True if the term is in the cached document ignore list or, failing that, in the current
        /// user's list; the user check runs only when the document check is false.
        /// </summary>
        protected bool TermWasIgnored(GroupWordsIQ groupWord)
        {
            return
                TermWasIgnoredForCurrentDocument(groupWord) ||
                Common.TermWasIgnoredForCurrentUser(DataObjectIQ, groupWord.TextAll, "IGNORED_TERMS_DEFINED_DUPLICATES_LIST");
        }

        protected bool TermWasIgnoredForCurrentDocument(GroupWordsIQ groupWord)
        {
            IgnoredTermList cachedInvalidIgnoreErrors = Common.GetCachedTermsDefinedDuplicatesIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(groupWord, cachedInvalidIgnoreErrors);
        }
        #endregion

        /// <summary>
        /// Key 0 maps menu labels to pairs of delegates, the command first and its can-execute test
        /// second. The document ignore item is left out entirely when the disabling file exists.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> result = new Dictionary<int, Dictionary<string, object[]>>();
            Dictionary<string, object[]> menuItemDictionary = new Dictionary<string, object[]>();
  
            if (!Common.DisableDocumentIgnoreFileExists())
                menuItemDictionary.Add(
                    Resources.IGNORE_FOR_CURRENT_DOCUMENT,
                new object[] { new Function_Bool_1P_GroupWordsIQ(Ignore),
                                new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument)});

            menuItemDictionary.Add(
                Resources.ADD_TO_CUSTOM_LIST,
                new object[] { new Function_Bool_1P_GroupWordsIQ(AddToTheCustomList),
                                new Function_Bool_1P_GroupWordsIQ(CanExecuteAddToTheCustomList)});
            menuItemDictionary.Add(
                Resources.MARK_AS_REVIEWED,
                new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.ReviewParentOnly),
                                new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument) });
            menuItemDictionary.Add(
                Resources.MARK_AS_NOT_REVIEWED,
                new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed),
                                new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument)});

            result.Add(0, menuItemDictionary);
            
            return result;
        }

        /// <summary>
        /// Clears the parent's review mark through the review handler, against the cached
        /// reviewed-term list.
        /// </summary>
        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            return _documentReviewHandler.NotReviewParentOnly(groupWordsIQ, Common.GetCachedTermsDefinedDuplicatesReviewedTermList(DataObjectIQ), true);
        }

        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }

        /// <summary>
        /// The review mark is cleared first, then the ignore handler's result is returned.
        /// </summary>
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }

        /// <summary>
        /// Adds the term text to the run's custom list, creating the nested side-filter tables on
        /// first use, saves it to the user storage file and removes it from its result level. A
        /// term already on the list returns false, and in both cases the review mark is cleared and
        /// the view refreshed.
        /// </summary>
        public bool AddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            var returnValue = true;
            if (!DataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.ExcludedPermNoTermsFDupes))
                DataObjectIQ.SideFiltersRun.Add(eSideFilterType.ExcludedPermNoTermsFDupes, new Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>());

            if (!DataObjectIQ.SideFiltersRun[eSideFilterType.ExcludedPermNoTermsFDupes].ContainsKey("IGNORED_TERMS_DEFINED_DUPLICATES_LIST"))
                DataObjectIQ.SideFiltersRun[eSideFilterType.ExcludedPermNoTermsFDupes].Add("IGNORED_TERMS_DEFINED_DUPLICATES_LIST", new Dictionary<eSideFilterTriggersCollectionType, object>());

            if (!DataObjectIQ.SideFiltersRun[eSideFilterType.ExcludedPermNoTermsFDupes]["IGNORED_TERMS_DEFINED_DUPLICATES_LIST"].ContainsKey(eSideFilterTriggersCollectionType.Text_Triggers))
                DataObjectIQ.SideFiltersRun[eSideFilterType.ExcludedPermNoTermsFDupes]["IGNORED_TERMS_DEFINED_DUPLICATES_LIST"].Add(eSideFilterTriggersCollectionType.Text_Triggers, new Hashtable());

            var ignoredTermsHash = (Hashtable)DataObjectIQ.SideFiltersRun[eSideFilterType.ExcludedPermNoTermsFDupes]["IGNORED_TERMS_DEFINED_DUPLICATES_LIST"][eSideFilterTriggersCollectionType.Text_Triggers];

            if (!ignoredTermsHash.ContainsKey(groupWordsIQ.TextAll))
            {
                // The text is the key; the value is five empty strings.
                ignoredTermsHash.Add(groupWordsIQ.TextAll, new[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });
                InsertSideTrigger(eSideFilterType.ExcludedPermNoTermsFDupes.ToString(), "IGNORED_TERMS_DEFINED_DUPLICATES_LIST", eSideFilterTriggersCollectionType.Text_Triggers.ToString(), groupWordsIQ.TextAll);
                groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);

            }
            else
                returnValue = false;
            Common.RefreshView(groupWordsIQ, false);
            return returnValue;
        }

        /// <summary>
        /// False with no data object or when the term's text is already in the run's custom list;
        /// missing tables mean the term is not there, so the command is allowed.
        /// </summary>
        private bool CanExecuteAddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            if (DataObjectIQ == null) return false;

            var canExecut = true;
            if (DataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.ExcludedPermNoTermsFDupes) &&
                DataObjectIQ.SideFiltersRun[eSideFilterType.ExcludedPermNoTermsFDupes].ContainsKey("IGNORED_TERMS_DEFINED_DUPLICATES_LIST") &&
                DataObjectIQ.SideFiltersRun[eSideFilterType.ExcludedPermNoTermsFDupes]["IGNORED_TERMS_DEFINED_DUPLICATES_LIST"].ContainsKey(eSideFilterTriggersCollectionType.Text_Triggers))
            {
                Hashtable ignoredTermsHash =
                    (Hashtable)DataObjectIQ.SideFiltersRun[eSideFilterType.ExcludedPermNoTermsFDupes]["IGNORED_TERMS_DEFINED_DUPLICATES_LIST"][eSideFilterTriggersCollectionType.Text_Triggers];

                if (ignoredTermsHash != null && ignoredTermsHash.ContainsKey(groupWordsIQ.TextAll))
                    canExecut = false;
            }
            return canExecut;
        }

        /// <summary>
        /// Writes the trigger to the user storage file only if that file already exists and has no
        /// matching row; nothing is created otherwise.
        /// </summary>
        private static void InsertSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            using (var docVarsData = new TermDefinitionStorage())
            {
                FileInfo fileInto = TermDefinitionStorage.USER_DATA_STORAGE_FILE;
                if (fileInto.Exists)
                {
                    docVarsData.ReadXml(fileInto.FullName);
                    // Single quotes in the trigger text are doubled for the DataTable filter
                    // expression, so Buyer's becomes Buyer''s inside the quotes.
                    if (
                        docVarsData.SideFilter.Select(string.Format("FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND T0 = '{3}'",
                            stringType,
                            stringTag,
                            stringTriggerCollectionType,
                            stringTriggerText.Replace("'", "''"))).Length == 0)
                    {
                        // The new row gets a fresh Guid and empty strings in its remaining
                        // columns, and the whole data set is written back to the file.
                        docVarsData.SideFilter.AddSideFilterRow(Guid.NewGuid(), stringType, stringTag, stringTriggerCollectionType , stringTriggerText, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                        docVarsData.WriteXml(fileInto.FullName);
                    }
                }
            }
        }
    }
}
