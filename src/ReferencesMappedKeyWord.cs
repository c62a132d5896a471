/*
 * Finds each reference phrase from run data in the paragraphs being processed and reads the
 * reference that follows it. It maps that reference to numbered paragraphs through the numbering
 * engine and lists each hit under the paragraph it points to. Process must run first: it hands the
 * document context to the ignore and review helpers and builds the cached per-document ignore and
 * review lists. It then builds a full cache result, prunes ignores and reviews that are no longer
 * valid, and loads the visible result. Both handlers share one ignore factory, which also receives
 * the cached result. A nested subclass reuses the same loading but shows only document-ignored
 * hits and offers a restore command.
 */
using Symenex.IQ.Build;
using Symenex.IQ.Extensions;
using Symenex.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.Properties;

namespace Symenex.Filters
{
    public class ReferencesMappedKeyWord : IFilter
    {
        #region Properties
        public DataObjectIQ DataObjectIQ { get; set; }
        public Dispatcher Dispatcher { get; set; }
        public DocumentIQ DocumentIQ { get; set; }
        public Object Document { get; set; }
        /// <summary>
        /// Built with loadAll true and passed to Common.GetAllChangedParagraphs on every load; the
        /// ignore factory is given the same instance.
        /// </summary>
        public DataResult CachedDataResult { get; set; }
        #endregion Properties

        #region Members
        /// <summary>
        /// The ignore and review sides each get their own handler and their own RemoveInvalidItems
        /// instance, but both handlers are built on the single factory below.
        /// </summary>
        readonly TermIgnoreHandler _documentIgnoreHandler;
        readonly IgnoredTermFactory _ignoredErrorFactory;
        readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;

        readonly TermReviewHandler _documentReviewHandler;
        readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;
        #endregion Members

        public ReferencesMappedKeyWord()
        {
            // Created first because both handlers take it in their constructors.
            _ignoredErrorFactory = new IgnoredTermFactory(this);
            _documentIgnoreHandler = new TermIgnoreHandler(_ignoredErrorFactory);
            _removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);

            _documentReviewHandler = new TermReviewHandler(_ignoredErrorFactory);
            _removeInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);
        }

        #region IFilter
        public string Id
        {
            // Uses the runtime type name, so the nested subclass gets its own Id, its own
            // DataDescriptions entry and its own cache result name.
            get { return GetType().Name; }
        }
        public string[] PreProcessors
        {
            get
            {
                return new String[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP", "LocateTermsDefintionsUncapitalized", "TermsUsedNotDefined" };
            }
        }

        public eRunScope RunScope
        {
            get { return eRunScope.OnLoadCurrentDocumentAsync; }
        }
        /// <summary>
        /// Reads DocumentIQ and DataObjectIQ, so those properties must already be set. Menu
        /// commands come from the virtual GetMenuCommands, so a subclass's menu replaces this one.
        /// </summary>
        public DataResult CreateDataResult(String stringCaption, Dispatcher dispatcher)
        {
            var r = new DataResult(Id, dispatcher);
            r.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();
            r.RemoveChildless = true;

            // Adds the caption on first use and overwrites it afterwards, so the header always
            // reflects the latest caption passed in.
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }

            r.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, String.Empty);
            r.DataDelegates = GetMenuCommands();
            return r;
        }

        /// <summary>
        /// Context is copied into the handlers and removers first, because the list-building and
        /// pruning calls below go through them.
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

            // The cached ignore and review lists must exist before any load, because
            // ParentTermWasIgnored and ParentTermWasReviewed read them during loading.
            Common.CreateAndCacheReferencesMappedKeyWordIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheReferencesMappedKeyWordReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);
            
            // The full cache is built before invalid ignores and reviews are removed; the visible
            // result is loaded last, with loadAll false.
            CacheDataResult(dispatcher);
            RemoveInvalidIgnoresAndReviews();
            LoadResults(dataResult, false);
        }

        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            _removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            _removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();
        }

        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {
            // During a refresh caused by an ignore or review action, the previous cache is kept
            // rather than rebuilt.
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                CachedDataResult = new DataResult(Id + "Cache", dispatcher);
                // With loadAll true, the ignored check in the loader is skipped, so the cache
                // holds ignored hits as well.
                LoadResults(CachedDataResult, true);
                _ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }

        public void LoadResults(DataResult dataResult, Boolean loadAll)
        {
            // The unboxing cast needs this run-data entry to hold a boxed Int32.
            Int32 intMaxLengthDescription = (Int32)(DataObjectIQ.GetRunData("rd_intMaxLengthDescription"));
            Dictionary<Int32, Boolean> dictionaryTocParagraphsExclusions = (Dictionary<Int32, Boolean>)(DataObjectIQ.GetRunData("rd_dictionary_toc_paragraphs"));
            Dictionary<Int32, Boolean> dictionaryToaParagraphsExclusions = (Dictionary<Int32, Boolean>)(DataObjectIQ.GetRunData("rd_dictionary_toa_paragraphs"));
            // Merges the TOC and TOA paragraph hashes into one set; both the phrase's paragraph
            // and the target paragraph are tested against it.
            Dictionary<Int32, Boolean> dictionaryParagraphsExclusions = new Dictionary<Int32, Boolean>();

            List<ParagraphIQ> paragraphsToProcess = (List<ParagraphIQ>)(DataObjectIQ.GetRunData("rd_list_paragraphs_to_process"));
            List<string> listKeyWords = (List<string>)(DataObjectIQ.GetRunData("rd_reference_phrases"));

            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryTocParagraphsExclusions);
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryToaParagraphsExclusions);

            List<ParagraphIQ> paragraphsChanged = Common.GetAllChangedParagraphs(DocumentIQ, paragraphsToProcess, loadAll, CachedDataResult);
            // The reset call and the release call below bracket the load, so the load must stay
            // between them.
            dataResult.RunReset_ExistsInCurrentResults(paragraphsChanged);

            LoadResults_ReferencesMappedKeyWord(dataResult, loadAll, paragraphsChanged, DocumentIQ.NumberingEngine,
                    listKeyWords, intMaxLengthDescription, dictionaryParagraphsExclusions);

            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        private void LoadResults_ReferencesMappedKeyWord(DataResult dataResult, Boolean loadAll,
            List<ParagraphIQ> paragraphsChanged, Symenex.IQ.Build.Numbering.NumberingEngine numberingEngine,
            List<String> listKeyWords, Int32 intMaxLengthDescription, Dictionary<Int32, Boolean> dictionaryParagraphsExclusions)
        {

            dataResult.RemoveChildless = true;
            dataResult.RemoveResultChildrenCount = 0;
            bool numberingForWxyz = false;
            // ToString is called on the run-data value, and TryParse accepts only "true" or
            // "false" in any case. For example, "True" gives true, while "yes" leaves the flag
            // false.
            bool.TryParse(DataObjectIQ.GetRunData("rd_WxyzToBePartOfNumbering").ToString(), out numberingForWxyz);
            numberingEngine.IgnoreWxyzInListNums = numberingForWxyz;
                                   
            // This sets state on the shared engine itself, so the exclusions remain on it after
            // this load.
            numberingEngine.DictionaryParagraphsExclusions = dictionaryParagraphsExclusions;
            Dictionary<string, List<Symenex.IQ.Build.Numbering.NumberingElement>> numberingElementsByPattern = numberingEngine.NumberingElementsByPattern;
            Dictionary<string, List<Symenex.IQ.Build.Numbering.NumberingElement>> numberingElementsByPatternNoPunctuation = numberingEngine.NumberingElementsByRawPatternNoPunctuation;
            Dictionary<Symenex.IQ.Build.Numbering.NumberingElement, ParagraphIQ> allNumberingElements = numberingEngine.AllNumberingElements;
            Dictionary<Symenex.IQ.Build.Numbering.NumberingElement, int> allNumberingElementsIndex = numberingEngine.AllNumberingElementsIndexByNumberingElement;

            // Flat list of every numbering element, built from the index dictionary's keys and
            // passed to CheckReferences.
            List<Symenex.IQ.Build.Numbering.NumberingElement> allNumberingElementsList = allNumberingElementsIndex.Keys.ToList();

            for (int i = 0; i < listKeyWords.Count ; i++)
            {
                string keyWord = listKeyWords[i];

                // Matching is case-sensitive and covers only the paragraphs in paragraphsChanged.
                List<WordIQ> allWordsForCurrentPhrase = DocumentIQ.ApplyFilters(paragraphsChanged, keyWord, eCompareType.CaseSensitive);
                
                if ((allWordsForCurrentPhrase != null) && (allWordsForCurrentPhrase.Count > 0))
                {
                    List<GroupWordsIQ> groupWordsForCurrentPhrase = DocumentIQ.GetGroupWords(allWordsForCurrentPhrase, Dispatcher);

                    for (int j = 0; j < groupWordsForCurrentPhrase.Count; j++)
                    {
                        GroupWordsIQ groupWord = groupWordsForCurrentPhrase[j];
                        // Phrases that sit in excluded TOC or TOA paragraphs are skipped before
                        // any reference lookup.
                        if (!dictionaryParagraphsExclusions.ContainsKey(groupWord.FirstWord.Position.SentencePosition.ParagraphPosition.ParagraphPositionHash))
                        {
                            GroupWordsIQ followingReference = ProcessHelpers.GetFollowingReference(groupWord, Dispatcher);
                            // A null result means no reference follows the phrase, so the phrase
                            // yields nothing.
                            if (followingReference != null)
                            {
                                List<Symenex.IQ.Build.Numbering.NumberingElement> referencesMapped = ProcessHelpers.CheckReferences(followingReference, numberingElementsByPatternNoPunctuation, numberingElementsByPattern, allNumberingElementsIndex,
                                                            allNumberingElementsList, Dispatcher);

                                // This filter may return null, which the check below handles.
                                referencesMapped = ProcessHelpers.FilterByLocatorTrigger(referencesMapped, followingReference, numberingEngine);

                                if ((referencesMapped != null) && (referencesMapped.Count > 0))
                                {
                                    for (int j2 = 0; j2 < referencesMapped.Count; j2++)
                                    {
                                        Symenex.IQ.Build.Numbering.NumberingElement numberingElement = referencesMapped[j2];
                                        // The indexer throws if a mapped element is missing from
                                        // AllNumberingElements.
                                        ParagraphIQ paragraphMappedNumberingElement = allNumberingElements[numberingElement];
                                        // The target paragraph is checked too, so a reference that
                                        // maps to a TOC or TOA paragraph is dropped.
                                        if (!dictionaryParagraphsExclusions.ContainsKey(paragraphMappedNumberingElement.Position.ParagraphPositionHash))
                                        {
                                            // The parent group spans every word of the target
                                            // paragraph; the ignore and review checks run against
                                            // this parent.
                                            var parentMapped = new GroupWordsIQ(paragraphMappedNumberingElement.WordsAll, eGroupWordsIQType.LocateTermsWithNamingIssues, Dispatcher);

                                            // Only incremental loads drop ignored parents; the
                                            // cache load keeps them. The discarded parent is
                                            // disposed, and the loop moves to the next mapped
                                            // element.
                                            if (!loadAll && ParentTermWasIgnored(parentMapped))
                                            {
                                                parentMapped.Dispose();
                                                continue;
                                            }

                                            // Reassigned from the return value, so the steps below
                                            // act on the instance the result holds rather than on
                                            // the local one.
                                            parentMapped = dataResult.AddGroupWordsIQ(ref parentMapped);
                                            // Each child covers the phrase's words followed by the
                                            // reference's words, so one child records both the
                                            // keyword and where it points.
                                            var parentNew = new GroupWordsIQ(groupWord.Words, eGroupWordsIQType.LocateTermsWithNamingIssues, Dispatcher);
                                            parentNew.AddWords(followingReference.Words, eGroupWordsIQType.LocateTermsWithNamingIssues);
                                            parentMapped.AddGroupWordsIQ(parentNew);

                                            // The parent's review flag is taken from the cached
                                            // review list and then pushed down to its children.
                                            parentMapped.IsReviewed = ParentTermWasReviewed(parentMapped);

                                            Common.SetReviewStatusForChildrenByParent(parentMapped);
                                        }
                                    }
                                }
                            }
                        }

                    }
                    // Both lists are cleared after each keyword has been processed.
                    groupWordsForCurrentPhrase.Clear();
                    allWordsForCurrentPhrase.Clear();
                }
            }
        }

        /// <summary>
        /// Virtual hook so a subclass can change how the review flag is decided; here it uses only
        /// the per-document review list.
        /// </summary>
        protected virtual Boolean ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term))
            {
                return true;
            }

            return false;
        }

        private bool TermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewedForCurrentDocument(term))
            {
                return true;
            }
            return false;
        }

        protected Boolean TermWasReviewedForCurrentDocument(GroupWordsIQ groupWord)
        {
            var groupWordsList = Common.GetCachedReferencesMappedKeyWordReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(groupWord, groupWordsList);
        }

        /// <summary>
        /// Virtual hook: returning true makes an incremental load drop the parent. The nested
        /// subclass inverts this test.
        /// </summary>
        protected virtual Boolean ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (TermWasIgnored(parentNew))
            {
                return true;
            }

            return false;
        }

        private bool TermWasIgnored(GroupWordsIQ groupWord)
        {
            // The per-user check compares the text after invalid XML characters are removed and it
            // is trimmed, under the fixed list key. The per-document check uses the group itself.
            string trimmedText = Common.RemoveInvalidXmlChars(groupWord.TextAll).Trim();
            if (TermWasIgnoredForCurrentDocument(groupWord)
                || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, trimmedText, "IGNORED_DEFINITION_REFERENCES_LIST"))
            {
                return true;
            }

            return false;
        }

        protected Boolean TermWasIgnoredForCurrentDocument(GroupWordsIQ groupWord)
        {
            var groupWordsList = Common.GetCachedReferencesMappedKeyWordIgnoredErrorList(DataObjectIQ);

            return Common.TermExistInIgnoredList(groupWord, groupWordsList);
        }

        protected virtual Dictionary<int, Dictionary<String, Object[]>> GetMenuCommands()
        {

            // Key 0 holds a caption-to-pair map, and each pair is [action, can-execute check].
            Dictionary<int, Dictionary<String, Object[]>> dictionary = new Dictionary<int, Dictionary<String, Object[]>>();

            var dictionaryChildMenu = new Dictionary<String, Object[]>();

            // When the disable file exists, the ignore entry is left out entirely rather than
            // shown as disabled.
            if (!Common.DisableDocumentIgnoreFileExists())
            {
                dictionaryChildMenu.Add(Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(Ignore), 
                                                                              new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument) });
            }

            dictionaryChildMenu.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.ReviewParentOnly),
                                                              new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument) });

            dictionaryChildMenu.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed),
                                                                  new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument) });

            dictionary.Add(0, dictionaryChildMenu);

            return dictionary;
        }

        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            // Here because for the first release of IQ Review Quality, we want to remove anything reviewed if it is ignored
            MarkAsNotReviewed(groupWordsIQ);

            // The unreview result is discarded; the value returned is the ignore handler's result.
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }

        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            // Acts on the parent only, using the cached per-document review list.
            return _documentReviewHandler.NotReviewParentOnly(groupWordsIQ, Common.GetCachedReferencesMappedKeyWordReviewedTermList(DataObjectIQ), true);
        }

        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            // Always enabled; whether the command is offered at all is decided in GetMenuCommands.
            return true;
            
        }
        #endregion IFilter
    }

    #region Create child
    namespace IgnoredTerms.ReferencesMappedKeyWord
    {
        /// <summary>
        /// Reuses the whole loading pipeline, but its inverted ignore test makes an incremental
        /// load keep only parents found in the per-document ignore list. The per-user list is not
        /// consulted, and its Id is this type's name.
        /// </summary>
        public class ReferencesMappedKeyWordIgnoredTermsForDocument : Symenex.Filters.ReferencesMappedKeyWord
        {
            protected override bool ParentTermWasIgnored(GroupWordsIQ parent)
            {
                // For example, a parent absent from the document ignore list returns true and is
                // dropped, while an ignored parent returns false and is shown.
                if (!TermWasIgnoredForCurrentDocument(parent))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Replaces the ignore and review commands with a single restore command.
            /// </summary>
            protected override Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
            {
                Dictionary<int, Dictionary<String, Object[]>> dictionary = new Dictionary<int, Dictionary<String, Object[]>>();

                var dictionaryChildMenu = new Dictionary<String, Object[]>();

                dictionaryChildMenu.Add(Resources.RESTORE_FROM_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(RestoreFromCurrentDocument), 
                                                                              new Function_Bool_1P_GroupWordsIQ(CanExecuteRestoreFromCurrentDocument) });

                dictionary.Add(0, dictionaryChildMenu);

                return dictionary;
            }

            private bool RestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
            {
                // Deleting the entry from the cached ignore list means the next incremental load
                // of the base filter shows the hit again, while this view drops it immediately.
                var ignoredList = Common.GetCachedReferencesMappedKeyWordIgnoredErrorList(DataObjectIQ);
                ignoredList.Delete(groupWordsIQ);
                groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
                // Always returns true, whatever the delete, removal and refresh calls do.
                Common.RefreshView(groupWordsIQ, false);

                return true;
            }

            private bool CanExecuteRestoreFromCurrentDocument(GroupWordsIQ groupWordsIQ)
            {
                // Uses the same disable-file check that hides the ignore command in the base
                // filter.
                return !Common.DisableDocumentIgnoreFileExists();
            }
        }
    }
    #endregion
}
