/*
 * Reports paragraphs whose numbering the document's NumberingEngine flags as a problem. Each one
 * becomes a GroupWordsIQ inside a DataResult, with ignore and review commands attached. Process
 * first copies the run context into the ignore and review handlers and their invalid-item
 * removers, then rebuilds the cached ignored and reviewed lists. Next it builds an unfiltered
 * cache result, prunes stale ignores and reviews, and finally loads the visible results, dropping
 * ignored terms and flagging reviewed ones. A single IgnoredTermFactory is shared by both handlers
 * and receives the cache result, and virtual hooks let subclasses change the ignore test, caching,
 * pruning and menu.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Symenex.Filters.IgnoredTerms;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;


namespace Symenex.Filters
{
    public class InconsistentNumbering : IFilter
    {
        #region Members

        /// <summary>
        /// Both handlers share the one factory created in the constructor. Each list gets its own
        /// RemoveInvalidItems instance, and RemoveInvalidIgnoresAndReviews runs the two separately.
        /// </summary>
        private readonly TermIgnoreHandler _documentIgnoreHandler;
        private readonly IgnoredTermFactory _ignoredErrorFactory;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        private readonly TermReviewHandler _documentReviewHandler;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;

        #endregion

        #region Properties

        public DataObjectIQ DataObjectIQ {get;set;}
        public Dispatcher Dispatcher {get; set;}
        public DocumentIQ DocumentIQ {get;set;}
        /// <summary>
        /// Process does not set this property. Whatever the caller assigned here before Process is
        /// what the handlers receive as their document.
        /// </summary>
        public object Document { get; set; }
        public DataResult CachedDataResult {get; set;}

        /// <summary>
        /// This is the runtime type name, so each subclass gets its own Id. For example, the
        /// ignored-terms subclass yields "InconsistentNumberingIgnoredTermsForDocument", which keys
        /// its description and its cache result apart from this filter's.
        /// </summary>
        public string Id { get { return GetType().Name; } }

        /// <summary>
        /// Names of the preprocessing steps this filter requests; a new array is created on every
        /// read.
        /// </summary>
        public string[] PreProcessors { get { return new string[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP" , "LocateSchedules"}; } }

        public eRunScope RunScope { get { return eRunScope.Either; } }

        #endregion Properties

        #region Constructor

        public InconsistentNumbering()
        {
            _ignoredErrorFactory = new IgnoredTermFactory(this);
            _documentIgnoreHandler = new TermIgnoreHandler(_ignoredErrorFactory);
            _removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);

            _documentReviewHandler = new TermReviewHandler(_ignoredErrorFactory);
            _removeInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);

        }

        #endregion Constructor

        #region public methods

        /// <summary>
        /// Builds an empty result shell. It records the caption under this filter's Id in
        /// DataDescriptions, adding or overwriting the entry, and derives the header from that
        /// entry. It then attaches the menu from the virtual GetMenuCommands, so subclasses supply
        /// their own commands.
        /// </summary>
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            DataResult result = new DataResult(this.Id, dispatcher);
            result.ResultComparisonGroups = DocumentIQ.GetComparisonGroupPosition();
            result.RemoveChildless = true;

            if (!DataObjectIQ.DataDescriptions.ContainsKey(this.Id))
            {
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

        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            // These three properties must be set first, because the cache and load steps below
            // read DataObjectIQ, DocumentIQ and Dispatcher from the instance rather than from the
            // arguments.
            DataObjectIQ = dataObjectIQ;
            Dispatcher = dispatcher;
            DocumentIQ = documentIQ;

            //ignored errors
            _documentIgnoreHandler.DocumentIQ = documentIQ;
            _documentIgnoreHandler.DataObjectIQ = dataObjectIQ;
            _documentIgnoreHandler.Document = Document;
            _documentIgnoreHandler.Dispatcher = dispatcher;

            _removeInvalidIgnoredErrorsAndMapToLive.DataObjectIQ = dataObjectIQ;
            _removeInvalidIgnoredErrorsAndMapToLive.Dispatcher = dispatcher;

            //reviewed terms
            _documentReviewHandler.DocumentIQ = documentIQ;
            _documentReviewHandler.DataObjectIQ = dataObjectIQ;
            _documentReviewHandler.Document = Document;
            _documentReviewHandler.Dispatcher = dispatcher;

            _removeInvalidReviewedTermsAndMapToLive.DataObjectIQ = dataObjectIQ;
            _removeInvalidReviewedTermsAndMapToLive.Dispatcher = dispatcher;

            //old ignored terms may not contain mappedToLive data - so re-initialise
            Common.CreateAndCacheInconsistentNumberingDocumentIgnoredErrorList(dataObjectIQ, documentIQ,_ignoredErrorFactory, _documentIgnoreHandler,_removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheInconsistentNumberingDocumentReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);

            // The cache is built before pruning, and CacheDataResult hands it to the factory, so
            // the factory already holds the current cache when the removers run.
            CacheDataResult(dispatcher);

            RemoveInvalidIgnoresAndReviews();

            // This load uses loadAll false, so the ignore and review checks apply. The reset runs
            // before it and the release runs after it, both driven by the ExistsInCurrentResults
            // state.
            dataResult.RunReset_ExistsInCurrentResults(null);
            LoadResults(dataResult, false);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        /// <summary>
        /// Virtual so that a subclass can change how stale ignored and reviewed entries are pruned.
        /// By default each list's remover runs once, with ignored entries first.
        /// </summary>
        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            _removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            _removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();

        }

        /// <summary>
        /// Skipped when DataObjectIQ.RefreshViewDueToIgnoreOrReview is true, so a refresh caused by
        /// an ignore or review keeps the previous cache. Otherwise the old cache is disposed and
        /// replaced by a full load with loadAll true, which applies no ignore or review filtering,
        /// and the factory is pointed at the new cache.
        /// </summary>
        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                if (CachedDataResult != null)
                    CachedDataResult.Dispose();

                CachedDataResult = new DataResult(Id + "Cache", dispatcher); 
                this.LoadResults(CachedDataResult, true);
                _ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }

        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            // The explicit cast requires this run data to hold an int; a null value or any other
            // type throws here.
            int intMaxLengthDescription = (int)DataObjectIQ.GetRunData("rd_intMaxLengthDescription");
            Dictionary<int, bool> dictionaryTOCParagraphsExclusions = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toc_paragraphs");
            Dictionary<int, bool> dictionaryTOAParagraphsExclusions = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toa_paragraphs");

            // Table-of-contents, table-of-authorities and schedule paragraph exclusions are merged
            // into this one dictionary. Only the schedule entry falls back to an empty dictionary
            // when its run data is missing.
            Dictionary<int, bool> dictionaryParagraphsExclusions = new Dictionary<int, bool>();
            Dictionary<int, bool> dictionaryScheduleParagraphsAttachmentsOperativesTAC = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_schedule_paragraphs_etc") ?? new Dictionary<int, bool>();

            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryTOCParagraphsExclusions);
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryTOAParagraphsExclusions);
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryScheduleParagraphsAttachmentsOperativesTAC);

            LoadResultsInconsistentNumbering(
                dataResult,
                loadAll,
                DocumentIQ.NumberingEngine,
                intMaxLengthDescription,
                dictionaryParagraphsExclusions
                );
        }

        private void LoadResultsInconsistentNumbering(DataResult dataResult, bool loadAll, NumberingEngine numberingEngine,
            int intMaxLengthDescription,  Dictionary<int, bool> dictionaryParagraphsExclusions)
        {
            #region Reset

            bool boolWxyzListNumberingToBeConsiderd = false;
            bool boolSuppressResultFromNumbering = false;

            // ToString throws if the run data value is null. An unparsable string leaves the flag
            // false, because TryParse writes false on failure.
            bool.TryParse(DataObjectIQ.GetRunData("rd_WxyzToBePartOfNumbering").ToString(), out boolWxyzListNumberingToBeConsiderd);
            bool.TryParse(DataObjectIQ.GetRunData("rd_SuppressResultFromNumbering").ToString(), out boolSuppressResultFromNumbering);

            numberingEngine.IgnoreWxyzInListNums = boolWxyzListNumberingToBeConsiderd;
            // Both settings are assigned to the engine before it is asked for the elements with
            // numbering problems.
            numberingEngine.DictionaryParagraphsExclusions = dictionaryParagraphsExclusions;

            var dictionaryNumberingElementsByPattern = numberingEngine.NumberingElementsByPattern;

            var dictionaryNumberingElementsByRawPatternNoPunctuation = numberingEngine.NumberingElementsByRawPatternNoPunctuation;

            var allNumberingElements = numberingEngine.AllNumberingElements;

            var dictionaryAllNumberingElementsIndexByNumberingElement = numberingEngine.AllNumberingElementsIndexByNumberingElement;

            List<NumberingElement> numberingElementsWithNumberingProblems = numberingEngine.GetNumberingElementsWithNumberingProblems(boolSuppressResultFromNumbering);
            #endregion Reset

            for (int index = 0; index < numberingElementsWithNumberingProblems.Count; index++)
            {
                NumberingElement numberingElement = numberingElementsWithNumberingProblems[index];

                ParagraphIQ paragraphIQ = allNumberingElements[numberingElement];

                string result = string.Empty;

                // The caption depends on the element type. The plain pattern types, and any type
                // not listed, use the whole paragraph text. The two mixed types join the element's
                // T value, a space and the processed text of its last word, so their Words list
                // must not be empty.
                switch (numberingElement.Type)
                {
                    case eNumberingType.PhysicalNumberingPattern:
                        result = paragraphIQ.Text;
                        break;
                    case eNumberingType.ListLevelNumberingPattern:
                        result = paragraphIQ.Text;
                        break;
                    case eNumberingType.PhysicalNumberingPatternMixed:
                        result = numberingElement.T + ' ' + DocumentIQ.GetTextForProcessing(numberingElement.Words[numberingElement.Words.Count - 1], eSideFilterRegexProcessingScope.DocumentRootScopeParagraph);
                        break;
                    case eNumberingType.ListLevelNumberingPatternMixed:
                        result = numberingElement.T + ' ' + DocumentIQ.GetTextForProcessing(numberingElement.Words[numberingElement.Words.Count - 1], eSideFilterRegexProcessingScope.DocumentRootScopeParagraph);
                        break;
                    default:
                        result = paragraphIQ.Text;
                        break;
                }


                if (result.Length > intMaxLengthDescription)
                {
                    string shortTextToShow = result.Substring(0, intMaxLengthDescription);
                }

                GroupWordsIQ newParentGroupWordsIQ = new GroupWordsIQ(result, result, Dispatcher);
                newParentGroupWordsIQ.NumberingType = numberingElement.Type;

                // For the plain pattern types, a paragraph with NumberingPattern set contributes
                // only its first unbroken run of numbering-pattern words, and that run may cross a
                // sentence boundary. Any other paragraph links every word of its first sentence,
                // so it needs at least one sentence.
                if (numberingElement.Type == eNumberingType.PhysicalNumberingPattern || numberingElement.Type == eNumberingType.ListLevelNumberingPattern)
                {
                    if (paragraphIQ.NumberingPattern)
                    {
                        bool boolFoundNumbering = false;
                        bool boolNumberingPatternFinished = false;

                        // Worked case: word flags false, true, true, false, true add only the
                        // second and third words. The leading false is skipped because no
                        // numbering has been found yet. The first false after the run sets the
                        // finished flag, which also ends the outer sentence loop.
                        for (int indexSentence = 0; indexSentence < paragraphIQ.Sentences.Count; indexSentence++)
                        {
                            for (int indexWord = 0; indexWord < paragraphIQ.Sentences[indexSentence].Words.Count; indexWord++)
                            {
                                if (paragraphIQ.Sentences[indexSentence].Words[indexWord].NumberingPattern)
                                {
                                    boolFoundNumbering = true;

                                    newParentGroupWordsIQ.AddWord(paragraphIQ.Sentences[indexSentence].Words[indexWord], eGroupWordsIQType.LinksToRegex);
                                }
                                else if (boolFoundNumbering)
                                {
                                    boolNumberingPatternFinished = true;
                                    break;
                                }
                            }

                            if (boolNumberingPatternFinished)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        newParentGroupWordsIQ.AddWords(paragraphIQ.Sentences[0].Words, eGroupWordsIQType.LinksToRegex);
                    }
                }
                else if (numberingElement.Type == eNumberingType.PhysicalNumberingPatternMixed || numberingElement.Type == eNumberingType.ListLevelNumberingPatternMixed)
                {
                    // Mixed elements carry their own word list, which is linked unchanged.
                    newParentGroupWordsIQ.AddWords(numberingElement.Words, eGroupWordsIQType.LinksToRegex);
                }

                // With loadAll false, an ignored term is disposed and never added, and each
                // surviving term gets IsReviewed from the reviewed list. With loadAll true, as for
                // the cache, every reported element is added without either check.
                if (!loadAll)
                {
                    if (ParentTermWasIgnored(newParentGroupWordsIQ))
                    {
                        newParentGroupWordsIQ.Dispose();
                        continue;
                    }

                    newParentGroupWordsIQ.IsReviewed = ParentTermWasReviewed(newParentGroupWordsIQ);
                }

                dataResult.AddGroupWordsIQ(ref newParentGroupWordsIQ);
            }
        }

        /// <summary>
        /// Virtual hook. By default a term counts as reviewed when Common.TermExistInIgnoredList
        /// finds it in the cached reviewed list for this DataObjectIQ.
        /// </summary>
        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term))
                return true;

            return false;
        }

        private bool TermWasReviewed(GroupWordsIQ term)
        {
            return TermWasReviewedForCurrentDocument(term);
        }

        private bool TermWasReviewedForCurrentDocument(GroupWordsIQ child)
        {
            var listIgnoredTerms = Common.GetCachedInconsistentNumberingReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, listIgnoredTerms);
        }

        /// <summary>
        /// Virtual hook whose true result makes the loader drop the term. By default true means the
        /// term is in the cached ignored list; the ignored-terms subclass reverses this so that
        /// only ignored terms remain.
        /// </summary>
        protected virtual bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (TermWasIgnored(parentNew))
                return true;

            return false;
        }

        private bool TermWasIgnored(GroupWordsIQ groupWord)
        {
            return TermWasIgnoredForCurrentDocument(groupWord);
        }

        /// <summary>
        /// Protected so that subclasses can reuse the same ignored-list lookup.
        /// </summary>
        protected bool TermWasIgnoredForCurrentDocument(GroupWordsIQ groupWord)
        {
            var listIgnoredTerms = Common.GetCachedInconsistentNumberingIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(groupWord, listIgnoredTerms);
        }

        /// <summary>
        /// Returns one command set under key 0, mapping each resource label to an array of its
        /// execute delegate followed by its can-execute delegate. The ignore command is added only
        /// while Common.DisableDocumentIgnoreFileExists reports false, but both review commands are
        /// always added.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var listHashtables = new Dictionary<int, Dictionary<string, object[]>>();

            var hashtableCommands = new Dictionary<string, object[]>();

            if (!Common.DisableDocumentIgnoreFileExists())
            {
            Function_Bool_1P_GroupWordsIQ functionIgnoreAll = new Function_Bool_1P_GroupWordsIQ(Ignore);
            Function_Bool_1P_GroupWordsIQ canExecuteFunctionIgnoreAll = new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument);
            hashtableCommands.Add(Symenex.Filters.Properties.Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { functionIgnoreAll, canExecuteFunctionIgnoreAll });
            }


            // Mark as reviewed goes straight to the review handler. Mark as not reviewed goes
            // through MarkAsNotReviewed, which supplies the cached reviewed list.
            Function_Bool_1P_GroupWordsIQ functionMarkAsReviewed = new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.ReviewParentOnly);
            Function_Bool_1P_GroupWordsIQ canExecuteReviewForCurrentDocument = new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument);
            hashtableCommands.Add(Symenex.Filters.Properties.Resources.MARK_AS_REVIEWED, new object[] { functionMarkAsReviewed, canExecuteReviewForCurrentDocument });

            Function_Bool_1P_GroupWordsIQ functionMarkAsNotReviewed = new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed);
            Function_Bool_1P_GroupWordsIQ canExecuteUnReviewForCurrentDocument = new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument);
            hashtableCommands.Add(Symenex.Filters.Properties.Resources.MARK_AS_NOT_REVIEWED, new object[] { functionMarkAsNotReviewed, canExecuteUnReviewForCurrentDocument });

            listHashtables.Add(0, hashtableCommands);

            return listHashtables;
        }

        /// <summary>
        /// Un-reviews the term before ignoring it, so a reviewed term leaves the reviewed list as
        /// it enters the ignored one. The un-review result is discarded, and the ignore handler's
        /// result is returned.
        /// </summary>
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }

        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            // Passes the cached reviewed list for this DataObjectIQ and a true flag to the
            // handler's parent-only un-review.
            return _documentReviewHandler.NotReviewParentOnly(groupWordsIQ, Common.GetCachedInconsistentNumberingReviewedTermList(DataObjectIQ), true);
        }

        /// <summary>
        /// Always true, so whenever the ignore command is present in the menu it is enabled.
        /// </summary>
        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }

        #endregion

      
    }
}
