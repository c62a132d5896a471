/*
 * Builds a result tree that links cross-references in the document text to the numbered paragraphs
 * they point at, and lets the user ignore or mark those links as reviewed. Process hands the
 * current document objects to the ignore and review handlers, builds and caches the ignored and
 * reviewed term lists, and rescans the whole document into a private cached result unless the run
 * was triggered by an ignore or review. It then prunes the ignore and review lists and fills the
 * visible result by copying from that cache, dropping ignored terms and setting review flags.
 * LoadResults with loadAll set does the scanning, and with it clear does the copying;
 * GetMenuCommands supplies the context-menu actions, each as an execute and can-execute delegate
 * pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Symenex.Filters.IgnoredTerms;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;

namespace Symenex.Filters
{
    using Symenex.Filters.Properties;

    /// <summary>
    ///     The references mapped.
    /// </summary>
    public class ReferencesMapped : IFilter
    {
        #region Constants and Fields

        /// <summary>
        ///     The _document ignore handler.
        /// </summary>
        private readonly TermIgnoreHandler _documentIgnoreHandler;

        /// <summary>
        /// The _ignored error factory.
        /// </summary>
        private readonly IgnoredTermFactory _ignoredErrorFactory;

        /// <summary>
        /// The _remove invalid ignored errors and map to live.
        /// </summary>
        private readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;

        /// <summary>
        /// The _document revew handler.
        /// </summary>
        private readonly TermReviewHandler _documentReviewHandler;

        /// <summary>
        /// The _remove invalid reviewed terms and map to live.
        /// </summary>
        private readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets DataObjectIQ.
        /// </summary>
        public DataObjectIQ DataObjectIQ { get; set; }

        /// <summary>
        ///     Gets or sets Dispatcher.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        ///     Gets or sets DocumentIQ.
        /// </summary>
        public DocumentIQ DocumentIQ { get; set; }

        /// <summary>
        ///     Gets or sets Document.
        /// </summary>
        /// <value>The document.</value>
        public object Document { get; set; }

        /// <summary>
        /// Gets or sets the cached data result.
        /// </summary>
        public DataResult CachedDataResult { get; set; }

        /// <summary>
        ///     Gets Id.
        /// </summary>
        public string Id
        {
            get
            {
                // The runtime type name is used, so a subclass such as
                // ReferencesMappedIgnoredTermsForDocument gets its own Id. That Id keys the
                // result, its caption in DataDescriptions and the Reject checks, and with "Cache"
                // appended it names the cached result.
                return this.GetType().Name;
            }
        }

        /// <summary>
        /// Gets the pre processors.
        /// </summary>
        public string[] PreProcessors
        {
            get
            {
                // Each read builds a new array, so a caller that changes it does not affect later
                // reads.
                return new[]
                     {
                         "LocateTermsDefinitions", 
                         "LocateSection", 
                         "LocateTermsInstances", 
                         "LoadDefinitionParagraphsPP", 
                         "LocateTermsDefintionsUncapitalized", 
                         "TermsUsedNotDefined"
                     };
            }
        }

        /// <summary>
        ///     Gets RunScope.
        /// </summary>
        public eRunScope RunScope
        {
            get
            {
                return eRunScope.None;
            }
        }

        #endregion

        public ReferencesMapped()
        {
            // One factory is shared by the ignore and review handlers, so both see the
            // CachedDataResult that CacheDataResult later stores on it. The two RemoveInvalidItems
            // instances are separate but are both given this filter.
            this._ignoredErrorFactory = new IgnoredTermFactory(this);
            this._documentIgnoreHandler = new TermIgnoreHandler(this._ignoredErrorFactory);
            this._removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);
            this._documentReviewHandler = new TermReviewHandler(this._ignoredErrorFactory);
            this._removeInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);
        }

        /// <summary>
        /// Reads DocumentIQ and DataObjectIQ from this filter's properties, so those must already
        /// be set, which Process does, before this is called.
        /// </summary>
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            var dataResult = new DataResult(Id, dispatcher);
            dataResult.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();
            dataResult.RemoveChildless = true;

            // Dictionary.Add throws on a key that is already present, so a later call with the
            // same Id overwrites the stored caption instead.
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }

            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);

            // GetMenuCommands is virtual, so a subclass's menu replaces this class's menu here.
            dataResult.DataDelegates = GetMenuCommands();
            return dataResult;
        }

        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            DocumentIQ = documentIQ;
            DataObjectIQ = dataObjectIQ;
            Dispatcher = dispatcher;

            this._documentIgnoreHandler.DocumentIQ = documentIQ;
            this._documentIgnoreHandler.DataObjectIQ = dataObjectIQ;
            // Document is not a parameter of Process; it is taken from this filter's own property
            // and must be assigned before Process runs.
            this._documentIgnoreHandler.Document = Document;
            this._documentIgnoreHandler.Dispatcher = dispatcher;
            this._removeInvalidIgnoredErrorsAndMapToLive.DataObjectIQ = dataObjectIQ;
            this._removeInvalidIgnoredErrorsAndMapToLive.Dispatcher = dispatcher;

            this._documentReviewHandler.DocumentIQ = documentIQ;
            this._documentReviewHandler.DataObjectIQ = dataObjectIQ;
            this._documentReviewHandler.Document = Document;
            this._documentReviewHandler.Dispatcher = dispatcher;
            this._removeInvalidReviewedTermsAndMapToLive.DataObjectIQ = dataObjectIQ;
            this._removeInvalidReviewedTermsAndMapToLive.Dispatcher = dispatcher;

            // Both lists are built and cached before CacheDataResult and before the result is
            // filled, because PopulateResult and the menu actions read them through the Common
            // cache rather than through fields.
            Common.CreateAndCacheReferencesMappedIgnoredErrorList(
                dataObjectIQ, 
                documentIQ, 
                this._ignoredErrorFactory,
                this._documentIgnoreHandler, 
                this._removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheReferencesMappedReviewedTermList(
                dataObjectIQ,
                documentIQ,
                this._ignoredErrorFactory,
                this._documentReviewHandler,
                this._removeInvalidReviewedTermsAndMapToLive);
            // CacheDataResult runs before RemoveInvalidIgnoresAndReviews, so the shared factory
            // already holds the fresh cached result when the removal runs.
            CacheDataResult(dispatcher);
            RemoveInvalidIgnoresAndReviews();

            // LoadResults runs with loadAll false, so the visible result is only copied from the
            // cache, between the reset and release calls on the result.
            dataResult.RunReset_ExistsInCurrentResults(dataObjectIQ);
            LoadResults(dataResult, false);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        /// <summary>
        /// The remove invalid ignores and reviews.
        /// </summary>
        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            // The ignored list is processed first, then the reviewed list, each through its own
            // RemoveInvalidItems instance.
            this._removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            this._removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();
        }

        /// <summary>
        /// The cache data result.
        /// </summary>
        /// <param name="dispatcher">
        /// The dispatcher.
        /// </param>
        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {
            // When the refresh comes from an ignore or review action, the document has not been
            // rescanned, so the old cache is kept and only the filtering into the visible result
            // is redone.
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                if (CachedDataResult != null)
                {
                    // The previous cache is disposed before it is replaced, since nothing else
                    // here keeps a reference to it.
                    CachedDataResult.Dispose();
                }

                CachedDataResult = new DataResult(this.Id + "Cache", dispatcher);

                // loadAll true makes this the full scan into the cache; the visible result is
                // later derived from it.
                LoadResults(CachedDataResult, true);

                // The shared factory, and through it both handlers, works against this newly built
                // cache.
                this._ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }

        /// <summary>
        ///     The load results.
        /// </summary>
        /// <param name="dataResult">
        ///     The data result.
        /// </param>
        /// <param name="loadAll">
        /// The load all.
        /// </param>
        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            // These casts assume each run-data entry holds exactly the listed type; any other
            // value makes the cast throw.
            var intMaxLengthDescription = (int)DataObjectIQ.GetRunData("rd_intMaxLengthDescription");
            var dictionary_toc_paragraphs =
                (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toc_paragraphs");
            var dictionary_toa_Paragraphs =
                (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toa_paragraphs");
            var list_paragraph_to_process =
                (List<ParagraphIQ>)DataObjectIQ.GetRunData("rd_list_paragraphs_to_process");

            var dictionaryParagraphsExclusions = new Dictionary<int, bool>();
            var listKeyWords = (List<string>)DataObjectIQ.GetRunData("rd_reference_phrases");
              
            List<GroupWordsIQ> legislationsFound = Common.GetLegislationsList(DataObjectIQ);

            // Computed in both modes but used only in the loadAll branch; the copy branch works
            // from CachedDataResult alone.
            var paragraphsChanged = Common.GetAllChangedParagraphs(
                DocumentIQ,
                list_paragraph_to_process,
                loadAll,
                CachedDataResult);

            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionary_toc_paragraphs);
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionary_toa_Paragraphs);

            // True only from CacheDataResult, where the document is scanned into the cache; false
            // for the visible result, which is copied from the cache.
            if (loadAll)
            {
                LoadResults_ReferencesMapped(
                    dataResult,
                    paragraphsChanged,
                    DocumentIQ.NumberingEngine,
                    listKeyWords,
                    intMaxLengthDescription,
                    dictionaryParagraphsExclusions,
                    legislationsFound);
            }
            else
            {
                dataResult.RemoveChildless = true;
                // Set in both branches, so the result is configured the same way whether it was
                // scanned or copied.
                dataResult.RemoveResultChildrenCount = 1;
                PopulateResult(CachedDataResult, dataResult);
            }
        }

        /// <summary>
        /// The load results_ references mapped.
        /// </summary>
        /// <param name="dataResult">
        /// The data result.
        /// </param>
        /// <param name="paragraphsChanged">
        /// The paragraphs changed.
        /// </param>
        /// <param name="numberingEngine">
        /// The numbering engine.
        /// </param>
        /// <param name="listKeyWords">
        /// The list key words.
        /// </param>
        /// <param name="intMaxLengthDescription">
        /// The int max length description.
        /// </param>
        /// <param name="dictionaryParagraphsExclusions">
        /// The dictionary paragraphs exclusions.
        /// </param>
        /// <param name="legislationsFound">
        /// The legislations found.
        /// </param>
        private void LoadResults_ReferencesMapped(
            DataResult dataResult,
            List<ParagraphIQ> paragraphsChanged, 
            NumberingEngine numberingEngine,
            List<string> listKeyWords, 
            int intMaxLengthDescription,
            Dictionary<int, bool> dictionaryParagraphsExclusions, 
            List<GroupWordsIQ> legislationsFound)
        {
            dataResult.RemoveChildless = true;
            dataResult.RemoveResultChildrenCount = 1;

            var ignoreWxyzInListNums = false;
            // The run-data value is read through its text, so "True" or "true" gives true and any
            // text that does not parse leaves the flag false.
            bool.TryParse(DataObjectIQ.GetRunData("rd_WxyzToBePartOfNumbering").ToString(), out ignoreWxyzInListNums);
            numberingEngine.IgnoreWxyzInListNums = ignoreWxyzInListNums;
            numberingEngine.DictionaryParagraphsExclusions = dictionaryParagraphsExclusions;

            // These numbering lookups are read once here, outside both loops, and passed to every
            // CheckReferences call.
            var numberingElementsByPattern = numberingEngine.NumberingElementsByPattern;
            var numberingElementsByRawPatternNoPunctuation = numberingEngine.NumberingElementsByRawPatternNoPunctuation;

            var allNumberingElementsIndexByNumberingElement = numberingEngine.AllNumberingElementsIndexByNumberingElement;

            // A snapshot of the index keys as a list, taken once and passed to every
            // CheckReferences call.
            var allNumberingElementsIndexKeys = allNumberingElementsIndexByNumberingElement.Keys.ToList();
            var allNumberingElements = numberingEngine.AllNumberingElements;

            // Candidate references from the changed paragraphs, keyed by group so the keyword pass
            // below can remove entries before the mapping pass.
            var references = ProcessHelpers.GetReferences(paragraphsChanged, dictionaryParagraphsExclusions, Dispatcher, legislationsFound);

            // For each reference key phrase, finds its occurrences, takes the reference that
            // follows each one and, if that reference resolves to at least one numbering element,
            // removes it from the candidates, so such references are not mapped in the loop at
            // 540.
            for (var k = 0; k < listKeyWords.Count; k++)
            {
                string keyword = listKeyWords[k];
                var wordsKeyWords = DocumentIQ.ApplyFilters(
                    paragraphsChanged, keyword, eCompareType.DefaultKeyWordsMatch);
                if (wordsKeyWords != null && wordsKeyWords.Count > 0)
                {
                    var groupKeyWords = DocumentIQ.GetGroupWords(wordsKeyWords, Dispatcher);
                    for (var m = 0; m < groupKeyWords.Count; m++)
                    {
                        var wordsInGroup = groupKeyWords[m];
                        // The keyword group is skipped when the processing rules reject the group
                        // as a whole for this filter's Id.
                        if (
                            DataObjectIQ.Processing.Reject(
                                new List<GroupWordsIQ> { wordsInGroup }, 
                                FilterProcess.Words, 
                                Id))
                        {
                            continue;
                        }

                        // The group is also skipped when any single word in any of its parent word
                        // groups is rejected, even if the group itself passed.
                        if (wordsInGroup.ParentWords.Any(c => c.Words.Any(d =>
                        {
                            var foundState = DataObjectIQ.Processing.Reject(
                                new List<WordIQ>() { d },
                                FilterProcess.Words,
                                Id);
                            return foundState;
                        })))
                        {
                            continue;
                        }

                        GroupWordsIQ groupWordsInGroup = ProcessHelpers.GetFollowingReference(wordsInGroup, Dispatcher);
                        if (groupWordsInGroup != null)
                        {
                            var keyWordNumberingElements = ProcessHelpers.CheckReferences(
                                groupWordsInGroup,
                                numberingElementsByRawPatternNoPunctuation,
                                numberingElementsByPattern,
                                allNumberingElementsIndexByNumberingElement,
                                allNumberingElementsIndexKeys,
                                Dispatcher);
                            if (keyWordNumberingElements != null && keyWordNumberingElements.Count > 0)
                            {
                                // A leading space word is dropped before the dictionary lookup, so
                                // the lookup and removal use the trimmed group.
                                if (groupWordsInGroup.FirstWord.WordType == eWordType.Space)
                                {
                                    groupWordsInGroup.Words.RemoveAt(0);
                                }

                                if (references.ContainsKey(groupWordsInGroup))
                                {
                                    references.Remove(groupWordsInGroup);
                                }
                            }
                        }
                    }

                    // Both lists are cleared after use, once per keyword that had matches.
                    groupKeyWords.Clear();
                    wordsKeyWords.Clear();
                }
            }

            // A list snapshot is taken so references can be indexed by position and the previous
            // one reached at i - 1.
            var referencesList = references.Keys.ToList();

            // The character equivalence map is read once; it is attached only to parents that get
            // extended WordML text.
            var characterMap =
                (Hashtable)
                DataObjectIQ.SideFilters[eSideFilterType.FilterCharacterEquivalence]["CharacterMap"][
                    eSideFilterTriggersCollectionType.Special];
            for (int i = 0; i < referencesList.Count; i++)
            {
                GroupWordsIQ reference = referencesList[i];

                if (i > 0)
                {
                    // From the second reference on, the previous and current references are passed
                    // together with the numbering keyword table before the current one is checked.
                    ProcessHelpers.ProcessReferenceForPreceedingKeyWord(
                        referencesList[i - 1],
                        referencesList[i],
                        NumberingEngine.HashtableNumberingKeyWords);
                }

                var referenceNumberingElements = ProcessHelpers.CheckReferences(
                reference,
                    numberingElementsByRawPatternNoPunctuation,
                    numberingElementsByPattern,
                    allNumberingElementsIndexByNumberingElement,
                    allNumberingElementsIndexKeys,
                    Dispatcher);
                // CheckReferences may return null, so the end-path filter runs only on a real
                // list; the two filters after it receive the list as it stands, null or not.
                if (referenceNumberingElements != null)
                {
                    ProcessHelpers.RemoveElementsWhoseEndPathDoNotMatch(referenceNumberingElements, reference);
                }

                referenceNumberingElements = ProcessHelpers.FilterByParagraphExclusions(
                    referenceNumberingElements, numberingEngine, dictionaryParagraphsExclusions);
                referenceNumberingElements = ProcessHelpers.FilterByLocatorTrigger(
                    referenceNumberingElements, reference, numberingEngine);

                // Only a reference that resolves to exactly one numbering element produces output;
                // zero or two or more matches add nothing, so the inner loop runs once.
                if (referenceNumberingElements != null && referenceNumberingElements.Count == 1)
                {
                    for (int j = 0; j < referenceNumberingElements.Count; j++)
                    {
                        NumberingElement numberingElement = referenceNumberingElements[j];
                        ParagraphIQ paragraphNumberinglabelFound = allNumberingElements[numberingElement];
                        // A target paragraph that is itself in the table of contents or table of
                        // authorities gets no entry.
                        if (!dictionaryParagraphsExclusions.ContainsKey(paragraphNumberinglabelFound.Position.ParagraphIndex))
                        {
                            GroupWordsIQ referenceNumGroupWords;
                            // Without an anchor the parent is built from the numbered paragraph's
                            // own words; with one, from the words of the paragraph looked up by
                            // the anchor's Id.
                            if (paragraphNumberinglabelFound.Position.AnchorPosition == null)
                            {
                                referenceNumGroupWords = new GroupWordsIQ(
                                    paragraphNumberinglabelFound.WordsAll, eGroupWordsIQType.KeyWordAmendment, Dispatcher);
                            }
                            else
                            {
                                var referenceNumId = paragraphNumberinglabelFound.Position.AnchorPosition.Id;
                                var referenceNumParagraph = DocumentIQ.DictionaryParagraphId[referenceNumId];

                                referenceNumGroupWords = new GroupWordsIQ(
                                    referenceNumParagraph.WordsAll, eGroupWordsIQType.KeyWordAmendment, Dispatcher);
                            }

                            // For a numbering label the label text is put in front of the
                            // paragraph text, so label "1.2" and text "Definitions" give "1.2
                            // Definitions", and TextAll is set to the same string.
                            if (numberingElement.Type == eNumberingType.NumberingLabel)
                            {
                                TextExtendedIQ textExtended;
                                TextExtendedIQ textAllExtended;
                                if (referenceNumGroupWords.HasSymbols)
                                {
                                    // The label is XML-escaped and wrapped in a run with a
                                    // trailing space, so the extended text also starts with the
                                    // label before the paragraph's own runs; TextAllExtended keeps
                                    // the paragraph runs only.
                                    var innerXml = System.Security.SecurityElement.Escape(numberingElement.T);
                                    innerXml = string.Format(
                                        "<w:r>{0}</w:r>", string.Format("<w:t>{0}</w:t>", innerXml + " "));

                                    textExtended = new TextExtendedIQ(
                                        innerXml + referenceNumGroupWords.RunsWordML, 
                                        eCompareTypeSpacesHyphenes.None);
                                    textAllExtended = new TextExtendedIQ(
                                        referenceNumGroupWords.RunsWordML, eCompareTypeSpacesHyphenes.None);
                                }
                                else
                                {
                                    textExtended = null;
                                    textAllExtended = null;
                                }

                                referenceNumGroupWords.TextExtended = textExtended;
                                referenceNumGroupWords.TextAllExtended = textAllExtended;
                                referenceNumGroupWords.CharacterTranslation = textExtended == null ? null : characterMap;
                                referenceNumGroupWords.Text = numberingElement.T + " " + referenceNumGroupWords.Text;
                                referenceNumGroupWords.TextAll = referenceNumGroupWords.Text;
                                referenceNumGroupWords.NumberingType = eNumberingType.NumberingLabel;
                            }
                            else
                            {
                                var refText = referenceNumGroupWords.Text;
                                // For other numbering types a label already at the start of the
                                // text gets a space after it, so label "(a)" and text "(a)Scope"
                                // give "(a) Scope"; text not starting with the label is left as
                                // is.
                                if (refText.StartsWith(numberingElement.T))
                                {
                                    refText = refText.Substring(numberingElement.T.Length, refText.Length - numberingElement.T.Length);
                                    referenceNumGroupWords.Text = numberingElement.T + " " + refText; 
                                }
                            }

                            // The returned group, which need not be the instance passed in, is the
                            // one the reference child is added to below.
                            referenceNumGroupWords = dataResult.AddGroupWordsIQ(ref referenceNumGroupWords);

                            // Rebuilds the reference as an unbroken run of words by following
                            // NextWord from the first word up to each later word's index, so words
                            // at indices 4 and 7 give words 4, 5, 6 and 7; a word whose index is
                            // not past the last collected one adds nothing.
                            var words = new List<WordIQ>();
                            foreach (var word in reference.Words)
                            {
                                if (words.Count == 0)
                                {
                                    words.Add(word);
                                }
                                else
                                {
                                    while (word.Position.WordIndex - words.Last().Position.WordIndex > 0)
                                    {
                                        words.Add(words.Last().NextWord);
                                    }
                                }
                            }

                            var groupWordsIQ = new GroupWordsIQ(words, eGroupWordsIQType.KeyWordAmendment, Dispatcher);
                            referenceNumGroupWords.AddGroupWordsIQ(groupWordsIQ);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The populate result.
        /// </summary>
        /// <param name="from">
        /// The from.
        /// </param>
        /// <param name="to">
        /// The to.
        /// </param>
        private void PopulateResult(DataResult from, DataResult to)
        {
            // Parents and children are rebuilt from the cache, not shared with it, so disposing or
            // filtering the visible result leaves the cache intact for later refreshes.
            foreach (var keyValuePairItem in from.Results.Keys.ToList())
            {
                var parentNew = new GroupWordsIQ(keyValuePairItem.Text, keyValuePairItem.TextAll, Dispatcher)
                {
                    TextExtended = keyValuePairItem.TextExtended,
                    TextAllExtended = keyValuePairItem.TextAllExtended,
                    CharacterTranslation = keyValuePairItem.CharacterTranslation
                };

                // Virtual; the ReferencesMappedIgnoredTermsForDocument subclass reverses the test
                // so that only parents on the document ignore list are kept.
                if (ParentTermWasIgnored(parentNew))
                {
                    // The new parent has not been added to any result, so it is disposed here
                    // before skipping.
                    parentNew.Dispose();
                    continue;
                }

                parentNew.AddWords(keyValuePairItem.Words, keyValuePairItem.Type);

                to.AddGroupWordsIQ(ref parentNew);

                // The group stored in the target result, through the reference returned by
                // AddGroupWordsIQ, is the one that takes the children.
                var groupWordsIQParentNew = to.Results[parentNew];

                foreach (var childValuePair in keyValuePairItem.Children.Keys.ToList())
                {
                    var childNew = new GroupWordsIQ(childValuePair.Text, childValuePair.TextAll, Dispatcher);
                    childNew.AddWords(childValuePair.Words, childValuePair.Type);

                    // A child is dropped if it is on the document ignore list or, by its TextAll,
                    // on the per-user "IGNORED_SECTION_REFERENCES_LIST".
                    if (TermWasIgnoredForCurrentDocument(childNew) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, childNew.TextAll, "IGNORED_SECTION_REFERENCES_LIST"))
                    {
                        childNew.Dispose();
                        continue;
                    }

                    groupWordsIQParentNew.AddGroupWordsIQ(childNew);
                }

                // Review status is set after all children have been added, so the status derived
                // from the parent reaches every kept child.
                groupWordsIQParentNew.IsReviewed = ParentTermWasReviewed(groupWordsIQParentNew);
                Common.SetReviewStatusForChildrenByParent(groupWordsIQParentNew);
            }
        }

        /// <summary>
        /// The parent term was reviewed.
        /// </summary>
        /// <param name="term">
        /// The parent new.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The term was reviewedd.
        /// </summary>
        /// <param name="term">
        /// The parent.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool TermWasReviewed(GroupWordsIQ term)
        {
            // The text is stripped of characters invalid in XML and trimmed, so " Scope " is
            // looked up as "Scope".
            var parentString = Common.RemoveInvalidXmlChars(term.TextAll).Trim();
            return TermWasReviewedForCurrentDocument(parentString);
        }

        /// <summary>
        /// The term was reviewed for current document.
        /// </summary>
        /// <param name="term">
        /// The parent string.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected bool TermWasReviewedForCurrentDocument(string term)
        {
            // Reads the list cached during Process, so this answer reflects the list as built for
            // the current run.
            var reviewedList = Common.GetCachedReferencesMappedReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(term, reviewedList);
        }

        /// <summary>
        /// The parent term was ignored.
        /// </summary>
        /// <param name="parentNew">
        /// The parent new.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected virtual bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (TermWasIgnored(parentNew))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The term was ignored.
        /// </summary>
        /// <param name="term">
        /// The parent.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool TermWasIgnored(GroupWordsIQ term)
        {
            // A group with no parent is checked by its cleaned text against the document ignore
            // list only; a group with a parent is checked as a group against that list and by its
            // TextAll against the per-user list.
            if (term.Parent == null)
            {
                var parentString = Common.RemoveInvalidXmlChars(term.TextAll).Trim();
                return TermWasIgnoredForCurrentDocument(parentString);
            }
            else
            {
                return TermWasIgnoredForCurrentDocument(term) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, term.TextAll, "IGNORED_SECTION_REFERENCES_LIST");
            }
        }

        /// <summary>
        /// The child was ignored.
        /// </summary>
        /// <param name="child">
        /// The child.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool TermWasIgnoredForCurrentDocument(GroupWordsIQ child)
        {
            // The group overload of TermExistInIgnoredList is used here, unlike the string
            // overload at 825, which takes already cleaned text.
            var ignoredList = Common.GetCachedReferencesMappedIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, ignoredList);
        }

        /// <summary>
        /// The parent was ignored.
        /// </summary>
        /// <param name="term">
        /// The parent string.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected bool TermWasIgnoredForCurrentDocument(string term)
        {
            var ignoredList = Common.GetCachedReferencesMappedIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(term, ignoredList);
        }

        /// <summary>
        /// The get menu commands.
        /// </summary>
        /// <returns>
        /// The System.Collections.Generic.Dictionary`2[TKey -&gt; System.Int32, TValue -&gt; System.Collections.Generic.Dictionary`2[TKey -&gt; System.String, TValue -&gt; System.Object[]]].
        /// </returns>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            // Key 0 holds the one submenu; each entry maps a resource caption to an execute
            // delegate and a can-execute delegate, in that order.
            var dictionary = new Dictionary<int, Dictionary<string, object[]>>();
            var dictionaryChildMenu = new Dictionary<string, object[]>();

            // The ignore entry is left out entirely when the disable file exists, so the
            // can-execute delegate at 913 does not need to check it.
            if (!Common.DisableDocumentIgnoreFileExists())
            {
                dictionaryChildMenu.Add(
                    Resources.IGNORE_FOR_CURRENT_DOCUMENT,
                    new object[]
                        {
                            new Function_Bool_1P_GroupWordsIQ(this.Ignore),
                            new Function_Bool_1P_GroupWordsIQ(this.CanExecuteIgnoreForCurrentDocument)
                        });
            }

            dictionaryChildMenu.Add(
                Resources.MARK_AS_REVIEWED,
                new object[]
                    {
                        new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.ReviewParentOnly),
                        new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.CanExecuteReviewForCurrentDocument)
                    });

            dictionaryChildMenu.Add(
                Resources.MARK_AS_NOT_REVIEWED,
                new object[]
                    {
                        new Function_Bool_1P_GroupWordsIQ(this.MarkAsNotReviewed),
                        new Function_Bool_1P_GroupWordsIQ(
                            this._documentReviewHandler.CanExecuteUnReviewForCurrentDocument)
                    });

            dictionary.Add(0, dictionaryChildMenu);

            return dictionary;
        }

        /// <summary>
        /// The ignore.
        /// </summary>
        /// <param name="groupWordsIQ">
        /// The group words iq.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            // The term is first taken off the reviewed list, so a term is not left both ignored
            // and reviewed; the ignore handler's result is what the menu receives.
            this.MarkAsNotReviewed(groupWordsIQ);
            return this._documentIgnoreHandler.Ignore(groupWordsIQ);
        }

        /// <summary>
        /// The mark as not reviewed.
        /// </summary>
        /// <param name="groupWordsIQ">
        /// The group words iq.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            // Passes the reviewed list cached during Process rather than building a new one.
            return this._documentReviewHandler.NotReviewParentOnly(
                groupWordsIQ, Common.GetCachedReferencesMappedReviewedTermList(DataObjectIQ), true);
        }

        /// <summary>
        /// The can execute ignore for current document.
        /// </summary>
        /// <param name="groupWordsIQ">
        /// The group words iq.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            // Always true; availability is instead settled when the menu is built at 839.
            return true;
        }
    }
}
