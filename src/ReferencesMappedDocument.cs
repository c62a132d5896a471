/*
 * A document-scope filter that, for each reference document name in the run data, finds the
 * matching words in the changed paragraphs and groups them under one parent per name. Groups in
 * table-of-contents and table-of-authorities paragraphs are skipped. It owns two ignore/review
 * pipelines, one for ignored errors and one for reviewed terms, and both share one
 * IgnoredTermFactory. Process wires the current objects into them, builds and caches both term
 * lists, rebuilds a full cached result, prunes stale entries against it, then loads the visible
 * result. That load hides ignored documents and flags reviewed ones. Context-menu commands ignore,
 * review and unreview a document group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Symenex.IQ.Build;

namespace Symenex.Filters
{
    public class ReferencesMappedDocument : IFilter
    {
        #region IFilter Members

        public DataObjectIQ DataObjectIQ { get; set; }

        public Dispatcher Dispatcher { get; set; }

        public DocumentIQ DocumentIQ { get; set; }

        public object Document { get; set; }

        public DataResult CachedDataResult { get; set; }

        /// <summary>
        /// The Id is the runtime class name, so subclasses get their own description key and cache
        /// name. For example, this class uses "ReferencesMappedDocument", and its cache is
        /// "ReferencesMappedDocumentCache".
        /// </summary>
        public string Id
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Lists the names of the preprocessors this filter declares as prerequisites.
        /// </summary>
        public string[] PreProcessors
        {
            get
            {
                return new[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances",
					"LoadDefinitionParagraphsPP", "LocateTermsDefintionsUncapitalized", "TermsUsedNotDefined" };
            }
        }

        public eRunScope RunScope
        {
            get { return eRunScope.Document; }
        }

		/// <summary>
		/// Two handler/cleaner pairs share the one factory below. The factory also receives the
		/// cached result in CacheDataResult.
		/// </summary>
		readonly IgnoredTerms.TermIgnoreHandler _documentIgnoreHandler;
        private readonly IgnoredTerms.IgnoredTermFactory _ignoredErrorFactory;
        readonly IgnoredTerms.IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;

        readonly IgnoredTerms.TermReviewHandler _documentReviewHandler;
        private readonly IgnoredTerms.IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;

        public ReferencesMappedDocument()
        {
			_ignoredErrorFactory = new IgnoredTerms.IgnoredTermFactory(this);
			_documentIgnoreHandler = new IgnoredTerms.TermIgnoreHandler(_ignoredErrorFactory);
			// Both cleaners are plain RemoveInvalidItems over this filter, so both match against
			// this filter's CachedDataResult.
			_removeInvalidIgnoredErrorsAndMapToLive = new IgnoredTerms.RemoveInvalidItems(this);

            _documentReviewHandler = new IgnoredTerms.TermReviewHandler(_ignoredErrorFactory);
            _removeInvalidReviewedTermsAndMapToLive = new IgnoredTerms.RemoveInvalidItems(this);
        }

        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            var result = new DataResult(Id, dispatcher) { ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition() };
			result.RemoveChildless = true;
            // Adds or overwrites the caption under Id, so repeated calls keep a single entry. The
            // header is then built from that entry.
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);            
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;            
            }
            result.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);

            // The menu comes from the virtual GetMenuCommands, so a subclass replaces the whole
            // menu rather than adding to it.
            result.DataDelegates = GetMenuCommands();

            return result;
        }

        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            // These properties are set first because the handlers, cleaners and LoadResults all
            // read them during this call.
            DataObjectIQ = dataObjectIQ;
            DocumentIQ = documentIQ;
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


            // Builds and caches both term lists along with their handler and cleaner. This must
            // happen before RemoveInvalidIgnoresAndReviews, which prunes those lists.
            Common.CreateAndCacheReferencesMappedDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheReferencesMappedDocumentReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);
            
            // The full cache must exist before stale entries are pruned, because the cleaners
            // match against CachedDataResult. It must also exist before LoadResults, which passes
            // it to GetAllChangedParagraphs.
            CacheDataResult(dispatcher);
            RemoveInvalidIgnoresAndReviews();
            // LoadResults runs between the reset and release calls on ExistsInCurrentResults. It
            // runs with loadAll false, so ignored document groups are skipped.
            dataResult.RunReset_ExistsInCurrentResults(dataObjectIQ);
            LoadResults(dataResult, false);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            _removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            _removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();            
        }

        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {
            // When the refresh comes from an ignore or review action, the existing cache is kept.
            // Otherwise the old cache is disposed and rebuilt with loadAll true, which keeps
            // ignored documents so their entries can still be mapped, and the new cache is handed
            // to the factory.
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                if (CachedDataResult != null)
                    CachedDataResult.Dispose();
                
                CachedDataResult = new DataResult(Id + "Cache", dispatcher);
                LoadResults(CachedDataResult, true);
				_ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }

        public void LoadResults(DataResult dataResult, bool loadAll)
        {
			var exclusionsForTableOfAuthorities = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toa_paragraphs");
			var exclusionsForTableOfContents = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toc_paragraphs");
			var exclusions = new Dictionary<int, bool>();
			var paragraphsToProcess = (List<ParagraphIQ>)DataObjectIQ.GetRunData("rd_list_paragraphs_to_process");
            var referenceDocumentsNames = (List<String>)DataObjectIQ.GetRunData("rd_reference_documents");


			// Table-of-contents and table-of-authorities exclusions are merged into one map keyed
			// by paragraph position hash.
			ProcessHelpers.LoadExclusions(exclusions, exclusionsForTableOfContents);
			ProcessHelpers.LoadExclusions(exclusions, exclusionsForTableOfAuthorities);
            // Which paragraphs are scanned depends on loadAll and on the current cache.
            var paragraphsChanged = Common.GetAllChangedParagraphs(DocumentIQ, paragraphsToProcess, loadAll, CachedDataResult);
			LoadResults_ReferencesMappedDocument(dataResult, loadAll, paragraphsChanged, referenceDocumentsNames, exclusions);
        }

        private void LoadResults_ReferencesMappedDocument(DataResult dataResult, bool loadAll, List<ParagraphIQ> paragraphsChanged, List<String> listDocumentsName, Dictionary<int, bool> dictionaryParagraphsExclusions)
        {
            dataResult.RemoveChildless = true;
            dataResult.RemoveResultChildrenCount = 0;
            for (int i = 0; i < listDocumentsName.Count; i++)
            {
                String documentName = listDocumentsName[i];
                // Finds the words in the changed paragraphs that match this document name,
                // compared by text, case and diacritics as the document properties set.
                var words = DocumentIQ.ApplyFilters(paragraphsChanged, documentName, eCompareType.TextCaseDiacriticBasedOnDocumentProperties);
                if (words != null && words.Count > 0)
                {
                    var parent = new GroupWordsIQ(documentName, documentName, Dispatcher);
                   
                    // Ignored parents are skipped only for the visible load. The cache load passes
                    // loadAll true and keeps them.
                    if (!loadAll && ParentTermWasIgnored(parent))
                    {
                        parent.Dispose();
                        continue;
                    }

                    // The group returned by AddGroupWordsIQ replaces parent, and children are
                    // added to that returned group.
                    parent = dataResult.AddGroupWordsIQ(ref parent);

                    var all = DocumentIQ.GetGroupWords(words, Dispatcher);
                    for (int j = 0; j < all.Count; j++)
                    {
                        // A word group is dropped when its first word's paragraph hash appears in
                        // the exclusions map.
                        if (!dictionaryParagraphsExclusions.ContainsKey(all[j].FirstWord.Position.SentencePosition.ParagraphPosition.ParagraphPositionHash))
                        {
                            var child = new GroupWordsIQ(all[j].Words, eGroupWordsIQType.MappedDocumentItem, Dispatcher);
                            parent.AddGroupWordsIQ(child);
                        }
                    }

                    // Review state is set only after all children are added, so that
                    // SetReviewStatusForChildrenByParent covers every child.
                    parent.IsReviewed = ParentTermWasReviewed(parent);

                    Common.SetReviewStatusForChildrenByParent(parent);

                    // These per-document working lists are cleared before the next document name
                    // is processed.
                    all.Clear();
                    words.Clear();
                }
            }
        }

        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term))
                return true;
            return false;
        }

        private bool TermWasReviewed(GroupWordsIQ term)
        {
            string text = Common.RemoveInvalidXmlChars(term.TextAll).Trim();
            return TermWasReviewedForCurrentDocument(text);
        }

        protected bool TermWasReviewedForCurrentDocument(string term)
        {
            var reviewedTermList = Common.GetCachedReferencesMappedDocumentReviewedTermList(DataObjectIQ);

            return Common.TermExistInIgnoredList(term, reviewedTermList);
        }
        
        protected virtual bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (TermWasIgnored(parentNew))
                return true;
            return false;
        }

        /// <summary>
        /// Top-level groups are looked up by their cleaned text, and nested groups by the group
        /// object itself.
        /// </summary>
        private bool TermWasIgnored(GroupWordsIQ term)
        {
            string text = Common.RemoveInvalidXmlChars(term.TextAll).Trim();
            if (term.Parent == null)
            {
                return TermWasIgnoredForCurrentDocument(text);
            }
            return TermWasIgnoredForCurrentDocument(term);
        }

        private bool TermWasIgnoredForCurrentDocument(GroupWordsIQ child)
        {
			var ignoredErrorList = Common.GetCachedReferencesMappedDocumentIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, ignoredErrorList);
        }
        
        protected bool TermWasIgnoredForCurrentDocument(string term)
        {
			var ignoredErrorList = Common.GetCachedReferencesMappedDocumentIgnoredErrorList(DataObjectIQ);
			return Common.TermExistInIgnoredList(term, ignoredErrorList);
        }

        /// <summary>
        /// Ignore is offered only when Common.DisableDocumentIgnoreFileExists returns false. Review
        /// and unreview are always added, and all entries sit under key 0.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<String, Object[]>> menuCommands = new Dictionary<int, Dictionary<String, Object[]>>();
            Dictionary<String, Object[]> menuOptions = new Dictionary<String, Object[]>();

			if (!Common.DisableDocumentIgnoreFileExists())
			{
				menuOptions.Add(Properties.Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(Ignore), new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument) });
			}
            
            menuOptions.Add(Properties.Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.ReviewParentOnly), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument) });
            menuOptions.Add(Properties.Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument) });

            menuCommands.Add(0, menuOptions);

            return menuCommands;
        }

        /// <summary>
        /// Clears any review mark before recording the ignore, so the entry is not left marked as
        /// reviewed.
        /// </summary>
        bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }

        bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            return _documentReviewHandler.NotReviewParentOnly(groupWordsIQ, Common.GetCachedReferencesMappedDocumentReviewedTermList(DataObjectIQ), true);
        }

        /// <summary>
        /// Always enabled; whether ignoring is possible is decided by whether GetMenuCommands adds
        /// the entry at all.
        /// </summary>
        bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }
		#endregion
    }
}
