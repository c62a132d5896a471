/*
 * Reports defined terms that are used in the document before the paragraph that defines them. Each
 * earlier use becomes a child under a parent built from the first definition with that text.
 * Process copies the shared DataObjectIQ, dispatcher and document into the ignore and review
 * helpers, and has Common build and cache the per-document ignored and reviewed lists. It then
 * rebuilds an in-memory cache result holding every reportable use, prunes stale ignores and
 * reviews, and reloads the visible DataResult without ignored items. Context menu commands ignore
 * an item for the current document, mark it reviewed or not, or add a parent term to a custom list
 * kept in memory and in the user storage file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.IgnoredItem;
using Symenex.Filters.Properties;
using Symenex.Filters.IgnoredTerms;
using System.Windows.Threading;
using System.Collections; 

using System.IO;

namespace Symenex.Filters
{
    /// <summary>
    /// Runs once per single document. Process fills the run state held in the properties below
    /// before loading; CreateDataResult also reads DataObjectIQ.
    /// </summary>
    public class TermsDefinedAfterUsed : IFilter
    {
        #region Members

        /// <summary>
        /// Ignore handler for the current document. It and the review handler are both built from
        /// the single factory in _ignoredErrorFactory.
        /// </summary>
        private readonly TermIgnoreHandler _documentIgnoreHandler;
        /// <summary>
        /// Shared by both handlers. CacheDataResult hands it each newly built cache result.
        /// </summary>
        private readonly IgnoredTermFactory _ignoredErrorFactory;
        /// <summary>
        /// A separate instance from the one for reviewed terms, though both are RemoveInvalidItems
        /// bound to this filter. Process gives each one the current DataObjectIQ and dispatcher.
        /// </summary>
        private readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        private readonly TermReviewHandler _documentReviewHandler;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;

        #endregion //Members

        #region IFilter Implementation

        /// <summary>
        /// Assigned by Process, but CreateDataResult also reads it. It has to be set before
        /// CreateDataResult is called, or that call throws on a null reference.
        /// </summary>
        public DataObjectIQ DataObjectIQ
        {
            get;
            set;
        }

        /// <summary>
        /// Never assigned in this class. Process copies whatever it holds at that moment into both
        /// handlers, so it must be set beforehand.
        /// </summary>
        public object Document
        {
            get;
            set;
        }

        public Dispatcher Dispatcher
        {
            get;
            set;
        }

        /// <summary>
        /// The result built with loadAll true, holding every reportable use regardless of ignore or
        /// review state. It is replaced and disposed only in CacheDataResult.
        /// </summary>
        public DataResult CachedDataResult
        {
            get;
            set;
        }

        /// <summary>
        /// The class name. Results therefore use the key TermsDefinedAfterUsed, and the cache uses
        /// TermsDefinedAfterUsedCache.
        /// </summary>
        public string Id
        {
            get
            {
                return GetType().Name;
            }
        }

        /// <summary>
        /// Names of the preprocessors this filter declares it needs. A new array is returned on
        /// every read.
        /// </summary>
        public string[] PreProcessors
        {
            get
            {
                return new string[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP" };
            }
        }

        public eRunScope RunScope
        {
            get
            {
                return eRunScope.ProcessRunSingleDocument;
            }
        }
        
        #endregion //IFilter Implementation

        /// <summary>
        /// Both handlers share one factory. Each gets its own RemoveInvalidItems instance, so
        /// ignored and reviewed lists are pruned separately.
        /// </summary>
        public TermsDefinedAfterUsed()
        {
            //ignore
            _ignoredErrorFactory = new IgnoredTermFactory(this);
            _documentIgnoreHandler = new TermIgnoreHandler(_ignoredErrorFactory);
            _removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);

            //review
            _documentReviewHandler = new TermReviewHandler(_ignoredErrorFactory);
            _removeInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);
        }

        #region IFilter Methods

        /// <summary>
        /// Create the datResult and pass all the basic to it 
        /// 
        /// </summary>
        /// <param name="stringCaption"></param>
        /// <param name="dispatcher"></param>
        /// <returns></returns>
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            // Creates an empty result for this filter and stores the caption under Id in
            // DataDescriptions, replacing any earlier caption. The header therefore comes from the
            // latest call.
            DataResult dataResult = new DataResult(Id, dispatcher);

            dataResult.RemoveChildless = true;

            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }

            // The header is read back from DataDescriptions, so it reflects the caption just
            // stored.
            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);
            dataResult.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();
            // Context menu commands for parents and children are attached here; see
            // GetMenuCommands.
            dataResult.DataDelegates = GetMenuCommands();

            return dataResult;
        }
        
        /// <summary>
        /// Process data that must be loaded first 
        /// Process which is ignored
        /// 
        /// Run process if didn't run last time
        /// And then load results into datResult
        /// </summary>
        /// <param name="dataResult"></param>
        /// <param name="documentIQ"></param>
        /// <param name="dataObjectIQ"></param>
        /// <param name="dispatcher"></param>
        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            // Order matters here. The handlers and removers need the current DataObjectIQ,
            // document and dispatcher before Common builds the cached ignored and reviewed lists
            // with them.
            this.DataObjectIQ = dataObjectIQ;
            this.Dispatcher = dispatcher;
            
            _documentIgnoreHandler.DocumentIQ = documentIQ;
            _documentIgnoreHandler.DataObjectIQ = dataObjectIQ;
            _documentIgnoreHandler.Document = this.Document;
            _documentIgnoreHandler.Dispatcher = dispatcher;
            _removeInvalidIgnoredErrorsAndMapToLive.DataObjectIQ = dataObjectIQ;
            _removeInvalidIgnoredErrorsAndMapToLive.Dispatcher = dispatcher;

            _documentReviewHandler.DocumentIQ = documentIQ;
            _documentReviewHandler.DataObjectIQ = dataObjectIQ;
            _documentReviewHandler.Document = this.Document;
            _documentReviewHandler.Dispatcher = dispatcher;
            _removeInvalidReviewedTermsAndMapToLive.DataObjectIQ = dataObjectIQ;
            _removeInvalidReviewedTermsAndMapToLive.Dispatcher = dispatcher;

            // The ignored list is built before the reviewed list. The ignore and review checks
            // read both back through Common during loading.
            Common.CreateAndCacheTermsDefinedAfterUsedDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheTermsDefinedAfterUsedDocumentReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);

            // The cache is rebuilt with everything loaded before stale ignores and reviews are
            // removed. The visible result is then loaded with loadAll false, so ignored parents
            // and children are left out.
            CacheDataResult(dispatcher);
            RemoveInvalidIgnoresAndReviews();
            
            // Loading sits between a reset and a release of the ExistsInCurrentResults flags.
            // PopulateResult marks parents and repeated children as existing in this run, so the
            // release step acts on entries that were not marked again.
            dataResult.RunReset_ExistsInCurrentResults(null);
            LoadResults(dataResult, false);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        /// <summary>
        /// Overridable. The ignored list is pruned before the reviewed list.
        /// </summary>
        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            _removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            _removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive(); 
        }

        /// <summary>
        /// Create a cache in memory of the results 
        /// To be able to find which errors have been ignored and reviewed even though this has not been stored in the storage.
        /// It cannot be stored in the storage, since if is we want to refresh the storage with those errors might get removed
        /// by for example changing the filter behavior.
        /// </summary>
        /// <param name="dispatcher"></param>
        protected void CacheDataResult(Dispatcher dispatcher)
        {
            // When the view is only being refreshed after an ignore or review, the previous cache
            // is kept. The cache then reflects the last full run rather than the user's latest
            // marks.
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                if (CachedDataResult != null)
                {
                    // The old cache is disposed before being replaced.
                    CachedDataResult.Dispose();
                }

                CachedDataResult = new DataResult(Id + "Cache", dispatcher);

                LoadResults(CachedDataResult, true);
                // The factory is pointed at the new cache so ignore and review entries can be
                // matched against it.
                _ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }
 
        /// <summary>
        /// Load the results into datResult
        /// </summary>
        /// <param name="loadAll">if true - all the terms wether they have been ignored or reviewed on this document will be loaded, else they will not</param>
       public void LoadResults(DataResult dataResult, bool loadAll)
        {
            // Each run value is cast directly, so a missing or differently typed entry throws
            // here.
            int intMaxLengthDescription = (int)DataObjectIQ.GetRunData("rd_intMaxLengthDescription");
            
            //exclude toc paragraph instances
            Dictionary<int, bool> dictionaryAutomaticTocParagraphs = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toc_paragraphs");
            Dictionary<int, bool> dictionaryTableOfAuthoritiesParagraphs = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toa_paragraphs");
            Dictionary<int, bool> definitionTermsParagraphs = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_definitionTermsParagraphs");
            // The TOC, table of authorities and definition paragraph keys are merged into one
            // exclusion set, so no use inside any of those paragraphs is reported. The definition
            // paragraphs are also passed on separately for the check on the definition itself.
            Dictionary<int, bool> paragraphsExcluded = new Dictionary<int, bool>();
            ProcessHelpers.LoadExclusions(paragraphsExcluded, dictionaryAutomaticTocParagraphs);
            ProcessHelpers.LoadExclusions(paragraphsExcluded, dictionaryTableOfAuthoritiesParagraphs);
            ProcessHelpers.LoadExclusions(paragraphsExcluded, definitionTermsParagraphs);

            LoadResultsTermUsedBeforeDefinition(dataResult, loadAll, DataObjectIQ.GetRunDescriptions(eDescriptionType.Terms), paragraphsExcluded, definitionTermsParagraphs, intMaxLengthDescription);
        }

        /// <summary>
        /// Create parents and children and populate the datResult
        /// </summary>
        /// <param name="loadAll">if true - all the terms wether they have been ignored or reviewed on this document will be loaded, else they will not</param>
       public void LoadResultsTermUsedBeforeDefinition(DataResult dataResult, bool loadAll, List<DescriptionIQ> descriptionsIQ, Dictionary<int, bool> paragraphsExcluded, Dictionary<int, bool> defParagraphs, int intMaxLengthDescription)
        {
            //create a list of parents
            Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> dictionaryAllInstances = new Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>>();

            // Collects each term key with its uses from unlinked Terms descriptions. When the same
            // key appears in several descriptions, the first one with at least one use wins; keys
            // typed TermsDefinitionsTerm or with no uses are skipped.
            for (int currentDescriptionIQ = 0; currentDescriptionIQ < descriptionsIQ.Count; currentDescriptionIQ++)
            {
                if (descriptionsIQ[currentDescriptionIQ].DescriptionType == eDescriptionType.Terms && !descriptionsIQ[currentDescriptionIQ].Linked)
                {
                    foreach (KeyValuePair<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> current in descriptionsIQ[currentDescriptionIQ].Instances)
                    {
                        if (!dictionaryAllInstances.ContainsKey(current.Key))
                        {
                            if (current.Value.Count > 0 && current.Key.Type != eGroupWordsIQType.TermsDefinitionsTerm)
                            {
                                dictionaryAllInstances.Add(current.Key, current.Value);
                            }
                        }
                    }
                }
            }
            
            //load the results into dataResult
            LoadResultsTermUsedBeforeDefinition(dataResult, loadAll, dictionaryAllInstances, paragraphsExcluded, defParagraphs);
        }
            
        #endregion

        #region TermsUsedBeforeDefinition


        private void LoadResultsTermUsedBeforeDefinition(DataResult dataResult, bool loadAll, Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> dictionaryAllInstances, Dictionary<int, bool> paragraphsExcluded, Dictionary<int, bool> defParagraphs)
        {
            // Sorting by document position means that, among definitions sharing the same text,
            // only the earliest becomes a parent. Example: if Lease is defined in paragraph 4 and
            // again in paragraph 12, the paragraph 12 key is skipped at the text check below, and
            // its uses are not examined.
            List<GroupWordsIQ> listTermsDefinitions = dictionaryAllInstances.Keys.ToList<GroupWordsIQ>();
            listTermsDefinitions.Sort(DocumentIQ.GetComparisonGroupPosition());

            // Keyed by exact definition text, so two definitions differing only in case both
            // become parents. The character map read next comes from the Compare side filter and
            // throws if that entry is absent.
            Hashtable hashtableProcessedTermsDefinitions = new Hashtable();

            //get the charaters to exclude from comparison (like softhyphens, nonbreaking hyphens, spaces precending and/or following (-)
            Hashtable hashtableCharactersMap = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.Compare]["CharacterMap"][eSideFilterTriggersCollectionType.CharactersTranslated];

            // Reused for every parent and cleared after each one, so it only holds the children of
            // the current definition.
            List<GroupWordsIQ> childrenList = new List<GroupWordsIQ>();

            for (int currentTermDefinition = 0; currentTermDefinition < listTermsDefinitions.Count; currentTermDefinition++)
            {
                GroupWordsIQ termDefinition = listTermsDefinitions[currentTermDefinition];
                string termDefinitionText = termDefinition.Text;

                if (!hashtableProcessedTermsDefinitions.ContainsKey(termDefinitionText))
                {
                    hashtableProcessedTermsDefinitions.Add(termDefinitionText, termDefinitionText);
                    // The parent is built before any use is checked, so it has to be disposed
                    // below if no use qualifies.
                    GroupWordsIQ parent = CreateParent(termDefinition, hashtableCharactersMap);

                    foreach (KeyValuePair<GroupWordsIQ, GroupWordsIQ> instanceOfTermDictionaryEntry in dictionaryAllInstances[termDefinition])
                    {
                        // A use becomes a child only if all of these hold: its paragraph is not
                        // excluded, its paragraph comes before the definition's paragraph, the
                        // definition does not sit in a definition paragraph, and its first word is
                        // not in Title Case. Uses with no words skip the Title Case test.
                        GroupWordsIQ instanceOfTerm = instanceOfTermDictionaryEntry.Value;

                        //exclude parabraphs like automatic tocs and table of authorities instances
                        //must be before the term definitions 
                        if (!paragraphsExcluded.ContainsKey(instanceOfTerm.PositionStart.SentencePosition.ParagraphPosition.ParagraphPositionHash))
                        {
                            // The comparison is on paragraphs, so a use earlier in the same
                            // paragraph as the definition fails it and is not reported.
                            if (instanceOfTerm.PositionStart.SentencePosition.ParagraphPosition < termDefinition.PositionStart.SentencePosition.ParagraphPosition)
                            {    
                                //ignore also the instance which is placed at the terms defined section,
                                //it should never be reported as used before def
                                if (!defParagraphs.ContainsKey(termDefinition.PositionStart.SentencePosition.ParagraphPosition.ParagraphPositionHash))
                                {
                                    //exclude instances which start with words which are in Title Case 
                                    //since those instances will be at the Table Of Instances section
                                    if (instanceOfTerm.Words == null || instanceOfTerm.Words.Count <= 0 || !WordIQ.CheckIfWordInTitle("PreProcessor TermsDefinedAfterUsed", 1, instanceOfTerm.Words[0], "LoadResultsTermUsedBeforeDefinition", "LoadResultsTermUsedBeforeDefinition"))
                                    {
                                        // With loadAll true, as when building the cache, both
                                        // ignore checks are bypassed. Otherwise an ignored parent
                                        // stops any children being created for it.
                                        if (loadAll || !ParentTermWasIgnored(parent))
                                        {
                                            GroupWordsIQ child = CreateChild(instanceOfTerm, parent);

                                            // A child can also be ignored on its own, either per
                                            // document or through the custom list.
                                            if (loadAll || !ChildTermWasIgnored(child, parent))
                                            {
                                                // Contains relies on GroupWordsIQ equality. A child
                                                // equal to one already collected is disposed rather
                                                // than added twice.
                                                if (!childrenList.Contains(child))
                                                {
                                                    childrenList.Add(child);
                                                }
                                                else
                                                {
                                                    child.Dispose();
                                                    child = null;
                                                }
                                            }
                                            else
                                            {
                                                //null the temporary child, which will otherwise become a result with the delegate add to list
                                                child.Dispose();
                                                child = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Parents with no qualifying uses never reach the result and are disposed.
                    if (childrenList.Count > 0)
                    {
                        PopulateResult(parent, childrenList, dataResult);
                    }
                    else
                    {   
                        parent.Dispose();
                    }

                    parent = null;
                    childrenList.Clear();
                }
            }
        }

        /// <summary>
        /// The definition text serves as both of the constructor's text arguments. Extended texts
        /// are built only when the definition has symbols, as two separate objects with all spaces
        /// and hyphens preserved. The character map is attached only in that case.
        /// </summary>
        private GroupWordsIQ CreateParent(GroupWordsIQ termDefinition, Hashtable hashtableCharactersMap)
        {
            StringBuilder stringBuilderGroupedWords = new StringBuilder();
            stringBuilderGroupedWords.Append(termDefinition.Text);

            TextExtendedIQ textExtended = null;
            TextExtendedIQ textAllExtended = null;

            if (termDefinition.HasSymbols)
            {
                textExtended = new TextExtendedIQ(termDefinition.RunsWordML, eCompareTypeSpacesHyphenes.PreserveAll);
                textAllExtended = new TextExtendedIQ(termDefinition.RunsWordML, eCompareTypeSpacesHyphenes.PreserveAll);
            }

            GroupWordsIQ groupWordsIQ = new GroupWordsIQ(stringBuilderGroupedWords.ToString(), stringBuilderGroupedWords.ToString(), Dispatcher)
            {
                TextExtended = textExtended,
                TextAllExtended = textAllExtended,
                CharacterTranslation = (textExtended == null ? null : hashtableCharactersMap)
            };
            
            // The definition's words are copied in under the parent type
            // TermsUsedBeforeDefinitionTermDefinition.
            groupWordsIQ.AddWords(termDefinition.Words, eGroupWordsIQType.TermsUsedBeforeDefinitionTermDefinition);
            
            return groupWordsIQ;
        }

        private GroupWordsIQ CreateChild(GroupWordsIQ instanceOfTerm, GroupWordsIQ parent)
        {
            // The child takes the use's words and is linked to its parent. It is not added to the
            // parent's Children until PopulateResult.
            GroupWordsIQ groupWordsIQ = new GroupWordsIQ(instanceOfTerm.Words, eGroupWordsIQType.TermsUsedBeforeDefinitionTerm, Dispatcher)
            {
                Parent = parent
            };

            return groupWordsIQ;
        }

        private void PopulateResult(GroupWordsIQ parent, IEnumerable<GroupWordsIQ> children, DataResult dataResult)
        {
            // The parent is passed by ref, so the result can substitute another parent object. The
            // Children checks below run against whichever object comes back.
            dataResult.AddGroupWordsIQ(ref parent);

            foreach (GroupWordsIQ child in children)
            {
                // A new child is added and given its reviewed flag. An equal child already present
                // is flagged as existing in this run, and the new copy is disposed.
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
            
           // A parent counts as present only while it has children, and its reviewed state is then
           // derived from them.
           parent.ExistsInCurrentResult = parent.Children.Count == 0 ? false : true;
           parent.SetReviewedByChildren();
        }

        /// <summary>
        /// Looks the child up in the cached per-document reviewed list.
        /// </summary>
        private bool TermWasReviewedForCurrentDocument(GroupWordsIQ child)
        {
            IgnoredTermList cachedTermsDefinedAfterUsedReviewedTermList = Common.GetCachedTermsDefinedAfterUsedReviewedTermList(this.DataObjectIQ);

            return Common.TermExistInIgnoredList(child, cachedTermsDefinedAfterUsedReviewedTermList);
        }

        #region virtual functions

        /// <summary>
        /// Overridable hooks for the review and ignore tests used while loading.
        /// </summary>
        protected virtual bool ChildTermWasReviewed(GroupWordsIQ child, GroupWordsIQ parent)
        {
            return TermWasReviewedForCurrentDocument(child);
        }

        protected virtual bool ParentTermWasIgnored(GroupWordsIQ term)
        {
            if (TermWasIgnored(term))
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// A child is ignored if it is in the cached per-document ignored list, or if its TextAll
        /// is in the user's IGNORED_TERMS_DEFINED_AFTER_USED_LIST custom list.
        /// </summary>
        protected virtual bool ChildTermWasIgnored(GroupWordsIQ child, GroupWordsIQ parent)
        {
            //ignored
            if (TermWasIgnoredForCurrentDocument(child) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, child.TextAll, "IGNORED_TERMS_DEFINED_AFTER_USED_LIST"))
            {
                return true;
            }


            return false;

        }
     

        #endregion //virtual functions

        /// <summary>
        /// Check if the cached ignored errors list holds an item whose parent term matches the passed parent
        /// </summary>
        /// <param name="parent"></param>
        protected bool ThereAreIgnoredInstancesWithSameParent(GroupWordsIQ parent)
        {
            // Stored parent terms are compared as text against the decimal form of the 64-bit hash
            // of the current parent's trimmed TextAll. Returns true on the first match and false
            // when the list is empty or nothing matches.
            IgnoredTermList cachedTermsDefinedAfterUsedIgnoredErrorList = Common.GetCachedTermsDefinedAfterUsedIgnoredErrorList(this.DataObjectIQ);

            foreach (IgnoredItem ignoredItemLoaded in cachedTermsDefinedAfterUsedIgnoredErrorList.IgnoredItems)
            {
                IgnoredTerm ignoredTermLoaded = ignoredItemLoaded as IgnoredTerm;

                string parentTextCurrentText = parent.TextAll.Trim();
                string parentTextLoadedText = ignoredTermLoaded.ParentTerm.Text;

                if (string.CompareOrdinal(parentTextCurrentText.GetHashCode64().ToString(), parentTextLoadedText) == 0)
                {
                    return true;
                }
            }

            return false;
        }
    
        /// <summary>
        /// Parents have no Parent, so they are looked up in the document list by their TextAll
        /// string; other terms are looked up as objects. Both paths also check the user's custom
        /// list by TextAll.
        /// </summary>
        private bool TermWasIgnored(GroupWordsIQ term)
        {
            if (term.Parent == null)
            {
                string parentTextCurrentText = term.TextAll;


                return TermWasIgnoredForCurrentDocument(parentTextCurrentText) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, term.TextAll, "IGNORED_TERMS_DEFINED_AFTER_USED_LIST");
            }


            return TermWasIgnoredForCurrentDocument(term) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, term.TextAll, "IGNORED_TERMS_DEFINED_AFTER_USED_LIST");
        }

        /// <summary>
        /// Check if the passed parameter (term) exists in cached ignored errors list
        /// </summary>
        /// <param name="term">the text of the term</param>
        /// <returns></returns>
        protected bool TermWasIgnoredForCurrentDocument(string term)
        {

            // Text-based lookup in the cached per-document ignored list, used here for parents.
            IgnoredTermList cachedTermsDefinedAfterUsedIgnoredErrorList = Common.GetCachedTermsDefinedAfterUsedIgnoredErrorList(this.DataObjectIQ);
            
            return Common.TermExistInIgnoredList(term, cachedTermsDefinedAfterUsedIgnoredErrorList);
        }

        /// <summary>
        /// Check if the passed parameter (term) exists in cached ignored errors list
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        private bool TermWasIgnoredForCurrentDocument(GroupWordsIQ child)
        {

            // Object-based lookup in the same cached ignored list, used for children and any term
            // that has a parent.
            IgnoredTermList cachedTermsDefinedAfterUsedIgnoredErrorList = Common.GetCachedTermsDefinedAfterUsedIgnoredErrorList(this.DataObjectIQ);

            return Common.TermExistInIgnoredList(child, cachedTermsDefinedAfterUsedIgnoredErrorList);
        }

        #endregion //TermsUsedBeforeDefinition

        #region ContextMenu Delegates and Additions

        /// <summary>
        /// Returns the same four commands for level 0 (parents) and level 1 (children), each as an
        /// execute delegate followed by a can-execute delegate. The ignore-for-document command is
        /// left out of both levels when Common reports that the disable file exists.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> dictionaryGuiLevel2_Commands = new Dictionary<int, Dictionary<string, object[]>>();

            Dictionary<string, object[]> dictionaryCommands = new Dictionary<string, object[]>();
            
            if (!Common.DisableDocumentIgnoreFileExists())
            {
                dictionaryCommands.Add(Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(this.Ignore), new Function_Bool_1P_GroupWordsIQ(this.CanExecuteIgnoreForCurrentDocument) });
            }

            dictionaryCommands.Add(Resources.ADD_TO_CUSTOM_LIST, new object[] { new Function_Bool_1P_GroupWordsIQ(this.AddToTheCustomList), new Function_Bool_1P_GroupWordsIQ(this.CanExecuteAddToTheCustomList) });
            dictionaryCommands.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.Review), new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.CanExecuteReviewForCurrentDocument) });
            dictionaryCommands.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(this.MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.CanExecuteUnReviewForCurrentDocument) });


            dictionaryGuiLevel2_Commands.Add(0, dictionaryCommands);

            /*The next level needs a new dictionary (cannot refer to the same object)*/
            dictionaryCommands = new Dictionary<string, object[]>();

            if (!Common.DisableDocumentIgnoreFileExists())
            {
                dictionaryCommands.Add(Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(this.Ignore), new Function_Bool_1P_GroupWordsIQ(this.CanExecuteIgnoreForCurrentDocument) });
            }

            dictionaryCommands.Add(Resources.ADD_TO_CUSTOM_LIST, new object[] { new Function_Bool_1P_GroupWordsIQ(this.AddToTheCustomList), new Function_Bool_1P_GroupWordsIQ(this.CanExecuteAddToTheCustomList) });
            dictionaryCommands.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.Review), new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.CanExecuteReviewForCurrentDocument) });
            dictionaryCommands.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(this.MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.CanExecuteUnReviewForCurrentDocument) });

            dictionaryGuiLevel2_Commands.Add(1, dictionaryCommands);


            return dictionaryGuiLevel2_Commands;
        }

        /// <summary>
        /// Ignoring first clears any reviewed mark, so an item is not both ignored and reviewed.
        /// </summary>
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);

            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }

        /// <summary>
        /// Removes the item from the cached reviewed list through the review handler. It is also
        /// called before ignoring and before adding to the custom list.
        /// </summary>
        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            return _documentReviewHandler.NotReview(groupWordsIQ, Common.GetCachedTermsDefinedAfterUsedReviewedTermList(DataObjectIQ), false);
        }

        /// <summary>
        /// Always enabled. Availability depends only on whether GetMenuCommands offers the command.
        /// </summary>
        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }

        /// <summary>
        /// Add the selected item (if it is not already there) to the IGNORED_TERMS_DEFINED_AFTER_USED_LIST side filter in DataObjectIQ and in the user storage file
        /// </summary>
        /// <param name="groupWordsIQ"></param>
        public bool AddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            // Like Ignore, it first clears the reviewed mark. The nested side filter dictionaries
            // are created on demand, then TextAll is added case-sensitively to the in-memory list,
            // written to the storage file, and the item is removed from its level. Returns false
            // when the text was already listed; the view is refreshed either way.
            MarkAsNotReviewed(groupWordsIQ);

            bool add = true;

            if (!DataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.TermsDefinedAfterUsed))
            {
                DataObjectIQ.SideFiltersRun.Add(eSideFilterType.TermsDefinedAfterUsed, new Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>());
            }

            if (!DataObjectIQ.SideFiltersRun[eSideFilterType.TermsDefinedAfterUsed].ContainsKey("IGNORED_TERMS_DEFINED_AFTER_USED_LIST"))
            {
                DataObjectIQ.SideFiltersRun[eSideFilterType.TermsDefinedAfterUsed].Add("IGNORED_TERMS_DEFINED_AFTER_USED_LIST", new Dictionary<eSideFilterTriggersCollectionType, object>());
            }

            if (!DataObjectIQ.SideFiltersRun[eSideFilterType.TermsDefinedAfterUsed]["IGNORED_TERMS_DEFINED_AFTER_USED_LIST"].ContainsKey(eSideFilterTriggersCollectionType.CaseSensitiveEqualityPlain))
            {
                DataObjectIQ.SideFiltersRun[eSideFilterType.TermsDefinedAfterUsed]["IGNORED_TERMS_DEFINED_AFTER_USED_LIST"].Add(eSideFilterTriggersCollectionType.CaseSensitiveEqualityPlain, new Hashtable());
            }

            Hashtable hashtableExceptions = (Hashtable)DataObjectIQ.SideFiltersRun[eSideFilterType.TermsDefinedAfterUsed]["IGNORED_TERMS_DEFINED_AFTER_USED_LIST"][eSideFilterTriggersCollectionType.CaseSensitiveEqualityPlain];

            if (!hashtableExceptions.ContainsKey(groupWordsIQ.TextAll))
            {
                hashtableExceptions.Add(groupWordsIQ.TextAll, new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty} );

                //Must be done here since we also must update the storage file and not only the memory 
                InsertSideTrigger(eSideFilterType.TermsDefinedAfterUsed.ToString(), "IGNORED_TERMS_DEFINED_AFTER_USED_LIST", eSideFilterTriggersCollectionType.CaseSensitiveEqualityPlain.ToString(), groupWordsIQ.TextAll);
                
              
                // Only a newly listed term is removed from the result; a term already listed stays
                // where it is.
                groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            }
            else
            {
                add = false;
            }

            Common.RefreshView(groupWordsIQ, false);

            return add;
        }

        /// <summary>
        /// Only level 0 items, the parents, can be added to the custom list. Children get the
        /// command disabled.
        /// </summary>
        private bool CanExecuteAddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            bool enabled = false;
            
            int level = groupWordsIQ.LevelDeep;

            if (level == 0)
            {
                enabled = true;
            }

            return enabled;
        }

        /// <summary>
        /// Insert a sidefilter trigger into a sidefilterXML storage file
        /// </summary>
        /// <param name="stringType">the sidefilter type</param>
        /// <param name="stringTag">the sidefilter tag</param>
        /// <param name="stringTriggerCollectionType">the sidefilter trigger collection type</param>
        /// <param name="stringTriggerText">the sidefilter trigger text</param>
        private static void InsertSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            // Nothing is written when the user storage file does not exist. Otherwise the file is
            // read, a row is added only if no row has the same type, tag, collection type and
            // trigger text in T0, and the whole file is rewritten.
            using (TermDefinitionStorage termDefinitionStorage = new TermDefinitionStorage())
            {
                FileInfo termsStorageFile = TermDefinitionStorage.USER_DATA_STORAGE_FILE;

                if (termsStorageFile.Exists)
                {
                    termDefinitionStorage.ReadXml(termsStorageFile.FullName);

                    // Single quotes in the trigger text are doubled so it stays a valid literal
                    // inside the DataTable Select filter; for example, Lessee's Notice becomes
                    // Lessee''s Notice.
                    if (termDefinitionStorage.SideFilter.Select(string.Format("FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND T0 = '{3}'", stringType, stringTag, stringTriggerCollectionType, stringTriggerText.Replace("'", "''"))).Length == 0)
                    {
                        // The new row gets a fresh Guid, the four identifying values, and empty
                        // strings for the remaining columns.
                        termDefinitionStorage.SideFilter.AddSideFilterRow(Guid.NewGuid(), stringType, stringTag, stringTriggerCollectionType, stringTriggerText, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

                        termDefinitionStorage.WriteXml(termsStorageFile.FullName);
                    }
                }
            }
        }
        #endregion //ContextMenu Delegates and Additions
    }
}
