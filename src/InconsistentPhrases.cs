/*
 * Finds inconsistent phrases and rebuilds them for display from a cached three-level result:
 * parent phrase groups, their child variants and, under each child, its occurrence entries.
 * Process stores the document context on this filter and its helpers, builds and caches the
 * per-document ignore and review lists, drops invalid entries and then loads results. LoadResults
 * copies each cached node into a new result, skipping ignored parents and children, sets review
 * flags on occurrences and rolls them up, then removes parents that have no children left. Ignore
 * and review commands are supplied per level through delegates that the result reads from
 * DataDelegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.IgnoredTerms.InconsistentPhrases;
using Symenex.Filters.Properties;
using Symenex.IQ.Build;
using System.Windows.Threading;
using Symenex.IQ.Extensions.IgnoredItem;

namespace Symenex.Filters
{
    public class InconsistentPhrases : IFilter
    {
        private readonly TermIgnoreHandler _documentIgnoreHandler;
        /// <summary>
        /// A single factory is shared by both handlers, and CacheDataResult hands it the cached
        /// result.
        /// </summary>
        private readonly IgnoredTermFactory _ignoredErrorFactory;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        private readonly InconsistentPhraseReviewHandler _documentReviewHandler;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;

        #region CtorMethods
        public InconsistentPhrases()
        {
            // The factory is built first because both handlers take it in their constructors; the
            // two removers receive this filter.
            _ignoredErrorFactory = new IgnoredTermFactory(this);
            _documentIgnoreHandler = new TermIgnoreHandler(_ignoredErrorFactory);
            _removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);

            _documentReviewHandler = new InconsistentPhraseReviewHandler(_ignoredErrorFactory);
            _removeInvalidReviewedTermsAndMapToLive = new RemoveInvalidInconsistentReviewedItems(this);
        }
        #endregion

        #region Properties
        public DocumentIQ DocumentIQ { get; set; }
        public DataObjectIQ DataObjectIQ { get; set; }
        public object Document { get; set; }
        public Dispatcher Dispatcher { get; set; }
        public DataResult CachedDataResult { get; set; }
        /// <summary>
        /// Taken from the runtime type, so a subclass gets its own Id for DataDescriptions and for
        /// the results it creates.
        /// </summary>
        public string Id
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// A new array is built on each read.
        /// </summary>
        public string[] PreProcessors
        {
            get { return new[] { "InconsistentPhrases" }; }
        }

        public eRunScope RunScope
        {
            get { return eRunScope.Selected; }
        } 
        #endregion

        #region IFilterMethods
        /// <summary>
        /// Caption registration is keyed by Id: the first call adds an entry and later calls
        /// overwrite it. The header comes from that table, and the menu delegates come from the
        /// virtual GetMenuCommands, so subclasses supply their own commands.
        /// </summary>
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            var dataResult = new DataResult(Id, dispatcher)
            {
                ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition(),
                RemoveChildless = true
            };
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }

            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);
            dataResult.DataDelegates = GetMenuCommands();

            return dataResult;
        }

        /// <summary>
        /// The context must be set on this filter and on every helper before the lists are built,
        /// because the list builders and removers read it.
        /// </summary>
        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            this.DocumentIQ = documentIQ;
            this.DataObjectIQ = dataObjectIQ;
            this.Dispatcher = dispatcher;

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

            // The ignore and review lists are built and cached first. The data result is cached
            // next, unless the run is a refresh after an ignore or review. Invalid entries are
            // then removed from both lists, and only after that are results loaded, with loadAll
            // false so ignores apply.
            Common.CreateAndCacheInconsistentPhrasesDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheInconsistentPhrasesDocumentReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);
            CacheDataResult(dispatcher);
            RemoveInvalidIgnoresAndReviews();

            LoadResults(dataResult, false);
        }

        /// <summary>
        /// Virtual so a subclass can change or skip this cleanup step.
        /// </summary>
        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            _removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            _removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();
        }

        /// <summary>
        /// When the view is refreshing because of an ignore or review, both the factory and this
        /// property keep the data result cached earlier, and the cached list is not fetched again.
        /// </summary>
        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                _ignoredErrorFactory.CachedDataResult = Common.GetCachedInconsistentPhrasesList(DataObjectIQ);
                CachedDataResult = Common.GetCachedInconsistentPhrasesList(DataObjectIQ);
            }
        }

        /// <summary>
        /// When loadAll is true, the whole cached tree is copied through PopulateResult and the
        /// method returns early, without the ignore checks, the childless-parent cleanup or the
        /// release step at the end.
        /// </summary>
        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            // The ExistsInCurrentResults flags are reset before loading, and the final release
            // step reads them.
            dataResult.RunReset_ExistsInCurrentResults(null);
            var cachedDataResult = Common.GetCachedInconsistentPhrasesList(DataObjectIQ);
            if (loadAll)
            {
                PopulateResult(cachedDataResult, dataResult);
                return;
            }
            // The side-filter character map under Filter, "CharacterMap", Ignore is attached to
            // every copied node as its CharacterTranslation.
            var characterMap = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.Filter]["CharacterMap"][eSideFilterTriggersCollectionType.Ignore];

            foreach(var cachedParent in cachedDataResult.Results.Keys.ToList())
            {
                // ParentTermWasIgnored is virtual, so the subclass's rule decides which parents
                // are skipped here.
                if (ParentTermWasIgnored(cachedParent))
                {
                    continue;
                }
                // Fresh nodes are built rather than reusing cached ones, so the cached tree is
                // left untouched. The extended texts, words and type are copied across.
                var parent = new GroupWordsIQ(cachedParent.Text, cachedParent.TextAll, Dispatcher)
                {
                    TextExtended = cachedParent.TextExtended,
                    TextAllExtended = cachedParent.TextAllExtended,
                    CharacterTranslation = characterMap
                };
                parent.AddWords(cachedParent.Words, cachedParent.Type);
                parent.RemoveResultChildrenCount = 0;
                dataResult.AddGroupWordsIQ(ref parent);

                // Children are attached to the entry that Results holds for this parent, not to
                // the local copy just added.
                var liveParent = dataResult.Results[parent];
                foreach(var cachedChild in cachedParent.Children.Keys.ToList())
                {
                    // The check receives the live parent, so the subclass can test the parent's
                    // text against the ignore list.
                    if (ChildTermWasIgnored(cachedChild, liveParent))
                    {
                        continue;
                    }
                    var child = new GroupWordsIQ(cachedChild.Text, cachedChild.TextAll, Dispatcher)
                    {
                        TextExtended = cachedChild.TextExtended,
                        TextAllExtended = cachedChild.TextAllExtended,
                        CharacterTranslation = characterMap
                    };
                    child.AddWords(cachedChild.Words, cachedChild.Type);
                    liveParent.AddGroupWordsIQ(child);

                    // Occurrence entries are copied from the cached child's ChildrenWatch without
                    // any ignore check.
                    foreach (var cachedDocument in cachedChild.ChildrenWatch)
                    {
                        var document = new GroupWordsIQ(cachedDocument.Text, cachedDocument.TextAll, Dispatcher)
                        {
                            TextExtended = cachedDocument.TextExtended,
                            TextAllExtended = cachedDocument.TextAllExtended,
                            CharacterTranslation = characterMap
                        };
                        document.AddWords(cachedDocument.Words, cachedDocument.Type);
                        child.AddGroupWordsIQ(document);
                    }

                    // A review flag is set on every occurrence, then SetReviewedByChildren runs on
                    // the child and afterwards on the parent. Because of this order, each level
                    // reads flags that are already final.
                    foreach (var document in child.ChildrenWatch)
                    {
                        document.IsReviewed = ChildTermWasReviewed(document, cachedChild);
                        document.DataResult = dataResult;
                    }
                    child.SetReviewedByChildren();
                }
                liveParent.SetReviewedByChildren();
                AdjustLevel(liveParent);
            }

            // Parents whose children were all skipped are removed here. The ExistsInCurrentResult
            // flags are then copied down to children and occurrences before the release step runs.
            Common.RemoveChildLessParent(dataResult, Dispatcher);
            SetExistsInCurrentResultToThatOfParent(dataResult);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        /// <summary>
        /// Copies the flag downward: each child takes its parent's value, and each occurrence then
        /// takes its child's value.
        /// </summary>
        void SetExistsInCurrentResultToThatOfParent(DataResult dataResult)
        {
            foreach (var parent in dataResult.Results.Keys.ToList())
            {
                foreach (var child in parent.Children.Keys.ToList())
                {
                    child.ExistsInCurrentResult = parent.ExistsInCurrentResult;
                    foreach (var document in child.Children.Keys.ToList())
                    {
                        document.ExistsInCurrentResult = child.ExistsInCurrentResult;
                    }
                }
            }
        }

        /// <summary>
        /// This is the load path with no filtering: it copies every parent, child and occurrence
        /// from the source into the target, sets review flags, rolls them up and adjusts levels.
        /// </summary>
        void PopulateResult(DataResult from, DataResult to)
        {
            var characterMap = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.Filter]["CharacterMap"][eSideFilterTriggersCollectionType.Ignore];

            foreach (var cachedParent in from.Results.Keys.ToList())
            {
                var parent = new GroupWordsIQ(cachedParent.Text, cachedParent.TextAll, Dispatcher)
                {
                    TextExtended = cachedParent.TextExtended,
                    TextAllExtended = cachedParent.TextAllExtended,
                    CharacterTranslation = characterMap
                };
                parent.AddWords(cachedParent.Words, cachedParent.Type);
                parent.RemoveResultChildrenCount = 0;
                to.AddGroupWordsIQ(ref parent);

                var liveParent = to.Results[parent];
                foreach (var cachedChild in cachedParent.Children.Keys.ToList())
                {
                    var child = new GroupWordsIQ(cachedChild.Text, cachedChild.TextAll, Dispatcher)
                    {
                        TextExtended = cachedChild.TextExtended,
                        TextAllExtended = cachedChild.TextAllExtended,
                        CharacterTranslation = characterMap
                    };
                    child.AddWords(cachedChild.Words, cachedChild.Type);
                    liveParent.AddGroupWordsIQ(child);

                    foreach (var cachedDocument in cachedChild.ChildrenWatch)
                    {
                        var document = new GroupWordsIQ(cachedDocument.Text, cachedDocument.TextAll, Dispatcher)
                        {
                            TextExtended = cachedDocument.TextExtended,
                            TextAllExtended = cachedDocument.TextAllExtended,
                            CharacterTranslation = characterMap
                        };
                        document.AddWords(cachedDocument.Words, cachedDocument.Type);
                        child.AddGroupWordsIQ(document);
                    }

                    foreach (var document in child.ChildrenWatch)
                    {
                        document.IsReviewed = ChildTermWasReviewed(document, cachedChild);
                        document.DataResult = to;
                    }
                    child.SetReviewedByChildren();
                }
                liveParent.SetReviewedByChildren();
                AdjustLevel(liveParent);
            }
        }

        /// <summary>
        /// Children are set to LevelDeep 1 and their children to 2. These values match the level
        /// keys 1 and 2 used by GetMenuCommands.
        /// </summary>
        private void AdjustLevel(GroupWordsIQ groupWordFamily)
        {
            foreach (var child in groupWordFamily.Children.Keys.ToList())
            {
                child.LevelDeep = 1;
                foreach (var grandChild in child.Children.Keys.ToList())
                {
                    grandChild.LevelDeep = 2;
                }
            }
        }

        protected virtual bool ParentTermWasIgnored(GroupWordsIQ term)
        {
            if (TermWasIgnored(term)) return true;
            return false;            
        }

        /// <summary>
        /// Compares the parent's TextAll, passed through GetHashCode64 and ToString, with each
        /// ignored item's ParentTerm.Text using an ordinal comparison, and returns at the first
        /// match.
        /// </summary>
        protected bool ThereAreIgnoredInstancesWithSameParent(GroupWordsIQ parent)
        {
            var cachedIgnoredErrorList = Common.GetCachedInconsistentPhrasesIgnoredErrorList(DataObjectIQ);
            foreach (IgnoredItem item in cachedIgnoredErrorList.IgnoredItems)
            {
                var ignoredTerm = item as IgnoredTerm;
                var itemTextHashCodeAsString = parent.TextAll.GetHashCode64().ToString();
                var itemParentTermText = ignoredTerm.ParentTerm.Text;
                if (String.CompareOrdinal(itemTextHashCodeAsString, itemParentTermText) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A root term (Parent null) is matched by its TextAll string; a nested term is matched by
        /// the GroupWordsIQ overload.
        /// </summary>
        private bool TermWasIgnored(GroupWordsIQ term)
        {
            if (term.Parent == null)
            {
                var text = term.TextAll;
                return TermWasIgnoredForCurrentDocument(text);
            }
            return TermWasIgnoredForCurrentDocument(term);
        }

        protected bool TermWasIgnoredForCurrentDocument(string term)
        {
            var cachedIgnoredErrorList = Common.GetCachedInconsistentPhrasesIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(term, cachedIgnoredErrorList);
        }

        private bool TermWasIgnoredForCurrentDocument(GroupWordsIQ child)
        {
            var cachedIgnoredErrorList = Common.GetCachedInconsistentPhrasesIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, cachedIgnoredErrorList);
        }

        protected virtual bool ChildTermWasIgnored(GroupWordsIQ child, GroupWordsIQ parent)
        {
            if (TermWasIgnoredForCurrentDocument(child)) return true;
            return false;
        }

        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term)) return true;
            return false;
        }

        bool TermWasReviewed(GroupWordsIQ term)
        {
            if(term.Parent == null)
            {
                var text = term.TextAll;
                return TermWasReviewedForCurrentDocument(text);
            }
            return TermWasReviewedForCurrentDocument(term);
        }

        /// <summary>
        /// Uses the same lookup as the ignore check, but runs it against the cached reviewed-term
        /// list.
        /// </summary>
        protected bool TermWasReviewedForCurrentDocument(string term)
        {
            var cachedReviewedTermlist = Common.GetCachedInconsistentPhrasesReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(term, cachedReviewedTermlist);
        }

        bool TermWasReviewedForCurrentDocument(GroupWordsIQ child)
        {
            var cachedReviewedTermList = Common.GetCachedInconsistentPhrasesReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, cachedReviewedTermList);
        }

        /// <summary>
        /// LoadResults passes each occurrence as child and the cached child as parent. The parent
        /// argument is not used in this base rule.
        /// </summary>
        protected virtual bool ChildTermWasReviewed(GroupWordsIQ child, GroupWordsIQ parent)
        {
            if (TermWasReviewedForCurrentDocument(child)) return true;
            return false;
        }
        #endregion

        #region MenuCommands
        /// <summary>
        /// Maps each level (0, 1 or 2) to caption entries; each caption maps to its execute
        /// delegate followed by its can-execute delegate.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var menucommands = new Dictionary<int, Dictionary<string, object[]>>();
            var commands = new Dictionary<string, object[]>();
            // The ignore command is left out while the disable-document-ignore file exists; review
            // and un-review are always added.
            if (!Common.DisableDocumentIgnoreFileExists()) commands.Add(Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(Ignore), new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument) });
            commands.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.Review), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument) });
            commands.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument) });
            menucommands.Add(0, commands);

            commands = new Dictionary<string, object[]>();
            if (!Common.DisableDocumentIgnoreFileExists()) commands.Add(Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(Ignore), new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument) });
            commands.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.Review), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument) });
            commands.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument) });
            menucommands.Add(1, commands);

            // Level 2 gets only the review and un-review commands, with no ignore command.
            commands = new Dictionary<string, object[]>();
            commands.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.Review), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument) });
            commands.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument) });
            menucommands.Add(2, commands);
            return menucommands;
        }

        /// <summary>
        /// The term is un-reviewed before it is ignored, and the handler's ignore result is what
        /// gets returned.
        /// </summary>
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }

        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            return _documentReviewHandler.NotReview(groupWordsIQ, Common.GetCachedInconsistentPhrasesReviewedTermList(DataObjectIQ));
        }

        /// <summary>
        /// Always returns true; whether ignore is offered at all is decided in GetMenuCommands.
        /// </summary>
        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }
        #endregion
    }
}
