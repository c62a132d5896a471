/*
 * Finds references in the document that resolve to more than one numbered element and reports each
 * one as a hit, backed by per-document ignore and review lists. Process first copies the run
 * context into the filter and its helpers, then builds and caches both lists. It then rebuilds a
 * full cached result unless the refresh comes from an ignore or review, prunes the lists, and
 * finally loads the visible result. Loading gathers references from changed paragraphs and
 * discards those that follow a reference keyword and resolve. It keeps the others whose filtered
 * candidates number more than one. Menu actions attached in CreateDataResult let the user ignore,
 * review or un-review a hit.
 */
using Symenex.Filters.IgnoredTerms;
using Symenex.IQ.Build;

using Symenex.IQ.Build.Numbering;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Threading;

namespace Symenex.Filters
{
    public class ReferencesMappedMultipleHits : IFilter
    {
        /// <summary>
        /// Both handlers share one IgnoredTermFactory, while each list gets its own
        /// RemoveInvalidItems instance; all of them receive their context in Process.
        /// </summary>
        private readonly TermIgnoreHandler _documentIgnoreHandler;
        private readonly IgnoredTermFactory _ignoredErrorFactory;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        private readonly TermReviewHandler _documentReviewHandler;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;

        public DataObjectIQ DataObjectIQ { get; set; }
        public Dispatcher Dispatcher { get; set; }
        public DocumentIQ DocumentIQ { get; set; }
        public Object Document { get; set; }
        public DataResult CachedDataResult { get; set; }
        /// <summary>
        /// Id is the runtime type name, so a subclass gets its own description key and its own
        /// cache name (Id + "Cache").
        /// </summary>
        public string Id { get { return GetType().Name; } }
        public string[] PreProcessors { get { return new string[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP", "LocateTermsDefintionsUncapitalized", "TermsUsedNotDefined" }; } }
        public eRunScope RunScope { get { return eRunScope.GROUP_GROUPLEVEL; } }

        /// <summary>
        /// The RemoveInvalidItems instances wrap this filter but have no DataObjectIQ or Dispatcher
        /// until Process assigns them, so RemoveInvalidIgnoresAndReviews relies on Process having
        /// run.
        /// </summary>
        public ReferencesMappedMultipleHits()
        {
            this._ignoredErrorFactory = new IgnoredTermFactory(this);
            this._documentIgnoreHandler = new TermIgnoreHandler(this._ignoredErrorFactory);

            this._removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);

            this._documentReviewHandler = new TermReviewHandler(this._ignoredErrorFactory);
            this._removeInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);
        }

        #region IFilter Members

        /// <summary>
        /// Builds an empty result for this filter and attaches the menu commands. The caption is
        /// stored as this Id's description, added on first use and overwritten afterwards, and the
        /// header is built from it. DocumentIQ and DataObjectIQ must already be set.
        /// </summary>
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            DataResult dataResult = new DataResult(Id, dispatcher);

            dataResult.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();

            dataResult.RemoveChildless = true;

            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {

                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }

            dataResult.Header = DataObjectIQ.GetTitleDescription(Symenex.IQ.Build.DataObjectIQ.DataDescriptions, Id, string.Empty);

            dataResult.DataDelegates = GetMenuCommands();

            return dataResult;
        }

        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            DocumentIQ = documentIQ;
            DataObjectIQ = dataObjectIQ;
            Dispatcher = dispatcher;

            // The handlers receive the same context; Document is taken from this filter's own
            // property, not from a parameter.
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

            // LoadResults reads these cached lists (the review list for every hit, the ignore list
            // when loadAll is false), so they must exist before the calls below.
            Common.CreateAndCacheReferencesMappedMultipleHitsIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheReferencesMappedMultipleHitsReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);

            // Order: full cached result first, then pruning of the lists, then the visible load,
            // which checks hits against the pruned lists.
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
        /// Skipped when the refresh is only due to an ignore or review, so the earlier cache is
        /// reused; otherwise the old cache is disposed and every hit is loaded with loadAll true,
        /// so nothing is filtered out as ignored, and the new cache is handed to the factory.
        /// </summary>
        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                if (this.CachedDataResult != null)
                {
                    CachedDataResult.Dispose();
                }
                this.CachedDataResult = new DataResult(this.Id + "Cache", dispatcher);
                LoadResults(CachedDataResult, true);
                this._ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }

        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            // Each run-data value is cast to a fixed type, so the keys must hold exactly these
            // types.
            int intMaxLengthDescription = (int)DataObjectIQ.GetRunData("rd_intMaxLengthDescription");
            Dictionary<int, bool> dictionaryParagraphsTOC = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toc_paragraphs");
            Dictionary<int, bool> dictionaryParagraphsTOA = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toa_paragraphs");
            Dictionary<int, bool> dictionaryExclusions = new Dictionary<int, bool>();
            List<ParagraphIQ> paragraphsIQToProcess = (List<ParagraphIQ>)DataObjectIQ.GetRunData("rd_list_paragraphs_to_process");
            List<string> listKeyWords = (List<string>)DataObjectIQ.GetRunData("rd_reference_phrases");
            List<GroupWordsIQ> legislationsFound = Common.GetLegislationsList(this.DataObjectIQ);

            // Table-of-contents and table-of-authorities paragraphs are merged into one exclusion
            // map, used both when gathering references and when filtering candidates.
            ProcessHelpers.LoadExclusions(dictionaryExclusions, dictionaryParagraphsTOC);
            ProcessHelpers.LoadExclusions(dictionaryExclusions, dictionaryParagraphsTOA);

            // dataResult is reset for the changed paragraphs before loading and released
            // afterwards based on ExistsInCurrentResults, so these three calls must stay in this
            // order.
            List<ParagraphIQ> paragraphsChanged = Common.GetAllChangedParagraphs(DocumentIQ, paragraphsIQToProcess, loadAll, CachedDataResult);
            dataResult.RunReset_ExistsInCurrentResults(paragraphsChanged);
            LoadResults_ReferencesMappedMultipleHits(dataResult, loadAll, paragraphsChanged, DocumentIQ.NumberingEngine, listKeyWords, intMaxLengthDescription, dictionaryExclusions, legislationsFound);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }
        /// <summary>
        /// Runs in two passes. The first takes out of the found references any that follow a
        /// reference keyword and resolve to at least one numbering element. The second reports each
        /// remaining reference whose filtered candidate list still holds more than one element.
        /// </summary>
        private void LoadResults_ReferencesMappedMultipleHits(DataResult dataResult, bool loadAll, List<ParagraphIQ> paragraphsChanged, NumberingEngine numberingEngine, List<string> listKeyWords, int intMaxLengthDescription, Dictionary<int, bool> dictionaryParagraphsExclusions, List<GroupWordsIQ> legislationsFound)
        {
            dataResult.RemoveChildless = true;
            dataResult.RemoveResultChildrenCount = 0;

            bool xyzToBePartOfNumbering = false;
            // The value is parsed from its text; text that is not a boolean leaves the flag false.
            Boolean.TryParse(DataObjectIQ.GetRunData("rd_WxyzToBePartOfNumbering").ToString(), out xyzToBePartOfNumbering);
            numberingEngine.IgnoreWxyzInListNums = xyzToBePartOfNumbering;

            // The engine receives the exclusion map before its lookup tables are read below.
            numberingEngine.DictionaryParagraphsExclusions = dictionaryParagraphsExclusions;
            Dictionary<string, List<NumberingElement>> dictionaryNumberingElementsByText = numberingEngine.NumberingElementsByPattern;
            Dictionary<string, List<NumberingElement>> dictionaryNumberingElements = numberingEngine.NumberingElementsByRawPatternNoPunctuation;
            Dictionary<NumberingElement, int> dictionaryAllNumberingElements = numberingEngine.AllNumberingElementsIndexByNumberingElement;
            // The key list of the index map is passed alongside the map itself to every
            // CheckReferences call.
            List<NumberingElement> listAllNumberingElements = dictionaryAllNumberingElements.Keys.ToList<NumberingElement>();
            Dictionary<GroupWordsIQ, GroupWordsIQ> referencesFoundInDocument = ProcessHelpers.GetReferences(paragraphsChanged, dictionaryParagraphsExclusions, Dispatcher, legislationsFound);

            // For each keyword phrase, matching words in the changed paragraphs are grouped, and
            // the reference right after each group is resolved.
            for (int indexKeyWord = 0; indexKeyWord < listKeyWords.Count; indexKeyWord++)
            {
                string stringKeyWord = listKeyWords[indexKeyWord];
                List<WordIQ> listWordsIQToProcess = DocumentIQ.ApplyFilters(paragraphsChanged, stringKeyWord, eCompareType.eCharacters_Including_FormattingAndSpaces);
                if ((listWordsIQToProcess != null) && (listWordsIQToProcess.Count > 0))
                {
                    List<GroupWordsIQ> listGroupWordsIQ_Words = DocumentIQ.GetGroupWords(listWordsIQToProcess, Dispatcher);

                    for (int indexWords = 0; indexWords < listGroupWordsIQ_Words.Count; indexWords++)
                    {
                        GroupWordsIQ groupWordsIQ_Words = listGroupWordsIQ_Words[indexWords];
                        GroupWordsIQ groupWordsIQFollowingReference = ProcessHelpers.GetFollowingReference(groupWordsIQ_Words, Dispatcher);

                        if (groupWordsIQFollowingReference != null)
                        {
                            List<NumberingElement> elementsToFilter = ProcessHelpers.CheckReferences(groupWordsIQFollowingReference, dictionaryNumberingElements, dictionaryNumberingElementsByText, dictionaryAllNumberingElements, listAllNumberingElements, Dispatcher);
                            if ((elementsToFilter != null) && (elementsToFilter.Count > 0))
                            {
                                // A leading minimum-space word is dropped from the reference's
                                // words.
                                if (groupWordsIQFollowingReference.FirstWord.WordType == eWordType.SPACE_MINIMUM)
                                {
                                    groupWordsIQFollowingReference.Words.RemoveAt(0);
                                }
                                // Removing it from the set means the second pass never reports a
                                // keyword-led reference that already resolves.
                                if (referencesFoundInDocument.ContainsKey(groupWordsIQFollowingReference))
                                {
                                    referencesFoundInDocument.Remove(groupWordsIQFollowingReference);
                                }
                            }

                        }
                    }
                    // Both lists are cleared after each keyword; a keyword with no matches skips
                    // this block.
                    listGroupWordsIQ_Words.Clear();
                    listWordsIQToProcess.Clear(); ;
                }
            }
            // Display character map, assigned only to hits whose characters contain a symbol.
            Hashtable hashtableDisplayCharactersBasedonCharacters = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.SideFilterSuggestedCrossReferences]["CharacterMap"][eSideFilterTriggersCollectionType.CharactersBinding];
            List<GroupWordsIQ> keyList = referencesFoundInDocument.Keys.ToList();
            // Keys are walked in the dictionary's enumeration order, and every reference after the
            // first is also processed together with its predecessor for a preceding keyword.
            for (int indexGroupWord = 0; indexGroupWord < keyList.Count; indexGroupWord++)
            {
                GroupWordsIQ actualGroupWord = keyList[indexGroupWord];
                if (indexGroupWord > 0)
                {
                    ProcessHelpers.ProcessReferenceForPreceedingKeyWord(keyList[indexGroupWord - 1], keyList[indexGroupWord], NumberingEngine.HashtableNumberingKeyWords);
                }
                // Candidates are resolved, trimmed to those whose end path matches, then filtered
                // by locator trigger and paragraph exclusions; for example, three candidates of
                // which two survive produce a hit, while one survivor or none produces nothing.
                List<NumberingElement> elementsToFilter = ProcessHelpers.CheckReferences(actualGroupWord, dictionaryNumberingElements, dictionaryNumberingElementsByText, dictionaryAllNumberingElements, listAllNumberingElements, Dispatcher);
                if (elementsToFilter != null)
                {
                    ProcessHelpers.RemoveElementsWhoseEndPathDoNotMatch(elementsToFilter, actualGroupWord);
                }
                elementsToFilter = ProcessHelpers.FilterByLocatorTrigger(elementsToFilter, actualGroupWord, numberingEngine);
                elementsToFilter = ProcessHelpers.FilterByParagraphExclusions(elementsToFilter, numberingEngine, dictionaryParagraphsExclusions);
                if ((elementsToFilter != null) && (elementsToFilter.Count > 1))
                {
                    // The hit is a new validation group on the same words; its description covers
                    // the processing block that starts at the previous paragraph word, or at the
                    // first word when there is none.
                    GroupWordsIQ groupWordsIQ = new GroupWordsIQ(actualGroupWord.Words, eGroupWordsIQType.COMPARISON_VALIDATE, Dispatcher);
                    List<WordIQ> listWordsToUse = DocumentIQ.GetWordsForProcessing(actualGroupWord.FirstWord.PreviousParagraphWord != null ? actualGroupWord.FirstWord.PreviousParagraphWord : actualGroupWord.FirstWord, eSideFilterRegexProcessingScope.BLOCK);
                    StringBuilder stringBuilderText = new StringBuilder();
                    List<CharacterIQ> listCharacters = new List<CharacterIQ>();
                    foreach (WordIQ wordIQ in listWordsToUse)
                    {
                        stringBuilderText.Append(wordIQ.Text);
                        // Characters are added whole words at a time while the count is at most
                        // the limit, so the list can overshoot: limit 100, 98 collected and a
                        // 10-character word give 108.
                        if (listCharacters.Count <= intMaxLengthDescription)
                        {
                            listCharacters.AddRange(wordIQ.CharactersList);
                        }
                    }

                    if (ProcessHelpers.CheckIfCharactersContainSymbol(listCharacters))
                    {
                        groupWordsIQ.TextExtended = new TextExtendedIQ(listCharacters, eCompareTypeSpacesHyphenes.SPACE_HYPHEN_BOTH);
                        groupWordsIQ.TextAllExtended = groupWordsIQ.TextExtended;
                        groupWordsIQ.CharacterTranslation = hashtableDisplayCharactersBasedonCharacters;
                    }

                    // Non-breaking spaces and the special hyphen become a plain space and hyphen
                    // before the text is stored.
                    string stringText = stringBuilderText.ToString().Replace(DocumentIQ.SPACE_NONBREAKING, DocumentIQ.SPACE).Replace(DocumentIQ.HYPHEN_H, DocumentIQ.HYPHEN);

                    groupWordsIQ.Text = stringText;
                    // TextAll keeps the full text, which the user-ignore check uses; Text is then
                    // cut to the limit, e.g. 250 characters become 200 when the limit is 200.
                    groupWordsIQ.TextAll = groupWordsIQ.Text;
                    StringBuilder stringBuilderModified = new StringBuilder(groupWordsIQ.Text);

                    if (stringBuilderModified.Length > intMaxLengthDescription)
                    {
                        stringBuilderModified.Length = intMaxLengthDescription;
                    }
                    groupWordsIQ.Text = stringBuilderModified.ToString();

                    // Ignored hits are skipped only when loadAll is false, so the cached result
                    // keeps every hit; a skipped group is disposed because it was never added.
                    if (!loadAll && ParentTermWasIgnored(groupWordsIQ))
                    {
                        groupWordsIQ.Dispose();
                        continue;
                    }

                    // Review state is set on both the cached and the visible load.
                    groupWordsIQ.IsReviewed = ParentTermWasReviewed(groupWordsIQ);
                    dataResult.AddGroupWordsIQ(ref groupWordsIQ);
                }
            }
        }

        /// <summary>
        /// Virtual hook; here it checks only the document's cached review list.
        /// </summary>
        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term))
            {
                return true;
            }
            return false;
        }

        private bool TermWasReviewed(GroupWordsIQ term)
        {
            return TermWasReviewedForCurrentDocument(term);
        }

        private bool TermWasReviewedForCurrentDocument(GroupWordsIQ child)
        {
            IgnoredTermList reviewedTermListForDocument = Common.GetCachedReferencesMappedMultipleHitsReviewedTermList(DataObjectIQ);

            return Common.TermExistInIgnoredList(child, reviewedTermListForDocument);
        }

        /// <summary>
        /// Virtual hook; the base checks both the document list and the per-user list named
        /// IGNORED_AMBIGUOUS_SECTION_REFERENCES_LIST.
        /// </summary>
        protected virtual bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (TermWasIgnored(parentNew))
            {
                return true;
            }
            return false;
        }
        private bool TermWasIgnored(GroupWordsIQ groupWord)
        {
            // The per-user check uses the full TextAll with characters invalid in XML removed and
            // the ends trimmed, so cutting Text to the description limit does not affect matching.
            string textCleaned = Common.RemoveInvalidXmlChars(groupWord.TextAll).Trim();

            return (TermWasIgnoredForCurrentDocument(groupWord) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, textCleaned, "IGNORED_AMBIGUOUS_SECTION_REFERENCES_LIST"));
        }

        protected bool TermWasIgnoredForCurrentDocument(GroupWordsIQ groupWord)
        {
            IgnoredTermList ignoredTermListForDocument = Common.GetCachedReferencesMappedMultipleHitsIgnoredErrorList(DataObjectIQ);

            return Common.TermExistInIgnoredList(groupWord, ignoredTermListForDocument);
        }
        /// <summary>
        /// Builds a single level-0 menu keyed by resource label, where each entry pairs an action
        /// with its can-execute check; Ignore appears only when no disable-document-ignore file
        /// exists, while review and un-review always appear.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> dictionaryMenuActionLevel0 = new Dictionary<int, Dictionary<string, object[]>>();
            Dictionary<string, object[]> levelMenu0 = new Dictionary<string, object[]>();

            if (!Common.DisableDocumentIgnoreFileExists())
            {

                object[] functionsForIgnoreForCurrentDocument =
                {   new Function_Bool_1P_GroupWordsIQ(this.Ignore),
                        new Function_Bool_1P_GroupWordsIQ(this.CanExecuteIgnoreForCurrentDocument)
                };

                levelMenu0.Add(Symenex.Filters.Properties.Resources.IGNORE_FOR_CURRENT_DOCUMENT, functionsForIgnoreForCurrentDocument);
            }

            //Review for current document
            object[] functionsReviewForCurrentDocument =
            {
                    new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.ReviewParentOnly),
                    new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument)
                };

            levelMenu0.Add(Symenex.Filters.Properties.Resources.MARK_AS_REVIEWED, functionsReviewForCurrentDocument);

            //NotReview for current document
            object[] functionsNotReviewForCurrentDocument =
                        {
                            new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed),
                            new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument)
                        };

            levelMenu0.Add(Symenex.Filters.Properties.Resources.MARK_AS_NOT_REVIEWED, functionsNotReviewForCurrentDocument);
            dictionaryMenuActionLevel0.Add(0, levelMenu0);

            return dictionaryMenuActionLevel0;

        }

        /// <summary>
        /// Clears any review mark first so the term does not stay on the review list, then ignores
        /// it; the result is the ignore handler's.
        /// </summary>
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);

            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }

        /// <summary>
        /// Un-reviews the term against the document's cached review list.
        /// </summary>
        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            return _documentReviewHandler.NotReviewParentOnly(groupWordsIQ, Common.GetCachedReferencesMappedMultipleHitsReviewedTermList(DataObjectIQ), true);
        }

        /// <summary>
        /// Always allowed; the menu entry itself exists only when ignoring is enabled.
        /// </summary>
        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }


        #endregion
    }
}
