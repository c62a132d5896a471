/*
 * A document-scoped filter that reports defined terms found uncapitalized, built from descriptions
 * of type TERMS_DEFINITIONS_UNCAPITALIZED that the listed pre-processors produce. Process first
 * wires the run's document, data object and dispatcher into two ignore/review handlers and two
 * cleanup objects, builds and caches the document ignore and reviewed lists, then fills an
 * unfiltered cache result and the filtered visible result. Menu actions let the user ignore a term
 * for the document, add it to a persisted user custom list, or toggle its reviewed mark; the
 * ignore and custom-list actions first clear reviewed marks on entries with the same text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Collections;

using Symenex.IQ.Build;
using Symenex.IQ.Extensions;
using System.Data;
using Symenex.Filters.Properties;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.IgnoredTerms.TermsDefinedButNotCapitalized;

namespace Symenex.Filters
{
    /// <summary>
    /// Virtual hooks (ignore check, review check, menu, cache and cleanup steps) let subclasses
    /// show different slices of the same results with different commands.
    /// </summary>
    public class TermsDefinedButNotCapitalized : IFilter
    {
        /// <summary>
        /// The ignore and review handlers share the single factory created in the constructor, and
        /// that factory later receives the cache result.
        /// </summary>
        protected TermDefinedButNotCapitalizedIgnoreHandler _documentIgnoreHandler;
        protected IgnoredTermFactory _ignoredErrorFactory;
        /// <summary>
        /// Two separate cleanup objects, one for the ignore list and one for the reviewed list;
        /// each gets its own data object and dispatcher in Process.
        /// </summary>
        readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        readonly TermReviewHandler _documentReviewHandler;
        readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;
        public DataObjectIQ DataObjectIQ { get; set; }
        public Dispatcher Dispatcher { get; set; }
        public DocumentIQ DocumentIQ { get; set; }
        /// <summary>
        /// Process does not set this; whatever value it holds when Process runs is passed on to
        /// both handlers.
        /// </summary>
        public object Document { get; set; }
        public DataResult CachedDataResult { get; set; }
        public string Id
        {
            // The runtime type name, so each subclass gets its own Id, and with it its own
            // description entry and cache name.
            get { return GetType().Name; }
        }
        public string[] PreProcessors
        {
            get
            {
                return new string[] { "LocateTermsDefinitions",
                                      "LocateSection",
                                      "LocateTermsInstances",
                                      "LoadDefinitionParagraphsPP",
                                      "LocateTermsDefintionsUncapitalized" };
            }
        }
        public eRunScope RunScope
        {
            get { return eRunScope.DOCUMENT_RUN; }
        }
        /// <summary>
        /// The factory is built first because both handlers take it; the handlers hold no run data
        /// until Process assigns it.
        /// </summary>
        public TermsDefinedButNotCapitalized()
            : base()
        {
            _ignoredErrorFactory = new IgnoredTermFactory(this);
            _documentIgnoreHandler = new TermDefinedButNotCapitalizedIgnoreHandler(_ignoredErrorFactory);
            _removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);
            _documentReviewHandler = new TermReviewHandler(_ignoredErrorFactory);
            _removeInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);
        }
        /// <summary>
        /// DataObjectIQ must already be set, which Process does. The caption is inserted or
        /// overwritten under Id, the header is read back from the descriptions, and the menu comes
        /// from the virtual GetMenuCommands, so a subclass's menu replaces the base one.
        /// </summary>
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            DataResult dataResult = new DataResult(Id, dispatcher);
            dataResult.RemoveChildless = true;
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            else
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);
            dataResult.DataDelegates = GetMenuCommands();
            return dataResult;
        }
        /// <summary>
        /// Order matters: handlers and cleanup objects get the run's objects before the Common
        /// calls that build the lists from them, and both lists exist before LoadResults, whose
        /// ignore and review checks read them back from the cache.
        /// </summary>
        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            DataObjectIQ = dataObjectIQ;
            Dispatcher = dispatcher;
            DocumentIQ = documentIQ;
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
            Common.CreateAndCacheTermsDefinedButNotCapitalizedDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheTermsDefinedButNotCapitalizedDocumentReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);
            // The cache is built and handed to the factory before the cleanup step runs.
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
        /// When the refresh comes from an ignore or review action the previous cache is kept;
        /// otherwise a fresh result named Id plus "Cache" is loaded with loadAll true, so it holds
        /// every candidate term whatever its ignore or review state.
        /// </summary>
        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                CachedDataResult = new DataResult(Id + "Cache", dispatcher);
                LoadResults(CachedDataResult, true);
                _ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }
        /// <summary>
        /// The load is bracketed: the reset with null runs before matching, the fill flags existing
        /// entries it meets again, and the release call afterwards acts on those flags.
        /// </summary>
        public void LoadResults(DataResult dataResult, bool loadAll)
        {

            dataResult.RunReset_ExistsInCurrentResults(null);
            LoadResultsTermsNotCapitalized(dataResult, loadAll, DataObjectIQ.GetRunDescriptions(eDescriptionType.TERMS_DEFINITIONS_UNCAPITALIZED));
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }
        /// <summary>
        /// Walks the descriptions and keeps only unlinked ones of type
        /// TERMS_DEFINITIONS_UNCAPITALIZED; within them, only instances keyed by
        /// GroupWordsIQTypeSingularWithDefCapitalized whose value collection is empty become
        /// entries. For example, an instance whose value holds 2 items is skipped at the count
        /// check.
        /// </summary>
        private void LoadResultsTermsNotCapitalized(DataResult dataResult, bool loadAll, List<DescriptionIQ> descriptionsIQ)
        {
            dataResult.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();
            // Character translation table from the CharacterMap side filter; it is attached only
            // to entries built with extended text.
            var characterMap = ((Hashtable)DataObjectIQ.SideFilters[eSideFilterType.CharacterMap]["CharacterMap"][eSideFilterTriggersCollectionType.Translations]);
            for (int i = 0; i < descriptionsIQ.Count; i++)
            {
                var descriptionIQ = descriptionsIQ[i];
                if (descriptionIQ.DescriptionType == eDescriptionType.TERMS_DEFINITIONS_UNCAPITALIZED)
                {
                    if (!descriptionIQ.Linked)
                    {
                        foreach (var item in descriptionIQ.Instances)
                        {
                            if (item.Key.Type == eGroupWordsIQType.GroupWordsIQTypeSingularWithDefCapitalized)
                            {
                                if (item.Value.Count > 0)
                                    continue;
                                StringBuilder stringBuilder = new StringBuilder();
                                stringBuilder.Append(item.Key.Text);
                                TextExtendedIQ textExtended, textAllExtended;
                                // Extended text is built only when the key has symbols; both
                                // extended objects come from the same runs and comparison mode,
                                // and a null TextExtended leaves CharacterTranslation null.
                                if (item.Key.HasSymbols)
                                {
                                    textExtended = new TextExtendedIQ(item.Key.RunsWordML, eCompareTypeSpacesHyphenes.CompareFullInstance);
                                    textAllExtended = new TextExtendedIQ(item.Key.RunsWordML, eCompareTypeSpacesHyphenes.CompareFullInstance);
                                }
                                else
                                {
                                    textExtended = null;
                                    textAllExtended = null;
                                }
                                GroupWordsIQ groupWord = new GroupWordsIQ(stringBuilder.ToString(), stringBuilder.ToString(), Dispatcher) { TextExtended = textExtended, TextAllExtended = textAllExtended, CharacterTranslation = textExtended == null ? null : characterMap };
                                groupWord.AddWords(item.Key.Words, eGroupWordsIQType.TermsDefinedButNotCapitalized);
                                // Ignore and review checks apply only to the visible load; the
                                // cache load keeps ignored terms and leaves IsReviewed untouched.
                                if (!loadAll)
                                {
                                    if (ParentTermWasIgnored(groupWord))
                                        continue;
                                    groupWord.IsReviewed = ParentTermWasReviewed(groupWord);
                                }
                                // Key lookup uses GroupWordsIQ equality, so a later occurrence
                                // matching an existing key marks that entry as still present and
                                // the new object is disposed instead of added.
                                if (!dataResult.Results.ContainsKey(groupWord))
                                    dataResult.AddGroupWordsIQ(ref groupWord);
                                else
                                {
                                    dataResult.Results[groupWord].ExistsInCurrentResult = true;
                                    groupWord.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            // Cleared after this result's fill, even when no entry was added.
            dataResult.FirstLoad = false;
        }
        /// <summary>
        /// Returning true skips the term. The base hides terms ignored for either the document or
        /// the current user; subclasses override this to invert the check.
        /// </summary>
        protected virtual bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (TermWasIgnored(parentNew))
                return true;
            return false;
        }
        bool TermWasIgnored(GroupWordsIQ groupWord)
        {
            return TermWasIgnoredForCurrentDocument(groupWord) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, groupWord.TextAll, "IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST");
        }
        /// <summary>
        /// Compares trimmed TextAll against the cached document ignore list. For terms with symbols
        /// the text is first rebuilt from the word runs through the character map, so the
        /// comparison uses the translated text instead of the raw one.
        /// </summary>
        protected bool TermWasIgnoredForCurrentDocument(GroupWordsIQ groupWord)
        {
            var list = Common.GetCachedTermsDefinedButNotCapitalizedIgnoredErrorList(DataObjectIQ);
            var groupWordTextAllToCheck = groupWord.TextAll.Trim();
            if (groupWord.HasSymbols)
            {
                var textExtendedIQ = new TextExtendedIQ(groupWord.RunsWordML, eCompareTypeSpacesHyphenes.CompareFullInstance);
                var textAllExtendedIQ = new TextExtendedIQ(groupWord.RunsWordML, eCompareTypeSpacesHyphenes.CompareFullInstance);
                var characterMap = ((Hashtable)DataObjectIQ.SideFilters[eSideFilterType.CharacterMap]["CharacterMap"][eSideFilterTriggersCollectionType.Translations]);
                var groupWordTranslated = new GroupWordsIQ(textExtendedIQ, textAllExtendedIQ, characterMap, Dispatcher);
                groupWordTranslated.AddWords(groupWord.Words);
                groupWordTextAllToCheck = groupWordTranslated.TextAll.Trim();
            }
            return Common.TermExistInIgnoredList(groupWordTextAllToCheck, list);
        }
        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term))
                return true;
            return false;
        }
        bool TermWasReviewed(GroupWordsIQ term)
        {
            return TermWasReviewedForCurrentDocument(term);
        }
        /// <summary>
        /// Unlike the ignore check, this passes the GroupWordsIQ itself, not its text, to the list
        /// lookup.
        /// </summary>
        bool TermWasReviewedForCurrentDocument(GroupWordsIQ child)
        {
            var list = Common.GetCachedTermsDefinedButNotCapitalizedReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, list);
        }
        /// <summary>
        /// Menu shape: key 0 maps each resource caption to a pair of delegates, the action and then
        /// its can-execute test. The document ignore command is left out when the disabling file
        /// exists; the custom-list and the two review commands are added in every case.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var functionKeyValues = new Dictionary<int, Dictionary<string, object[]>>();
            var headerKeyValues = new Dictionary<string, object[]>();
            object[] stDependents;
            if (!Common.DisableDocumentIgnoreFileExists())
            {
                stDependents = new object[] { new Function_Bool_1P_GroupWordsIQ(Ignore), new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument) };
                headerKeyValues.Add(Properties.Resources.IGNORE_FOR_CURRENT_DOCUMENT, stDependents);
            }
            stDependents = new object[] { new Function_Bool_1P_GroupWordsIQ(AddToTheCustomList), new Function_Bool_1P_GroupWordsIQ(CanExecuteAddToTheCustomList) };
            headerKeyValues.Add(Properties.Resources.ADD_TO_CUSTOM_LIST, stDependents);
            stDependents = new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.ReviewParentOnly), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument) };
            headerKeyValues.Add(Properties.Resources.MARK_AS_REVIEWED, stDependents);
            stDependents = new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument) };
            headerKeyValues.Add(Properties.Resources.MARK_AS_NOT_REVIEWED, stDependents);

            functionKeyValues.Add(0, headerKeyValues);
            return functionKeyValues;
        }
        bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            return _documentReviewHandler.NotReviewParentOnly(groupWordsIQ, Common.GetCachedTermsDefinedButNotCapitalizedReviewedTermList(DataObjectIQ), true);
        }
        /// <summary>
        /// Clears the reviewed mark on every watched result whose TextAll equals this one ignoring
        /// case, so "Term" and "term" are both cleared; this includes the entry itself when it is
        /// watched.
        /// </summary>
        void MarkAsNotReviewedGroup(GroupWordsIQ groupWordsIQ)
        {
            foreach (var item in groupWordsIQ.DataResult.ResultsWatch)
            {
                if (string.Compare(item.TextAll, groupWordsIQ.TextAll, StringComparison.OrdinalIgnoreCase) == 0)
                    MarkAsNotReviewed(item);
            }
        }
        bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }
        /// <summary>
        /// Reviewed marks on same-text entries are cleared before the document ignore handler
        /// records the term.
        /// </summary>
        bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewedGroup(groupWordsIQ);
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }
        /// <summary>
        /// Creates the nested CommonPLChar, IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST and
        /// SingleTrigger containers on demand, then keys the hashtable by TextAll. A new term is
        /// also written to the user storage file and removed from the result level; a term already
        /// present returns false, but the view is still refreshed.
        /// </summary>
        public bool AddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewedGroup(groupWordsIQ);
            var result = true;
            if (!DataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.CommonPLChar))
                DataObjectIQ.SideFiltersRun.Add(eSideFilterType.CommonPLChar, new Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>());
            if (!DataObjectIQ.SideFiltersRun[eSideFilterType.CommonPLChar].ContainsKey("IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST"))
                DataObjectIQ.SideFiltersRun[eSideFilterType.CommonPLChar].Add("IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST", new Dictionary<eSideFilterTriggersCollectionType, object>());
            if (!DataObjectIQ.SideFiltersRun[eSideFilterType.CommonPLChar]["IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST"].ContainsKey(eSideFilterTriggersCollectionType.SingleTrigger))
                DataObjectIQ.SideFiltersRun[eSideFilterType.CommonPLChar]["IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST"].Add(eSideFilterTriggersCollectionType.SingleTrigger, new Hashtable());
            var hashTable = ((Hashtable)DataObjectIQ.SideFiltersRun[eSideFilterType.CommonPLChar]["IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST"][eSideFilterTriggersCollectionType.SingleTrigger]);
            if (!hashTable.ContainsKey(groupWordsIQ.TextAll))
            {
                hashTable.Add(groupWordsIQ.TextAll, new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });
                InsertSideTrigger(eSideFilterType.CommonPLChar.ToString(),
                                                        "IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST",
                                                        eSideFilterTriggersCollectionType.SingleTrigger.ToString(),
                                                        groupWordsIQ.TextAll);
                groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            }
            else
                result = false;
            Common.RefreshView(groupWordsIQ, false);
            return result;
        }
        /// <summary>
        /// False when there is no data object or the term's exact TextAll is already in the
        /// in-memory custom list; true when any of the nested containers is missing.
        /// </summary>
        bool CanExecuteAddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            if (DataObjectIQ == null)
                return false;
            var result = true;
            if (DataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.CommonPLChar))
                if (DataObjectIQ.SideFiltersRun[eSideFilterType.CommonPLChar].ContainsKey("IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST"))
                    if (DataObjectIQ.SideFiltersRun[eSideFilterType.CommonPLChar]["IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST"].ContainsKey(eSideFilterTriggersCollectionType.SingleTrigger))
                    {
                        var hashTable = ((Hashtable)DataObjectIQ.SideFiltersRun[eSideFilterType.CommonPLChar]["IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST"][eSideFilterTriggersCollectionType.SingleTrigger]);
                        if (hashTable != null && hashTable.ContainsKey(groupWordsIQ.TextAll))
                            result = false;
                    }
            return result;
        }
        /// <summary>
        /// Persists one trigger row. Nothing is read or written when the user storage file does not
        /// exist. Single quotes in the trigger text are doubled for the row filter, so it's is
        /// matched as it''s, and a row is added and the file rewritten only when no matching row
        /// exists.
        /// </summary>
        private static void InsertSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            using (var termDefinition = new TermDefinitionStorage())
            {
                var fileInfoSrc = TermDefinitionStorage.USER_DATA_STORAGE_FILE;
                if (fileInfoSrc.Exists)
                {
                    termDefinition.ReadXml(fileInfoSrc.FullName);
                    var arrayOfDataRows = termDefinition.SideFilter.Select(string.Format("FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND T0 = '{3}'",
                                                                                          stringType,
                                                                                          stringTag,
                                                                                          stringTriggerCollectionType,
                                                                                          stringTriggerText.Replace("'", "''")));
                    if (arrayOfDataRows.Length == 0)
                    {
                        termDefinition.SideFilter.AddSideFilterRow(Guid.NewGuid(),
                                                                   stringType,
                                                                   stringTag,
                                                                   stringTriggerCollectionType,
                                                                   stringTriggerText,
                                                                   string.Empty,
                                                                   string.Empty,
                                                                   string.Empty,
                                                                   string.Empty,
                                                                   string.Empty,
                                                                   string.Empty);
                        termDefinition.WriteXml(fileInfoSrc.FullName);
                    }
                }
            }
        }
    }
}
