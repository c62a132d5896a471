/*
 * Finds cross-references in a document's paragraphs, drops those that resolve to numbered
 * elements, and shows the rest grouped by text, with ignore and review commands. Process passes
 * the run context to the handlers and lets the subclass build and cache its ignored and reviewed
 * lists. Unless the run is only a refresh after an ignore or review, it rescans the changed
 * paragraphs into a cached DataResult. PopulateResult then fills the visible result from that
 * cache, dropping ignored terms and applying review marks, so an ignore or review filters the
 * cache again instead of rescanning.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;
using Symenex.Filters.Properties;
using Symenex.Filters.IgnoredTerms;

namespace Symenex.Filters
{
    internal abstract class ReferencesUsedNotMappedBase : IFilter
    {
        #region Member Artifacts

        /// <summary>
        /// The handlers and removers carry no document context until Process assigns it at the
        /// start of each run.
        /// </summary>
        protected TermIgnoreHandler DocumentIgnoreHandler;
        protected IgnoredTermFactory IgnoredErrorFactory;
        /// <summary>
        /// Two separate remover instances, one for the ignored list and one for the reviewed list;
        /// RemoveInvalidIgnoresAndReviews runs them in that order.
        /// </summary>
        protected IRemoveInvalidAndMapToLive RemoveInvalidIgnoredErrorsAndMapToLive;
        protected TermReviewHandler DocumentReviewHandler;
        protected IRemoveInvalidAndMapToLive RemoveInvalidReviewedTermsAndMapToLive;

        #endregion

        #region Properties

        public DataObjectIQ DataObjectIQ { get; set; }
        public System.Windows.Threading.Dispatcher Dispatcher { get; set; }
        public DocumentIQ DocumentIQ { get; set; }
        public object Document { get; set; }
        /// <summary>
        /// Set by the subclass's CreateAndCache methods during Process; PopulateResult checks every
        /// cached parent against these lists.
        /// </summary>
        protected IgnoredTermList IgnoredTermList { get; set; }
        protected IgnoredTermList ReviewedTermList { get; set; }

        #endregion

        #region IFilter

        /// <summary>
        /// Holds the full scan across runs; CacheDataResult rebuilds it, and LoadResults with
        /// loadAll false copies from it.
        /// </summary>
        public DataResult CachedDataResult { get; set; }

        public string Id
        {
            // Uses the runtime type name, so each subclass gets its own Id, caption entry and
            // cache name, for example "ReferencesUsedNotMappedCache".
            get { return GetType().Name; }
        }

        public string[] PreProcessors
        {
            get { return new string[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP", "LocateTermsDefintionsUncapitalized", "TermsUsedNotDefined" }; }
        }

        public eRunScope RunScope
        {
            get { return eRunScope.DocumentResult; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the empty result shown for this filter. It sets the comparison groups and
        /// RemoveChildless, records the caption under Id, derives the header from all recorded
        /// captions, and attaches the menu commands.
        /// </summary>
        public DataResult CreateDataResult(string stringCaption, System.Windows.Threading.Dispatcher dispatcher)
        {
            DataResult dataResult = new DataResult(Id, dispatcher);
            dataResult.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();
            dataResult.RemoveChildless = true;

            // Adding or overwriting keeps one caption per Id, so a second call with a new caption
            // replaces the first.
            if (!DataObjectIQ.DataDescriptions.ContainsKey(this.Id))
            {
                DataObjectIQ.DataDescriptions.Add(this.Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[this.Id] = stringCaption;
            }

            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);

            // Virtual, so a subclass such as the ignored-terms view can replace the ignore and
            // review commands with its own.
            dataResult.DataDelegates = GetMenuCommands();

            return dataResult;
        }

        #endregion

        #region IFilter Methods

        /// <summary>
        /// The steps run in a fixed order. Context first, then the cached lists, then the cache
        /// scan, then the invalid-item pass, and last the copy into the visible result.
        /// </summary>
        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, System.Windows.Threading.Dispatcher dispatcher)
        {
            DocumentIQ = documentIQ;
            DataObjectIQ = dataObjectIQ;
            Dispatcher = dispatcher;

            // The handlers must receive the current document and data object before any of the
            // steps below or the menu commands use them.
            DocumentIgnoreHandler.DocumentIQ = documentIQ;
            DocumentIgnoreHandler.DataObjectIQ = dataObjectIQ;
            DocumentIgnoreHandler.Document = Document;
            DocumentIgnoreHandler.Dispatcher = dispatcher;

            RemoveInvalidIgnoredErrorsAndMapToLive.DataObjectIQ = dataObjectIQ;
            RemoveInvalidIgnoredErrorsAndMapToLive.Dispatcher = dispatcher;

            DocumentReviewHandler.DocumentIQ = documentIQ;
            DocumentReviewHandler.DataObjectIQ = dataObjectIQ;
            DocumentReviewHandler.Document = Document;
            DocumentReviewHandler.Dispatcher = dispatcher;

            RemoveInvalidReviewedTermsAndMapToLive.DataObjectIQ = dataObjectIQ;
            RemoveInvalidReviewedTermsAndMapToLive.Dispatcher = dispatcher;

            // Both lists must exist before PopulateResult checks ignored and reviewed terms
            // against them.
            CreateAndCacheReferencesIgnoredErrorList(documentIQ);
            CreateAndCacheReferencesReviewedTermList(documentIQ);
            // Runs before the invalid-item pass, so the fresh cache is already built and handed to
            // IgnoredErrorFactory when that pass runs.
            CacheDataResult(dispatcher);

            RemoveInvalidIgnoresAndReviews();
            // loadAll false fills the visible result from the cache instead of rescanning.
            LoadResults(dataResult, false);
        }

        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            RemoveInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            RemoveInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();
        }

        protected abstract void CreateAndCacheReferencesIgnoredErrorList(DocumentIQ documentIQ);
        protected abstract void CreateAndCacheReferencesReviewedTermList(DocumentIQ documentIQ);

        /// <summary>
        /// When the refresh comes from an ignore or review, the previous cache is kept and only the
        /// filtering in PopulateResult changes the view. Otherwise the old cache is disposed and
        /// replaced with a full scan.
        /// </summary>
        protected virtual void CacheDataResult(System.Windows.Threading.Dispatcher dispatcher)
        {
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                if (CachedDataResult != null)
                    CachedDataResult.Dispose();
                CachedDataResult = new DataResult(Id + "Cache", dispatcher);
                LoadResults(CachedDataResult, true);

                // The factory is given the same cache instance that LoadResults later copies from.
                IgnoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }

        /// <summary>
        /// Two modes. With loadAll true, the changed paragraphs are scanned and results are built.
        /// With loadAll false, the visible result is copied from CachedDataResult, which must
        /// already exist or the copy fails on a null cache.
        /// </summary>
        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            // Both casts yield null if the run data is missing; LoadExclusions then receives null.
            Dictionary<int, bool> dictionaryParagraphsTOC = (Dictionary<int, bool>)DataObjectIQ.GetRunData(@"rd_dictionary_toc_paragraphs");
            Dictionary<int, bool> dictionaryParagraphsTOA = (Dictionary<int, bool>)DataObjectIQ.GetRunData(@"rd_dictionary_toa_paragraphs");
            Dictionary<int, bool> dictionaryParagraphsExclusions = new Dictionary<int, bool>();

            List<GroupWordsIQ> legislationsList = Common.GetLegislationsList(DataObjectIQ);
            List<ParagraphIQ> paragraphIQ = (List<ParagraphIQ>)DataObjectIQ.GetRunData("rd_list_paragraphs_to_process");
            List<string> listKeyWords = (List<string>)DataObjectIQ.GetRunData("rd_reference_phrases");

            var paragraphsChanged = Common.GetAllChangedParagraphs(DocumentIQ, paragraphIQ, loadAll, CachedDataResult);

            // Merges both paragraph sets into one exclusion dictionary keyed by paragraph position
            // hash, which both the scan and the final output check.
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryParagraphsTOC);
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryParagraphsTOA);

            // The reset must come before results are added and the release after, bracketing the
            // load for the changed paragraphs.
            dataResult.RunReset_ExistsInCurrentResults(paragraphsChanged);

            if (loadAll)
            {
                LoadResults_ReferencesUsedNotMapped(dataResult, paragraphsChanged, DocumentIQ.NumberingEngine, listKeyWords, dictionaryParagraphsExclusions, legislationsList);
            }
            else
            {
                // Forces the same child rules as the full scan, so copied parents are treated like
                // scanned ones.
                dataResult.RemoveChildless = true;
                dataResult.RemoveResultChildrenCount = 1;
                PopulateResult(CachedDataResult, dataResult);

            }
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        #region LoadResults ReferencesUsedNotMapped

        /// <summary>
        /// Runs the candidate pipeline. GetReferences collects candidate references. Candidates
        /// that follow a reference phrase and match numbering are removed, then every remaining
        /// candidate is checked against numbering on its own. The subclass prunes existing
        /// references and applies its legislation filter, and each survivor becomes a parent with
        /// one child in the result.
        /// </summary>
        private void LoadResults_ReferencesUsedNotMapped(DataResult dataResult, List<ParagraphIQ> paragraphsChanged, NumberingEngine numberingEngine, List<string> listKeyWords, Dictionary<int, bool> dictionaryParagraphsExclusions, List<GroupWordsIQ> legislationFound)
        {
            dataResult.RemoveChildless = true;
            dataResult.RemoveResultChildrenCount = 1;
            bool wxyzToBePartOfNumbering = false;
            // If the run data does not parse as a boolean, the flag stays false.
            bool.TryParse(DataObjectIQ.GetRunData("rd_WxyzToBePartOfNumbering").ToString(), out wxyzToBePartOfNumbering);
            numberingEngine.IgnoreWxyzInListNums = wxyzToBePartOfNumbering;
            numberingEngine.DictionaryParagraphsExclusions = dictionaryParagraphsExclusions;

            // Lookup tables from the numbering engine that both CheckReferences passes use to
            // match a reference's text to numbered elements.
            Dictionary<string, List<NumberingElement>> numberingElementsByPattern 
                = numberingEngine.NumberingElementsByPattern;
            Dictionary<string, List<NumberingElement>> numberingElementsByRawPatternNoPunctuation 
                = numberingEngine.NumberingElementsByRawPatternNoPunctuation;
            var listAllNumberingElements_UnUsed = numberingEngine.AllNumberingElements;
            Dictionary<NumberingElement, int> allNumberingElementsIndexByNumberingElement 
                = numberingEngine.AllNumberingElementsIndexByNumberingElement;
            List<NumberingElement> listNumberingElementKeys = allNumberingElementsIndexByNumberingElement.Keys.ToList();

            // Candidate references from the changed paragraphs; entries are removed from this
            // dictionary as they resolve, and the keys left at the end are reported.
            Dictionary<GroupWordsIQ, GroupWordsIQ> dictionaryGroupWordIQParagraphReferences = ProcessHelpers.GetReferences(paragraphsChanged, dictionaryParagraphsExclusions, Dispatcher, legislationFound);

            // First pass: for each configured phrase, the reference right after each
            // complete-phrase match is removed from the candidates when it matches at least one
            // numbering element.
            for (int indexKeyWord = 0; indexKeyWord < listKeyWords.Count; indexKeyWord++)
            {
                string keyWord = listKeyWords[indexKeyWord];
                List<WordIQ> keyWordFound = DocumentIQ.ApplyFilters(paragraphsChanged, keyWord, eCompareType.CompletePhrase);
                if (keyWordFound != null && keyWordFound.Count > 0)
                {
                    List<GroupWordsIQ> groupWordsIQ = DocumentIQ.GetGroupWords(keyWordFound, Dispatcher);
                    for (int index = 0; index < groupWordsIQ.Count; index++)
                    {
                        GroupWordsIQ groupWordIqKeyWord = groupWordsIQ[index];
                        GroupWordsIQ followingReference = ProcessHelpers.GetFollowingReference(groupWordIqKeyWord, Dispatcher);
                        if (followingReference != null)
                        {
                            List<NumberingElement> numberingElementsByPatternFollowing = ProcessHelpers.CheckReferences(followingReference, numberingElementsByRawPatternNoPunctuation,
                                    numberingElementsByPattern, allNumberingElementsIndexByNumberingElement,
                                    listNumberingElementKeys, Dispatcher);
                            if (numberingElementsByPatternFollowing != null && numberingElementsByPatternFollowing.Count > 0)
                            {
                                if (followingReference.FirstWord.WordType == eWordType.AlphaNumeric)
                                {
                                    //remove the KEYWORD from the reference by selecting the token after it...
                                    followingReference.Words.RemoveAt(0);
                                }

                                // The check avoids relying on Remove for a key that may not be
                                // present.
                                if (dictionaryGroupWordIQParagraphReferences.ContainsKey(followingReference))
                                {
                                    dictionaryGroupWordIQParagraphReferences.Remove(followingReference);
                                }
                            }
                        }
                    }
                    // Both lists are cleared after each phrase, so memory from one phrase is not
                    // held through the next.
                    groupWordsIQ.Clear();
                    keyWordFound.Clear();
                }
            }

            // The keys are copied to a list because removing entries while enumerating the
            // dictionary's Keys would throw InvalidOperationException.
            List<GroupWordsIQ> groupWordIQKeysParagraphFoundReference = dictionaryGroupWordIQParagraphReferences.Keys.ToList();

            for (int indexGroups = 0; indexGroups < groupWordIQKeysParagraphFoundReference.Count; indexGroups++)
            {
                GroupWordsIQ groupWordIQ = groupWordIQKeysParagraphFoundReference[indexGroups];

                // The check runs on a disposable token copy of the candidate's words, so
                // processing the preceding keyword does not touch the candidate itself.
                using (GroupWordsIQ groupWordIQCheck = new GroupWordsIQ(groupWordIQ.Words, eGroupWordsIQType.Tokens, Dispatcher))
                {
                    // Each candidate after the first is processed with the one before it in the
                    // snapshot list, so a keyword in the earlier candidate can apply to this one.
                    if (indexGroups > 0)
                    {
                        GroupWordsIQ groupWordIqPrevious = groupWordIQKeysParagraphFoundReference[indexGroups - 1];
                        ProcessHelpers.ProcessReferenceForPreceedingKeyWord(groupWordIqPrevious, groupWordIQCheck, NumberingEngine.HashtableNumberingKeyWords);
                    }

                    // The candidate's own prefix is kept when it already has one; only an empty
                    // prefix is filled from the copy.
                    if (groupWordIQ.ReferencePrefix.Count == 0)
                    {
                        groupWordIQ.ReferencePrefix.AddRange(groupWordIQCheck.ReferencePrefix);
                    }

                    // Matches are narrowed in two steps: first by end path, then by locator
                    // trigger. The candidate counts as mapped only if at least one element
                    // survives both.
                    List<NumberingElement> numberingElementsByPatterns = ProcessHelpers.CheckReferences(groupWordIQCheck, numberingElementsByRawPatternNoPunctuation, numberingElementsByPattern, allNumberingElementsIndexByNumberingElement, listNumberingElementKeys, Dispatcher);

                    if (numberingElementsByPatterns != null)
                    {
                        ProcessHelpers.RemoveElementsWhoseEndPathDoNotMatch(numberingElementsByPatterns, groupWordIQ);
                    }

                    numberingElementsByPatterns = ProcessHelpers.FilterByLocatorTrigger(numberingElementsByPatterns, groupWordIQ, numberingEngine);

                    if (numberingElementsByPatterns != null && numberingElementsByPatterns.Count > 0)
                    {
                        // Removing the same key again after the first pass changes nothing, so one
                        // or more surviving matches simply remove the candidate.
                        for (int index = 0; index < numberingElementsByPatterns.Count; index++)
                        {
                            if (dictionaryGroupWordIQParagraphReferences.ContainsKey(groupWordIQ))
                            {
                                dictionaryGroupWordIQParagraphReferences.Remove(groupWordIQ);
                            }
                        }
                    }
                }
            }

            // Subclass hook that runs before the final key list is taken, so anything it removes
            // is not reported.
            RemoveReferencesThatExists(dictionaryGroupWordIQParagraphReferences, listNumberingElementKeys);

            groupWordIQKeysParagraphFoundReference.Clear();
            groupWordIQKeysParagraphFoundReference = dictionaryGroupWordIQParagraphReferences.Keys.ToList();
            // ToList materializes the lazy filter before the dictionary is cleared below.
            groupWordIQKeysParagraphFoundReference = FilterReferencesToLegislation(groupWordIQKeysParagraphFoundReference, legislationFound).ToList();

            Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>> sideFilters =
                DataObjectIQ.SideFilters;

            // Indexing throws KeyNotFoundException unless the side filters contain this type, map
            // and filter entry.
            System.Collections.Hashtable hashTableCharacterEqual =
                (System.Collections.Hashtable)(sideFilters[eSideFilterType.Math_And_Symbols])["CharacterMap"][eSideFilterTriggersCollectionType.Filter];

            for (int indexGroup = 0; indexGroup < groupWordIQKeysParagraphFoundReference.Count; indexGroup++)
            {

                GroupWordsIQ groupWordIQFound = groupWordIQKeysParagraphFoundReference[indexGroup];
                // Candidates in TOC, TOA or other excluded paragraphs are skipped here even if
                // they reached this point.
                if (dictionaryParagraphsExclusions.ContainsKey(groupWordIQFound.FirstWord.Position.SentencePosition.ParagraphPosition
                    .ParagraphPositionHash))
                {
                    continue;
                }

                TextExtendedIQ keyGroup;
                TextExtendedIQ keyGroupAll;

                // Extended text and the character map are attached only to groups with symbols;
                // other parents keep all three null.
                if (groupWordIQFound.HasSymbols)
                {
                    keyGroup = new TextExtendedIQ(groupWordIQFound.RunsWordML,
                        eCompareTypeSpacesHyphenes.Normal);
                    keyGroupAll = new TextExtendedIQ(groupWordIQFound.RunsWordML,
                        eCompareTypeSpacesHyphenes.Normal);
                }
                else
                {
                    keyGroup = null;
                    keyGroupAll = null;
                }
                var parent = new GroupWordsIQ(groupWordIQFound.TextAll, groupWordIQFound.TextAll, Dispatcher) { TextExtended = keyGroup, TextAllExtended = keyGroupAll, CharacterTranslation = keyGroup == null ? null : hashTableCharacterEqual };
                // The child is attached to the instance the result returns rather than the local
                // one.
                parent = dataResult.AddGroupWordsIQ(ref parent);
                GroupWordsIQ child = new GroupWordsIQ(groupWordIQFound.Words, eGroupWordsIQType.Table, Dispatcher);
                parent.AddGroupWordsIQ(child);
            }
            // Both collections are cleared once the results are built, since they are not used
            // after this point.
            groupWordIQKeysParagraphFoundReference.Clear();
            dictionaryGroupWordIQParagraphReferences.Clear();
        }

        /// <summary>
        /// Keeps a candidate if its paragraph also holds legislation, if its text matches a rule
        /// pattern, or if its first word follows a rule. Example: with legislation found in
        /// paragraph P3, a reference in P3 is kept, while one in P5 is kept only if a pattern test
        /// passes. The sequence is lazy.
        /// </summary>
        protected virtual IEnumerable<GroupWordsIQ> FilterReferencesToLegislation(List<GroupWordsIQ> referencesFound, List<GroupWordsIQ> legislationFound)
        {
            // A HashSet gives a constant-time paragraph check for each candidate.
            var paragraphsWithLegislation = new HashSet<ParagraphIQ>(legislationFound.Select(x => x.FirstWord.Sentence.Paragraph));
            return
                referencesFound.Where(
                    groupWordsIq => paragraphsWithLegislation.Contains(groupWordsIq.FirstWord.Sentence.Paragraph)
                    || LegislationRulePattern.IsItRule(groupWordsIq.Text)
                    || LegislationRulePattern.IsFollowingAfterRule(groupWordsIq.FirstWord));

        }

        protected abstract void RemoveReferencesThatExists(
            Dictionary<GroupWordsIQ, GroupWordsIQ> dictionaryGroupWordIQParagraphReferences,
            List<NumberingElement> listAllNumberingElements);

        #region Addons

        /// <summary>
        /// Rebuilds each cached parent as a new group, skipping those the ignore check rejects. The
        /// parent's words and each child are copied into the target, and the review mark is set on
        /// the parent and passed down to its children. The cached groups themselves are not
        /// attached to the target.
        /// </summary>
        private void PopulateResult(DataResult from, DataResult to)
        {
            // The keys are copied first so iteration does not depend on the source dictionary
            // while groups are built.
            foreach (var resultIter in from.Results.Keys.ToList())
            {
                GroupWordsIQ parentOld = resultIter;
                GroupWordsIQ parentNew = new GroupWordsIQ(parentOld.Text, parentOld.TextAll, Dispatcher) { TextExtended = parentOld.TextExtended, TextAllExtended = parentOld.TextAllExtended, CharacterTranslation = parentOld.CharacterTranslation };

                // The rejected copy is disposed, since it was never added to the target.
                if (ParentTermWasIgnored(parentNew))
                {
                    parentNew.Dispose();
                    continue;
                }

                parentNew.AddWords(parentOld.Words, parentOld.Type);

                to.AddGroupWordsIQ(ref parentNew);
                // Children are added to the group stored in the target's Results, which is the
                // instance shown there.
                GroupWordsIQ parentToken = to.Results[parentNew];

                foreach (var resultChild in parentOld.Children.Keys.ToList())
                {
                    GroupWordsIQ childOld = resultChild;
                    GroupWordsIQ childNew = new GroupWordsIQ(childOld.Text, childOld.TextAll, Dispatcher);
                    childNew.AddWords(childOld.Words, childOld.Type);
                    parentToken.AddGroupWordsIQ(childNew);
                }
                // The review mark must be set before SetReviewStatusForChildrenByParent copies it
                // down to the children.
                parentToken.IsReviewed = ParentTermWasReviewed(parentToken);
                Common.SetReviewStatusForChildrenByParent(parentToken);
            }
        }

        /// <summary>
        /// Virtual so a subclass can change which parents count as reviewed; the base checks
        /// ReviewedTermList.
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

        /// <summary>
        /// Uses the same membership test as the ignored list, applied to the reviewed list.
        /// </summary>
        private bool TermWasReviewedForCurrentDocument(GroupWordsIQ term)
        {
            return Common.TermExistInIgnoredList(term, ReviewedTermList);
        }
        #endregion

        #region Filter Term Was Ignored

        /// <summary>
        /// PopulateResult drops every parent for which this returns true; the base returns true for
        /// terms in IgnoredTermList.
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
            return TermWasIgnoredForCurrentDocument(groupWord);
        }

        /// <summary>
        /// Protected so the ignored-terms view can reuse the lookup while inverting its meaning.
        /// </summary>
        protected bool TermWasIgnoredForCurrentDocument(GroupWordsIQ groupWord)
        {
            return Common.TermExistInIgnoredList(groupWord, IgnoredTermList);
        }
        #endregion

        /// <summary>
        /// Menu entries sit under key 0, and each maps a caption to an action and its can-execute
        /// check. Ignore is offered only while the disable-document-ignore file is absent; the two
        /// review entries are always offered.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> dictionaryCommand = new Dictionary<int, Dictionary<string, object[]>>(2);
            Dictionary<string, object[]> dictionaryDocumentCommands = new Dictionary<string, object[]>();

            if (!Common.DisableDocumentIgnoreFileExists())
            {
                dictionaryDocumentCommands.Add(Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[]
            {
                new Function_Bool_1P_GroupWordsIQ(Ignore),
                new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument)
            });
            }

            dictionaryDocumentCommands.Add(Resources.MARK_AS_REVIEWED, new object[]            
            {
                new Function_Bool_1P_GroupWordsIQ(DocumentReviewHandler.ReviewParentOnly),
                new Function_Bool_1P_GroupWordsIQ(DocumentReviewHandler.CanExecuteReviewForCurrentDocument)
            });

            dictionaryDocumentCommands.Add(Resources.MARK_AS_NOT_REVIEWED, new object[]            
            {
                new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed),
                new Function_Bool_1P_GroupWordsIQ(DocumentReviewHandler.CanExecuteUnReviewForCurrentDocument)
            });

            dictionaryCommand.Add(0, dictionaryDocumentCommands);

            return dictionaryCommand;
        }

        #region Ignore and Review

        /// <summary>
        /// Clears any review mark before ignoring. The un-review result is discarded, and only the
        /// ignore result is returned.
        /// </summary>
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            return DocumentIgnoreHandler.Ignore(groupWordsIQ);
        }

        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            return DocumentReviewHandler.NotReviewParentOnly(groupWordsIQ, ReviewedTermList, true);
        }

        /// <summary>
        /// Always true; whether ignoring is possible is decided instead by leaving the command out
        /// in GetMenuCommands.
        /// </summary>
        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }
        #endregion
        #endregion
        #endregion
    }
}
