/*
 * Finds opening and closing punctuation marks in paragraphs that have no partner, and optionally
 * sentence-ending dots followed by the wrong number of spaces, then loads them into a DataResult
 * tree grouped under a caption per mark. Process hands the run context to two parallel helper
 * sets, one for per-document ignores and one for reviews. Common builds and caches the ignored and
 * reviewed lists from them. Unless the refresh comes from an ignore or review, a full unfiltered
 * scan is cached first, then stale ignores and reviews are pruned and the filtered results are
 * loaded. Menu commands route to the same helpers, and AddToTheCustomList records a term in the
 * run side filters and in the user data XML file.
 */
using System;
using System.Collections;
using System.Linq;
using Symenex.IQ.Build;
using Symenex.Filters.IgnoredTerms;
using System.Windows.Threading;
using System.Collections.Generic;

namespace Symenex.Filters
{
    /// <summary>
    /// Process stores DocumentIQ, DataObjectIQ and Dispatcher on the instance, and every later load
    /// reads them from there. Those properties must therefore be assigned before CreateDataResult
    /// or LoadResults is called on their own.
    /// </summary>
    public class UnPairedPunctuation : IFilter
    {
        public DataObjectIQ DataObjectIQ { get; set; }
        public DocumentIQ DocumentIQ { get; set; }
        /// <summary>
        /// Process does not set Document, so it must be assigned through this setter before Process
        /// runs; Process copies it into both handlers.
        /// </summary>
        public object Document { get; set; }
        public Dispatcher Dispatcher { get; set; }
        /// <summary>
        /// Full, unfiltered result from the last cache pass. GetAllChangedParagraphs uses it to
        /// limit later scans, and both factories receive it.
        /// </summary>
        public DataResult CachedDataResult { get; set; }

        /// <summary>
        /// Uses the runtime type name, so a subclass gets its own Id. The Id keys the caption in
        /// DataDescriptions and names the DataResult, and the cache copy uses Id + "Cache".
        /// </summary>
        public string Id
        {
            get { return GetType().Name; }
        }
        public string[] PreProcessors
        {
            // A new array is built on every read, so callers can't change the value seen by
            // others.
            get { return new[] { "LocateIncompleteItems" }; }
        }

        public eRunScope RunScope { get { return eRunScope.Document; } }

        /// <summary>
        /// The fields form two parallel sets built in the constructor: a factory, handler and
        /// invalid-item remover for ignores, and the same three for reviews.
        /// </summary>
        readonly TermIgnoreHandler _documentIgnoreHandler;
        readonly IgnoredTermFactory _ignoredErrorFactory;
        readonly IgnoredTermFactory _reviewedFactory;
        readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        readonly TermReviewHandler _documentReviewHandler;
        readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;
        /// <summary>
        /// Only the review factory sets IsUseCombinedParentText. The review set also uses its own
        /// unpaired-punctuation remover, while the ignore set uses the general RemoveInvalidItems.
        /// </summary>
        public UnPairedPunctuation()
        {
            _ignoredErrorFactory = new IgnoredTermFactory(this);
            _documentIgnoreHandler = new TermIgnoreHandler(_ignoredErrorFactory);
            _removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);

            _reviewedFactory = new IgnoredTermFactory(this);
            _reviewedFactory.IsUseCombinedParentText = true;
            _documentReviewHandler = new TermReviewHandler(_reviewedFactory);
            _removeInvalidReviewedTermsAndMapToLive = new IgnoredTerms.UnPairedPunctuation.RemoveInvalidUnPairedPunctuationItems(this);
        }

        /// <summary>
        /// Reads DocumentIQ and DataObjectIQ, so both must already be set. The caption is stored
        /// under Id, the header is built from it, and the menu commands become the result's
        /// delegates.
        /// </summary>
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            var dataResult = new DataResult(Id, dispatcher);

            dataResult.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();
            dataResult.RemoveChildless = true;
            dataResult.RemoveResultChildrenCount = 2;

            // Adds the caption or overwrites it, so calling this again with a new caption replaces
            // the old one instead of throwing on a duplicate key.
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }

            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id,
                                                                   string.Empty);
            dataResult.DataDelegates = GetMenuCommands();
            return dataResult;
        }

        /// <summary>
        /// Order matters here. Both handlers and removers get the context first, then Common builds
        /// and caches the ignored and reviewed lists they work on. After that the full cache is
        /// taken, invalid entries are pruned against it, and the filtered load runs last.
        /// </summary>
        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            DocumentIQ = documentIQ;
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

            // These cached lists are what TermWasIgnoredForCurrentDocument and
            // TermWasReviewedForCurrentDocument later fetch through Common's getters.
            Common.CreateAndCacheUnPairedPunctuationDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory,
                _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheUnPairedPunctuationDocumentReviewedTermList(dataObjectIQ, documentIQ, _reviewedFactory,
                _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);

            // Caching runs before pruning so that the removers can map entries to the fresh cache,
            // which the factories receive in CacheDataResult.
            CacheDataResult(dispatcher);
            RemoveInvalidIgnoresAndReviews();
            // Passing false limits the scan to changed paragraphs and drops ignored items, unlike
            // the cache pass.
            LoadResults(dataResult, false);
        }

        /// <summary>
        /// Overridable hook that runs the ignore remover and then the review remover.
        /// </summary>
        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            _removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            _removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();
        }

        /// <summary>
        /// When the view is being refreshed only because of an ignore or review, the earlier cache
        /// is kept as it is. Otherwise a new full scan with loadAll true, which skips no ignored
        /// item, replaces it and is handed to both factories.
        /// </summary>
        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                CachedDataResult = new DataResult(Id + "Cache", dispatcher);
                LoadResults(CachedDataResult, true);
                _ignoredErrorFactory.CachedDataResult = CachedDataResult;
                _reviewedFactory.CachedDataResult = CachedDataResult;
            }
        }

        /// <summary>
        /// Shared entry point for the cache pass and the filtered pass. It gathers run data,
        /// detects unpaired marks and, if enabled, spacing errors, strips run-ignored words, and
        /// then builds the tree. If a stored run value is not an int or a bool, the casts on it
        /// throw.
        /// </summary>
        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            var listParagraphsToProcess = (List<ParagraphIQ>)DataObjectIQ.GetRunData("rd_list_paragraphs_to_process");
            // The legend dictionary maps a mark to its group caption and is used only to build
            // parent headers. The dictionary held in unpairedPunctuations maps each opening mark
            // to its closing mark and drives detection.
            var pairedPunctuations = DataObjectIQ.GetDataDictionary_StringString("pd_symenex_pairedpunctuationlegend");
            var intQtySpaces = (int)DataObjectIQ.GetRunData("rd_enforce_number_of_spaces_after_sentence_count");
            var unpairedPunctuations = DataObjectIQ.GetDataDictionary_StringString("pd_symenex_pairedpunctuation");
            var boolEnforceAfterDotSpaces = (bool)DataObjectIQ.GetRunData("rd_enforce_number_Of_Spaces_After_Sentence");
            // If this entry is not a Hashtable, an empty table is used, so no numbering word is
            // then exempt from the spacing check.
            var mistakeExclusions = DataObjectIQ.SideFilters[eSideFilterType.Editing_Mistake_Exclusion]["Editing_Mistake_Exclusion"][eSideFilterTriggersCollectionType.Terms] as Hashtable ?? new Hashtable();
            // With loadAll false, only paragraphs that changed relative to CachedDataResult are
            // scanned.
            List<ParagraphIQ> paragraphsIQ = Common.GetAllChangedParagraphs(DocumentIQ, listParagraphsToProcess, loadAll, CachedDataResult);

            var incorrectUnPairedPunctuations = GetUnpairedPunctuations(unpairedPunctuations, paragraphsIQ, Dispatcher);
            if (boolEnforceAfterDotSpaces)
            {
                // Spacing errors go into the same list so they pass through the same exclusion,
                // sorting and grouping as unpaired marks.
                var listWrongSpacedWords = GetAfterDotSpaces(intQtySpaces, paragraphsIQ, mistakeExclusions, Dispatcher);
                incorrectUnPairedPunctuations.AddRange(listWrongSpacedWords);
            }
            ExcludeIncompleteItemsGroupWordsIqs(incorrectUnPairedPunctuations);
            var groupWordsSided = new SortedList<string, List<GroupWordsIQ>>();
            // The overload below sets ExistsInCurrentResult on the entries it finds. It runs
            // between the reset over the scanned paragraphs and the release call, so the release
            // step sees this pass's flags.
            dataResult.RunReset_ExistsInCurrentResults(paragraphsIQ);
            LoadResults(dataResult, loadAll, incorrectUnPairedPunctuations, groupWordsSided, DocumentIQ.GetComparisonGroupTextPosition(), pairedPunctuations);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }
        /// <summary>
        /// Collects every word from every definition of the run's IgnoredWords descriptions and
        /// removes matching words from each group. Groups left with no words are dropped. Both
        /// loops run backwards so that RemoveAt does not shift indexes that are still to be
        /// visited. For example, a group whose only word is listed is removed completely.
        /// </summary>
        private void ExcludeIncompleteItemsGroupWordsIqs(List<GroupWordsIQ> listWordsTemp)
        {
            var descriptionIqs = DataObjectIQ.GetRunDescriptions(eDescriptionType.IgnoredWords);
            var runWordsToExclude = new List<WordIQ>();
            foreach (var descriptionIq in descriptionIqs)
            {
                runWordsToExclude.AddRange(descriptionIq.Definitions.SelectMany(d => d.Words));
            }
            for (int i = listWordsTemp.Count - 1; i >= 0; i--)
            {
                var groupWordsIq = listWordsTemp[i];
                for (int j = groupWordsIq.Words.Count - 1; j >= 0; j--)
                {
                    if (runWordsToExclude.Contains(groupWordsIq.Words[j]))
                    {
                        groupWordsIq.Words.RemoveAt(j);
                    }
                }
                if (groupWordsIq.Words.Count == 0)
                {
                    listWordsTemp.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// For each paragraph and each opening/closing pair, it gathers the matching mark groups,
        /// orders them, and matches them with a stack. Each group that ends up unmatched is added
        /// to the returned list. The parameter holds opening-to-closing pairs.
        /// </summary>
        private List<GroupWordsIQ> GetUnpairedPunctuations(Dictionary<string, string> pairedPunctuation, List<ParagraphIQ> paragraphsIQ, Dispatcher dispatcher)
        {
            var wrongUnpairedPunctuations = new List<GroupWordsIQ>();

            foreach (ParagraphIQ paragraphIQ in paragraphsIQ)
            {
                var pairedPunctuationEnumerator = pairedPunctuation.GetEnumerator();
                while (pairedPunctuationEnumerator.MoveNext())
                {
                    string punctuationOpening = pairedPunctuationEnumerator.Current.Key;
                    string punctuationClosing = pairedPunctuationEnumerator.Current.Value;

                    // A pair whose key and value are the same string, such as one mark used to
                    // both open and close, is matched by plain alternation further down.
                    bool isPunctuationSymmetric = string.CompareOrdinal(punctuationOpening, punctuationClosing) == 0;

                    // Marks flagged as numbering, and marks right after a word flagged as
                    // numbering, are removed before grouping, so they never count as openings or
                    // closings.
                    var punctuations1 = DocumentIQ.ApplyFilters(paragraphIQ, punctuationOpening, eCompareType.Equal);
                    RemoveWordsWithNumberingPattern(punctuations1);
                    RemoveWordsThatFollowANumberingPattern(punctuations1);
                    var escapingPunctuations1 = DocumentIQ.GetGroupWords(punctuations1, true, dispatcher);

                    // Keeps only groups whose whole text is exactly the opening mark, discarding
                    // groups where the mark was joined with other characters.
                    for (int i = escapingPunctuations1.Count - 1; i >= 0; i--)
                    {
                        if (string.CompareOrdinal(escapingPunctuations1[i].TextAll, punctuationOpening) != 0)
                        {
                            escapingPunctuations1.RemoveAt(i);
                        }
                    }

                    // For an asymmetric pair, closings are collected the same way and appended, so
                    // both kinds are matched in one stream.
                    if (!isPunctuationSymmetric)
                    {
                        var punctuations2 = DocumentIQ.ApplyFilters(paragraphIQ, punctuationClosing, eCompareType.Equal);
                        RemoveWordsWithNumberingPattern(punctuations2);
                        RemoveWordsThatFollowANumberingPattern(punctuations2);
                        var escapingPunctuations2 = DocumentIQ.GetGroupWords(punctuations2, true, dispatcher);

                        for (int i = escapingPunctuations2.Count - 1; i >= 0; i--)
                        {
                            if (string.CompareOrdinal(escapingPunctuations2[i].TextAll, punctuationClosing) != 0)
                            {
                                escapingPunctuations2.RemoveAt(i);
                            }
                        }
                        escapingPunctuations1.AddRange(escapingPunctuations2);
                    }
                    var listWordGroupsComparableMainStory = new List<GroupWordsIQ>();
                    var listWordGroupsTmpFootNoteStory = new List<GroupWordsIQ>();
                    var listWordGroupsTmpEndNoteStory = new List<GroupWordsIQ>();
                    // Groups with a null FirstWord, or in a story other than main, footnote or
                    // endnote, go into none of the lists and so are dropped here.
                    SplitGroupWordsByStoryRanges(escapingPunctuations1, listWordGroupsComparableMainStory, listWordGroupsTmpFootNoteStory, listWordGroupsTmpEndNoteStory);

                    listWordGroupsComparableMainStory.Sort(DocumentIQ.GetComparisonGroupPosition());
                    listWordGroupsTmpFootNoteStory.Sort(DocumentIQ.GetComparisonGroupPosition());
                    listWordGroupsTmpEndNoteStory.Sort(DocumentIQ.GetComparisonGroupPosition());

                    // Rebuilt as main story, then footnotes, then endnotes, each sorted by
                    // position. The stack therefore walks the marks in document order within each
                    // story.
                    escapingPunctuations1.Clear();
                    escapingPunctuations1.AddRange(listWordGroupsComparableMainStory);
                    escapingPunctuations1.AddRange(listWordGroupsTmpFootNoteStory);
                    escapingPunctuations1.AddRange(listWordGroupsTmpEndNoteStory);

                    var openings = new Stack<GroupWordsIQ>();
                    int countEscapingPunctuations = escapingPunctuations1.Count;
                    // Reset for every pair. A group whose ParagraphIndex differs from the last one
                    // seen first flushes every opening still on the stack as unmatched, so a pair
                    // never spans a paragraph-index change.
                    int pIndex = 0;
                    for (int i = 0; i < countEscapingPunctuations; i++)
                    {
                        var punctuation = escapingPunctuations1[i];
                        int index = punctuation.PositionStart.ParagraphIndex;
                        if (index != pIndex)
                        {
                            pIndex = index;
                            while (openings.Count > 0)
                            {
                                wrongUnpairedPunctuations.Add(openings.Pop());
                            }
                        }
                        // With an empty stack, a symmetric mark always opens. An asymmetric
                        // closing has nothing to close and is reported at once.
                        if (openings.Count == 0)
                        {
                            if (isPunctuationSymmetric)
                            {
                                openings.Push(punctuation);
                            }
                            else
                            {
                                if (string.CompareOrdinal(punctuation.TextAll, punctuationClosing) == 0)
                                {
                                    wrongUnpairedPunctuations.Add(punctuation);
                                }
                                else
                                {
                                    openings.Push(punctuation);
                                }
                            }
                        }
                        else
                        {
                            // A symmetric mark with something on the stack closes it. An
                            // asymmetric mark equal to the top is another opening and nests.
                            // Anything else is a closing that pops the latest opening, because
                            // only openings are ever pushed. Example for "( ( )": push, push, pop,
                            // so the first "(" remains and is reported.
                            if (isPunctuationSymmetric)
                            {
                                if (openings.Count > 0)
                                {
                                    openings.Pop();
                                }
                            }
                            else
                            {
                                if (string.CompareOrdinal(openings.Peek().TextAll, punctuation.TextAll) == 0)
                                {
                                    openings.Push(punctuation);
                                }
                                else
                                {
                                    openings.Pop();
                                }
                            }
                        }
                    }
                    // Openings that are still unmatched after the last mark of this pair are
                    // reported.
                    while (openings.Count > 0)
                        wrongUnpairedPunctuations.Add(openings.Pop());
                }
            }
            return wrongUnpairedPunctuations;

        }

        /// <summary>
        /// Runs backwards so that RemoveAt keeps the remaining indexes valid. A mark is kept when
        /// it has no previous word.
        /// </summary>
        private void RemoveWordsThatFollowANumberingPattern(List<WordIQ> punctuations)
        {
            for (int i = punctuations.Count - 1; i >= 0; i--)
            {
                WordIQ pWord = punctuations[i].PreviousWord;
                if (pWord != null && pWord.NumberingPattern)
                    punctuations.RemoveAt(i);
            }
        }

        /// <summary>
        /// Distributes groups by the story type of their first word's sentence and leaves the input
        /// list unchanged.
        /// </summary>
        private void SplitGroupWordsByStoryRanges(List<GroupWordsIQ> listWordGroupsTmpResultPrefix, List<GroupWordsIQ> mainStory, List<GroupWordsIQ> footNoteStory, List<GroupWordsIQ> endNoteStory)
        {
            foreach (GroupWordsIQ groupWordsIQ in listWordGroupsTmpResultPrefix)
            {
                if (groupWordsIQ.FirstWord != null)
                {
                    if (groupWordsIQ.FirstWord.Sentence.Position.StoryType == StoryType.MainStory)
                        mainStory.Add(groupWordsIQ);
                    else if (groupWordsIQ.FirstWord.Sentence.Position.StoryType == StoryType.FootNoteStory)
                        footNoteStory.Add(groupWordsIQ);
                    else if (groupWordsIQ.FirstWord.Sentence.Position.StoryType == StoryType.EndNoteStory)
                        endNoteStory.Add(groupWordsIQ);
                }
            }
        }

        /// <summary>
        /// Removes marks that are themselves flagged NumberingPattern, iterating backwards for safe
        /// RemoveAt.
        /// </summary>
        private void RemoveWordsWithNumberingPattern(List<WordIQ> punctuations)
        {
            for (int i = punctuations.Count - 1; i >= 0; i--)
            {
                if (punctuations[i].NumberingPattern)
                    punctuations.RemoveAt(i);
            }
        }

        /// <summary>
        /// Scans every given paragraph at once for dots that end a sentence and are followed by a
        /// space run of the wrong length, and returns them grouped in position order. Example: with
        /// intQtySpaces 2, a dot followed by a space word of Length 1 is kept as an error, while
        /// Length 2 is removed.
        /// </summary>
        private List<GroupWordsIQ> GetAfterDotSpaces(int intQtySpaces, List<ParagraphIQ> paragraphsIQ, Hashtable mistakeExclusions, Dispatcher dispatcher)
        {
            var wrongSpacedWords = new List<GroupWordsIQ>();
            var dots = DocumentIQ.ApplyFilters(paragraphsIQ, ".", eCompareType.Equal);

            for (int i = dots.Count - 1; i >= 0; i--)
            {
                var mWord = dots[i];
                // A candidate must be a one-character dot with no later word in its sentence and a
                // following Space word. The null check comes before WordType is read, so
                // short-circuiting protects the access.
                if (mWord.CharactersList.Count == 1 && mWord.NextSentenceWord == null && dots[i].NextWord != null && mWord.NextWord.WordType == eWordType.Space)
                {
                    // A dot after a numbering word whose normalized text is in the exclusion table
                    // is not checked.
                    if (mWord.PreviousSentenceWord != null && mWord.PreviousSentenceWord.WordType == eWordType.Numbering && mistakeExclusions.ContainsKey(mWord.PreviousSentenceWord.TextNormalized))
                    {
                        dots.RemoveAt(i);
                    }
                    else
                    {
                        {
                            // A dot after a numbering word that already contains a '.' character
                            // is skipped as well.
                            if (mWord.PreviousSentenceWord != null && mWord.PreviousSentenceWord.WordType == eWordType.Numbering)
                            {
                                if (mWord.PreviousSentenceWord.CharactersList.Any(x => x.Character == '.'))
                                {
                                    dots.RemoveAt(i);
                                    continue;
                                }
                            }
                            if (mWord.NextWord.Length == intQtySpaces)
                            {
                                dots.RemoveAt(i);
                            }
                        }
                    }
                }
                else
                {
                    dots.RemoveAt(i);
                }
            }
            // Sorting restores position order after the backward removals, before the dots are
            // grouped.
            dots.Sort(DocumentIQ.GetComparisonWordPosition());
            wrongSpacedWords.AddRange(DocumentIQ.GetGroupWords(dots, dispatcher));
            return wrongSpacedWords;
        }


        /// <summary>
        /// Sorts the found groups, then builds one parent per caption and one child per found
        /// group. In the filtered pass it skips ignored parents and children. Whether two parents
        /// share a dictionary entry depends on GroupWordsIQ's equality and hash code.
        /// </summary>
        private void LoadResults(DataResult dataResult, bool loadAll, List<GroupWordsIQ> unPairedPunctuations, SortedList<string, List<GroupWordsIQ>> groupWordsSided,
           Comparison<GroupWordsIQ> comparisonGroups, Dictionary<string, string> dictionaryDescriptions)
        {
            unPairedPunctuations.Sort(comparisonGroups);

            var childrenByParent = new Dictionary<GroupWordsIQ, List<GroupWordsIQ>>();
            foreach (var grpWord in unPairedPunctuations)
            {
                var parent = CreateParent(grpWord, dictionaryDescriptions);
                // In the cache pass (loadAll true) nothing is skipped, so the cache holds every
                // hit, including ignored ones.
                if (!loadAll && ParentTermWasIgnored(parent))
                {
                    parent.Dispose();
                    parent = null;
                    continue;
                }              
                bool bNewParent = false;
                if (!childrenByParent.ContainsKey(parent))
                {
                    childrenByParent.Add(parent, new List<GroupWordsIQ>());
                    bNewParent = true;
                }

                var child = CreateChild(grpWord);
                // When an ignored child would leave a parent that was created just for it, that
                // parent is removed and disposed too. A parent that already has other children is
                // kept.
                if (!loadAll && ChildTermWasIgnored(child, parent))
                {
                    child.Dispose();
                    child = null;
                    if (bNewParent)
                    {
                        childrenByParent.Remove(parent);
                        parent.Dispose();
                        parent = null;
                    }
                    continue;
                }

                // A duplicate child is disposed instead of being added twice under the same
                // parent.
                if (!childrenByParent[parent].Contains(child))
                {
                    childrenByParent[parent].Add(child);
                }
                else
                {
                    child.Dispose();
                    child = null;
                }
            }
            PopulateResult(childrenByParent, dataResult);
            childrenByParent.Clear();

            // Each key becomes a parent header. Each group's Text becomes a child, and the group's
            // words become a grandchild typed UnPairedPunctuation. Entries that already exist are
            // flagged as present instead of being added again.
            if (groupWordsSided != null)
            {
                for (int i = 0; i < groupWordsSided.Count; i++)
                {
                    var groupWordsSidedList = groupWordsSided.Values[i];
                    groupWordsSidedList.Sort(comparisonGroups);
                    string groupWordsSidedText = groupWordsSided.Keys[i];
                    var parent = new GroupWordsIQ(groupWordsSidedText, groupWordsSidedText, Dispatcher);
                    if (!dataResult.Results.ContainsKey(parent))
                    {
                        // The parent is passed by ref, so after the call it may refer to a
                        // different instance, and the lookup below uses whatever it now holds.
                        dataResult.AddGroupWordsIQ(ref parent);
                    }
                    var dataResultParent = dataResult.Results[parent];
                    dataResultParent.ExistsInCurrentResult = true;
                    for (int j = 0; j < groupWordsSidedList.Count; j++)
                    {
                        var child = new GroupWordsIQ(groupWordsSidedList[j].Text, groupWordsSidedList[j].Text, Dispatcher);

                        if (!dataResultParent.Children.ContainsKey(child))
                        {
                            dataResultParent.AddGroupWordsIQ(child);
                            child.IsReviewed = ChildTermWasReviewed(child, dataResultParent);
                        }

                        var dataResultChild = dataResultParent.Children[child];
                        dataResultChild.ExistsInCurrentResult = true;
                        var grandChild = new GroupWordsIQ(groupWordsSidedList[j].Words, eGroupWordsIQType.UnPairedPunctuation, Dispatcher);
                        grandChild.Type = eGroupWordsIQType.UnPairedPunctuation;
                        if (!dataResultChild.Children.ContainsKey(grandChild))
                        {
                            dataResultChild.AddGroupWordsIQ(grandChild); // children - unpaired punctuations
                        }
                        else
                        {
                            dataResultChild.Children[grandChild].ExistsInCurrentResult = true;
                            grandChild.Dispose();
                        }
                    }
                    parent.SetReviewedByChildren();
                }
            }
            // Parents without children are removed from the result.
            Common.RemoveChildLessParent(dataResult, Dispatcher);
        }
        /// <summary>
        /// The header is the legend caption for the mark, or the mark's own text when there is no
        /// dictionary or no entry. The second argument is always the mark text.
        /// </summary>
        private GroupWordsIQ CreateParent(GroupWordsIQ unpairedPunctuation, Dictionary<string, string> dictionaryDescriptions)
        {
            string unpairedPunctuationText = unpairedPunctuation.Text;
            string parentText;
            if (dictionaryDescriptions == null || !dictionaryDescriptions.ContainsKey(unpairedPunctuationText))
            {
                parentText = unpairedPunctuationText;
            }
            else
            {
                parentText = dictionaryDescriptions[unpairedPunctuationText];
            }
            // When the caption is the after-sentence spacing group and the mark is followed by a
            // space and then a Word, the paragraph spacing group is used instead.
            bool isAfterSentence = string.CompareOrdinal(parentText,
                                                         DataObjectIQ.EM_GROUP_INCORRECT_SPACING_AFTER_SENTENCE) == 0;
            GroupWordsIQ parent;
            if (isAfterSentence &&
                (unpairedPunctuation.FirstWord.NextWord.WordType == eWordType.Space &&
                 unpairedPunctuation.FirstWord.NextWord.NextWord.WordType == eWordType.Word))
            {
                parent = new GroupWordsIQ(DataObjectIQ.EM_GROUP_INCORRECT_SPACING_AFTER_PARAGRAPH,
                                                unpairedPunctuationText, Dispatcher);
            }
            else
            {
                parent = new GroupWordsIQ(parentText, unpairedPunctuationText, Dispatcher);
            }
            return parent;
        }
        /// <summary>
        /// The child wraps the found group's own word list and is typed UnPairedPunctuation.
        /// </summary>
        private GroupWordsIQ CreateChild(GroupWordsIQ unpairedPunctuation)
        {
            return new GroupWordsIQ(unpairedPunctuation.Words, eGroupWordsIQType.UnPairedPunctuation, Dispatcher) { Type = eGroupWordsIQType.UnPairedPunctuation };
        }

        /// <summary>
        /// Adds each parent to the result and attaches its children, setting IsReviewed on new
        /// children from the cached reviewed list. A child that is already present is flagged as
        /// existing and the new copy is disposed. A parent counts as present only if it ended with
        /// at least one child.
        /// </summary>
        private void PopulateResult(Dictionary<GroupWordsIQ, List<GroupWordsIQ>> childrenByParent, DataResult dataResult)
        {
            foreach (var parentChildren in childrenByParent)
            {
                var parent = parentChildren.Key;
                var children = parentChildren.Value;
                dataResult.AddGroupWordsIQ(ref parent);
                foreach (var child in children)
                {
                    if (!parent.Children.ContainsKey(child))
                    {
                        parent.AddGroupWordsIQ(child);
                        child.IsReviewed = ChildTermWasReviewed(child, parent);
                    }
                    else
                    {
                        parent.Children[child].ExistsInCurrentResult = true;
                        child.Dispose();
                    }
                }
                parent.ExistsInCurrentResult = parent.Children.Count != 0;
                parent.SetReviewedByChildren();
            }
        }
        
        /// <summary>
        /// Overridable hook for the parent review check that delegates to TermWasReviewed.
        /// </summary>
        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term))
                return true;
            return false;
        }
        /// <summary>
        /// A root term (no Parent) is looked up by its text, and any other term by the group object
        /// itself, both in the cached per-document reviewed list.
        /// </summary>
        private bool TermWasReviewed(GroupWordsIQ term)
        {
            if (term.Parent == null)
            {
                string termText = term.TextAll;
                return TermWasReviewedForCurrentDocument(termText);
            }
            else
            {
                return TermWasReviewedForCurrentDocument(term);
            }
        }
        protected bool TermWasReviewedForCurrentDocument(string term)
        {
            var cachedUnPairedPunctuationTermList = Common.GetCachedUnPairedPunctuationReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(term, cachedUnPairedPunctuationTermList);
        }
        private bool TermWasReviewedForCurrentDocument(GroupWordsIQ child)
        {
            var cachedUnPairedPunctuationTermList = Common.GetCachedUnPairedPunctuationReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, cachedUnPairedPunctuationTermList);
        }

        /// <summary>
        /// The parent argument is not used here; overrides receive it.
        /// </summary>
        protected virtual bool ChildTermWasReviewed(GroupWordsIQ child, GroupWordsIQ parent)
        {
            return TermWasReviewedForCurrentDocument(child);
        }
        protected virtual bool ParentTermWasIgnored(GroupWordsIQ term)
        {
            if (TermWasIgnored(term))
                return true;
            return false;
        }
        /// <summary>
        /// Checks only the per-document ignored list. The per-user list is consulted only for root
        /// terms in TermWasIgnored.
        /// </summary>
        protected virtual bool ChildTermWasIgnored(GroupWordsIQ child, GroupWordsIQ parent)
        {
            if (TermWasIgnoredForCurrentDocument(child))
                return true;
            return false;
        }
        /// <summary>
        /// Returns true at the first ignored item whose stored parent text equals the decimal
        /// string of the parent's TextAll.GetHashCode64(). Only entries that stored their parent
        /// text as that hash string can match.
        /// </summary>
        protected bool ThereAreIgnoredInstancesWithSameParent(GroupWordsIQ parent)
        {
            var cachedUnPairedPunctuationIgnoredErrorList = Common.GetCachedUnPairedPunctuationIgnoredErrorList(DataObjectIQ);
            foreach (var ignoredItem in cachedUnPairedPunctuationIgnoredErrorList.IgnoredItems)
            {
                var ignoredTerm = (object)ignoredItem as IgnoredTerm;
                if (string.CompareOrdinal(parent.TextAll.GetHashCode64().ToString(), ignoredTerm.ParentTerm.Text) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A root term is ignored if it is in the per-document list or in the user's
        /// IGNORED_UNPAIRED_PUNCTUATION_LIST, the same tag that AddToTheCustomList writes. Non-root
        /// terms check only the per-document list.
        /// </summary>
        protected bool TermWasIgnored(GroupWordsIQ term)
        {
            if (term.Parent == null)
            {
                string termText = term.TextAll;
                return TermWasIgnoredForCurrentDocument(termText) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ,
                                          term.TextAll, "IGNORED_UNPAIRED_PUNCTUATION_LIST");
            }
            else
            {
                return TermWasIgnoredForCurrentDocument(term);
            }
        }
        protected bool TermWasIgnoredForCurrentDocument(string term)
        {
            var cachedUnPairedPunctuationIgnoredErrorList = Common.GetCachedUnPairedPunctuationIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(term, cachedUnPairedPunctuationIgnoredErrorList);
        }
        private bool TermWasIgnoredForCurrentDocument(GroupWordsIQ child)
        {
            var cachedUnPairedPunctuationIgnoredErrorList = Common.GetCachedUnPairedPunctuationIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, cachedUnPairedPunctuationIgnoredErrorList);
        }
        
        /// <summary>
        /// Builds the same three commands for levels 0 and 1. Each maps a caption to an object
        /// array holding the execute delegate first and the can-execute delegate second. The
        /// document ignore command is left out when Common reports the disable file exists.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var menuCommands = new Dictionary<int, Dictionary<string, object[]>>();

            var dic0 = new Dictionary<string, object[]>();
            if (!Common.DisableDocumentIgnoreFileExists())
            {
                dic0.Add(Symenex.Filters.Properties.Resources.IGNORE_FOR_CURRENT_DOCUMENT,
                         new object[] { new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => Ignore(groupWordsIQ)), new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => CanExecuteIgnoreForCurrentDocument(groupWordsIQ)) });
            }
            dic0.Add(Properties.Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => _documentReviewHandler.Review(groupWordsIQ)), new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => _documentReviewHandler.CanExecuteReviewForCurrentDocument(groupWordsIQ)) });
            dic0.Add(Properties.Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => MarkAsNotReviewed(groupWordsIQ)), new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => _documentReviewHandler.CanExecuteUnReviewForCurrentDocument(groupWordsIQ)) });
            menuCommands.Add(0, dic0);

            var dic2 = new Dictionary<string, object[]>();
            if (!Common.DisableDocumentIgnoreFileExists())
            {
                dic2.Add(Symenex.Filters.Properties.Resources.IGNORE_FOR_CURRENT_DOCUMENT,
                         new object[] { new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => Ignore(groupWordsIQ)), new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => CanExecuteIgnoreForCurrentDocument(groupWordsIQ)) });
            }
            dic2.Add(Properties.Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => _documentReviewHandler.Review(groupWordsIQ)), new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => _documentReviewHandler.CanExecuteReviewForCurrentDocument(groupWordsIQ)) });
            dic2.Add(Properties.Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => MarkAsNotReviewed(groupWordsIQ)), new Function_Bool_1P_GroupWordsIQ(groupWordsIQ => _documentReviewHandler.CanExecuteUnReviewForCurrentDocument(groupWordsIQ)) });
            menuCommands.Add(1, dic2);

            return menuCommands;
        }

        /// <summary>
        /// The review mark is cleared before ignoring, so an ignored item is not left marked as
        /// reviewed.
        /// </summary>
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }
        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            // Works against the cached per-document reviewed list fetched at call time.
            return _documentReviewHandler.NotReview(groupWordsIQ, Common.GetCachedUnPairedPunctuationReviewedTermList(DataObjectIQ), true);
        }

        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }
        /// <summary>
        /// Clears the review, then creates any missing levels of the run side-filter tree: type,
        /// then tag, then Terms table. It adds the term with five empty strings, persists it, and
        /// removes the group from its level in the result. If the term is already present, it
        /// returns false without persisting. The view is refreshed in both cases.
        /// </summary>
        public bool AddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            bool success = true;
            var sideFiltersRun = DataObjectIQ.SideFiltersRun;
            if (!sideFiltersRun.ContainsKey(eSideFilterType.Ignored_Errors_And_Terms))
                sideFiltersRun.Add(eSideFilterType.Ignored_Errors_And_Terms, new Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>());
            if (!sideFiltersRun[eSideFilterType.Ignored_Errors_And_Terms].ContainsKey("IGNORED_UNPAIRED_PUNCTUATION_LIST"))
                sideFiltersRun[eSideFilterType.Ignored_Errors_And_Terms].Add("IGNORED_UNPAIRED_PUNCTUATION_LIST", new Dictionary<eSideFilterTriggersCollectionType, object>());
            if (!sideFiltersRun[eSideFilterType.Ignored_Errors_And_Terms]["IGNORED_UNPAIRED_PUNCTUATION_LIST"].ContainsKey(eSideFilterTriggersCollectionType.Terms))
                sideFiltersRun[eSideFilterType.Ignored_Errors_And_Terms]["IGNORED_UNPAIRED_PUNCTUATION_LIST"].Add(eSideFilterTriggersCollectionType.Terms, new Hashtable());
            var unChangeableWords = (Hashtable)sideFiltersRun[eSideFilterType.Ignored_Errors_And_Terms]["IGNORED_UNPAIRED_PUNCTUATION_LIST"][eSideFilterTriggersCollectionType.Terms];

            if (!unChangeableWords.ContainsKey(groupWordsIQ.TextAll))
            {
                unChangeableWords.Add(groupWordsIQ.TextAll, new[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });
                InsertSideTrigger(eSideFilterType.Ignored_Errors_And_Terms.ToString(), "IGNORED_UNPAIRED_PUNCTUATION_LIST", eSideFilterTriggersCollectionType.Terms.ToString(), groupWordsIQ.TextAll);
                groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            }
            else
            {
                success = false;
            }
            Common.RefreshView(groupWordsIQ, false);
            return success;
        }
        /// <summary>
        /// Persists only if the user data file already exists; otherwise nothing is written. It
        /// reads the XML, looks for a row with the same type, tag, collection type and T0, and adds
        /// a new row with a fresh Guid and writes the file back only when none is found.
        /// </summary>
        private static void InsertSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            using (var userMistakesDataSchema = new TermDefinitionStorage())
            {
                var userMistakesFile = TermDefinitionStorage.USER_DATA_STORAGE_FILE;
                if (userMistakesFile.Exists)
                {
                    userMistakesDataSchema.ReadXml(userMistakesFile.FullName);
                    // Single quotes in the term are doubled because DataTable.Select filter
                    // expressions delimit string literals with single quotes.
                    if (userMistakesDataSchema.SideFilter.Select(string.Format("FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND T0 = '{3}'", stringType, stringTag, stringTriggerCollectionType, stringTriggerText.Replace("'", "''"))).Length == 0)
                    {
                        userMistakesDataSchema.SideFilter.AddSideFilterRow(Guid.NewGuid(), stringType, stringTag, stringTriggerCollectionType, stringTriggerText, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                        userMistakesDataSchema.WriteXml(userMistakesFile.FullName);
                    }
                }             
            }
        }
    }
}
