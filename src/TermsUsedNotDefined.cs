/*
 * Builds the list of terms that are used in the document but never defined, and loads it into a
 * result tree. Process receives the run's shared DataObjectIQ, document and dispatcher, passes
 * them to the ignore, review and removal handlers, converts older stored ignored terms, and has
 * Common build and cache the term, ignored and reviewed lists. The live term list is then narrowed
 * by the user's ignored groups and the document's ignored terms. Reviewed entries are checked
 * against it, and the remaining items are flagged as reviewed or not before loading. The menu
 * commands from GetMenuCommands call back into this instance and read _dataObjectIQ, so they
 * depend on state that Process has set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.IgnoredTerms.TermsUsedNotDefined;
using Symenex.Filters.Properties;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.IgnoredItem;
 
namespace Symenex.Filters
{
	public class TermsUsedNotDefined : IFilter
	{
		/// <summary>
		/// Stays null until Process runs; CanExecuteAddToTheCustomList returns false while it is
		/// null.
		/// </summary>
		private DataObjectIQ _dataObjectIQ;
	    private readonly TermUsedNotDefinedIgnoreHandler _documentIgnoreHandler;
		private readonly IgnoredTermFactory _ignoredErrorFactory;
		private readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        private readonly TermReviewHandler _documentReviewHandler;
		private Dispatcher _dispatcher{ get; set; }        
		public object Document { get; set; }
		public DataResult CachedDataResult { get; set; }

        /// <summary>
        /// Static, so it is built once, when the class is first initialized, from the side filter
        /// tables as they stand at that moment; it is passed to RemoveIgnoredItemsForCurrentUser.
        /// </summary>
        private static List<Tuple<String, bool, bool>> GROUP_GI = Common.GetDynamicGroup("GIgnore", DataObjectIQ.SideFilters, DataObjectIQ.SideFiltersRegexes);

        /// <summary>
        /// One IgnoredTermFactory instance is shared by the ignore and review handlers, and it also
        /// receives CachedDataResult later in CacheDataResult.
        /// </summary>
        public TermsUsedNotDefined()
		{
			_ignoredErrorFactory = new IgnoredTermFactory(this);
			_documentIgnoreHandler = new TermUsedNotDefinedIgnoreHandler(_ignoredErrorFactory);
			_removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);
			_documentReviewHandler = new TermReviewHandler(_ignoredErrorFactory);
		}
		public string Id{get{return GetType().Name;}}
		public string[] PreProcessors{ get{ return new string[]{ "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP", "LocateTermsDefintionsUncapitalized" , "TermsUsedNotDefined" };} }
		public eRunScope RunScope{ get{ return eRunScope.DocumentLevel; } }
		/// <summary>
		/// Writes the caption into the shared DataDescriptions under Id, replacing any earlier
		/// caption, so the header built from it reflects the latest call.
		/// </summary>
		public DataResult CreateDataResult(String stringCaption, Dispatcher dispatcher)
		{
			DataResult dataResult = new DataResult(Id, dispatcher);
			dataResult.RemoveChildless = true;
			dataResult.RemoveResultChildrenCount = 2;
			dataResult.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();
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
        /// Order matters here: the handlers must hold the current document, DataObjectIQ and
        /// dispatcher before Common builds the ignored and reviewed lists with them, and
        /// CacheDataResult runs before RemoveInvalidAndMapToLive so the factory already holds the
        /// newly loaded result.
        /// </summary>
        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
		{
			_dataObjectIQ = dataObjectIQ;
			_dispatcher = dispatcher;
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

            // Runs before the lists are built, so entries in the older storage form are already
            // merged into the cached ignored list.
            Upgrade2Dot0DocumentIgnoredCustomXmlPartsTo3Dot0(documentIQ, dataObjectIQ);
			Common.CreateAndCacheTermsUsedNotDefinedList(dataObjectIQ, dispatcher);
			Common.CreateAndCacheTermsUsedNotDefinedDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheTermsUsedNotDefinedDocumentReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler);

			DataResult termsUsedNotDefinedList = Common.GetCachedTermsUsedNotDefinedList(_dataObjectIQ);
			DataResult termsUsedNotDefinedByCategory = Common.GetCachedTermsUsedNotDefinedByCategory(_dataObjectIQ);

            // SortedList.Add throws on a duplicate key, so two categories with the same Text would
            // make this loop fail.
            SortedList<String, List<GroupWordsIQ>> termsByCategory = new SortedList<String, List<GroupWordsIQ>>();
            foreach (GroupWordsIQ objGroupWords in termsUsedNotDefinedByCategory.Results.Keys.ToList())
            {
                termsByCategory.Add(objGroupWords.Text, objGroupWords.Children.Keys.ToList());
            }

            List<GroupWordsIQ> termsUsedNotDefined = new List<GroupWordsIQ>();
            termsUsedNotDefined.AddRange(termsUsedNotDefinedList.Results.Keys.ToList());
            int intShowHidden = 0;
            Common.LogGroupWordsSided("TermsUsedNotDefined Filter:", intShowHidden, termsByCategory, "", WordIQ.Info + " " + WordIQ.GroupWords + " for category: {0}");
            Common.LogGroupWords("TermsUsedNotDefined Filter:", intShowHidden, termsUsedNotDefined, "", WordIQ.Info + " " + WordIQ.GroupWords + " terms are ");

			// apply ignore side filter
			SortedList<string, List<GroupWordsIQ>> ignoredGroups;
			// Removes, in place, the terms that match the user's ignored groups in GROUP_GI;
			// termsByCategory is not passed here, so the category log that follows shows the same
			// content as before.
			Common.RemoveIgnoredItemsForCurrentUser("TermsUsedNotDefined Filter:", GROUP_GI, termsUsedNotDefined, out ignoredGroups, dataObjectIQ);
            
            Common.LogGroupWordsSided("TermsUsedNotDefined Filter:", intShowHidden, termsByCategory, "After removing ignored items for current user", WordIQ.Info + " " + WordIQ.GroupWords + " for category: {0}");
            Common.LogGroupWords("TermsUsedNotDefined Filter:", intShowHidden, termsUsedNotDefined, "After removing ignored items for current user", WordIQ.Info + " " + WordIQ.GroupWords + " terms are ");

            // The cached result is filled from the full cached list, not from the filtered
            // termsUsedNotDefined.
            CacheDataResult(dispatcher);
			_removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            // Reviewed entries whose stored positions no longer match a live instance of their
            // term are deleted, and the rest are re-pointed to that live instance.
            RemoveInvalidReviewedTermsFromCachedLists(termsUsedNotDefined, Common.GetCachedTermsUsedNotDefinedReviewedTermList(dataObjectIQ));
            RemoveIgnoredItemsForCurrentDocument(termsUsedNotDefined);
            Common.LogGroupWords("TermsUsedNotDefined Filter:", intShowHidden, termsUsedNotDefined, "After removing ignored items for current document", WordIQ.Info + " " + WordIQ.GroupWords + " terms are ");

            // Sorts by text and position before flagging; the order is kept when the results are
            // loaded.
            MarkAsReviewedItemsForCurrentDocument(termsUsedNotDefined, DocumentIQ.GetComparisonGroupTextPosition());
			dataResult.RunReset_ExistsInCurrentResults(dataObjectIQ);
			Symenex.IQ.Build.Filters.LoadResults(dataResult, termsUsedNotDefined, null, DocumentIQ.GetComparisonGroupTextPosition(), new Dictionary<string, string>(), dispatcher);
			dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
			dataResult.FirstLoad = false;
		}
		/// <summary>
		/// Skipped when the refresh comes from an ignore or review action, so the earlier cached
		/// result and the factory's reference to it stay as they are; otherwise the old result is
		/// disposed and replaced.
		/// </summary>
		protected virtual void CacheDataResult(Dispatcher dispatcher)
		{
			if (!_dataObjectIQ.RefreshViewDueToIgnoreOrReview)
			{
				if (CachedDataResult != null)
				{
					CachedDataResult.Dispose();
				}
				CachedDataResult = new DataResult("TermCandidates", dispatcher);
				LoadResults(CachedDataResult, true);
				_ignoredErrorFactory.CachedDataResult = CachedDataResult;
			}
		}
		/// <summary>
		/// Does work only when older-format ignored entries exist. Each IgnoredTerm is converted
		/// into a new entry in the cached list, and then every old entry is deleted, including
		/// items that are not IgnoredTerm, so the conversion is not repeated on the next run. If
		/// the cached list is null, the old entries are kept.
		/// </summary>
		private void Upgrade2Dot0DocumentIgnoredCustomXmlPartsTo3Dot0(DocumentIQ documentIQ, DataObjectIQ dataObjectIQ)
		{
			var ignoredTermList = Common.CreateTermsUsedNotDefined2Dot0DocumentIgnoredErrorList(dataObjectIQ, documentIQ);
			if (ignoredTermList.IgnoredItems.Count > 0)
			{
				Common.CreateAndCacheTermsUsedNotDefinedDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
				IgnoredTermList cachedIgnoredError = (IgnoredTermList)dataObjectIQ.GetRunData("IGNORED_TERMS_USED_NOT_DEFINED_LIST");
				if (cachedIgnoredError != null)
				{
					foreach (IgnoredItem ignoredItem in ignoredTermList.IgnoredItems)
					{
						var currentIgnoredTerm = ignoredItem as IgnoredTerm;
						if (currentIgnoredTerm != null)
						{
							// Mutates the old item so that its stored text becomes the 64-bit hash
							// as a decimal string, the same form that GetAllInstancesOfTerm
							// compares with.
							currentIgnoredTerm.Term.Text = currentIgnoredTerm.Term.Text.GetHashCode64().ToString();
							var term = new Term(string.Empty);
							IgnoredTerm newIgnoredTerm = _ignoredErrorFactory.CreateIgnoredTerm(currentIgnoredTerm.SerializedPositionedParagraphId, currentIgnoredTerm.Term, term,
							                                                                    currentIgnoredTerm.UserWhoIgnoredItem);

							cachedIgnoredError.Add(newIgnoredTerm);
						}
					}
					ignoredTermList.DeleteAll();
				}
			}
		}
		/// <summary>
		/// Walks from the end so that deleting an entry does not shift the indexes still to be
		/// visited. The live instances are sorted by position so that GetLiveList numbers them in
		/// order. liveList is built one-to-one from allInstancesOfTerm, so positionForMatch indexes
		/// both lists alike.
		/// </summary>
		private static void RemoveInvalidReviewedTermsFromCachedLists(List<GroupWordsIQ> termsUsedNotDefined, IgnoredTermList ignoredTermList)
		{
			for (int i = ignoredTermList.IgnoredItems.Count - 1; i >= 0; i--)
			{
				var ignoredTerm = ignoredTermList.IgnoredItems[i] as IgnoredTerm;
				List<ParagraphIdIQ> idIqPositioned = ParagraphIdIQ.GetParagraphIdIQPositioned(ignoredTerm.SerializedPositionedParagraphId);
				List<GroupWordsIQ> allInstancesOfTerm = GetAllInstancesOfTerm(termsUsedNotDefined, ignoredTerm);
				allInstancesOfTerm.Sort(DocumentIQ.GetComparisonGroupPosition());
				List<ParagraphIdIQ> liveList = GetLiveList(allInstancesOfTerm);
				int positionForMatch;
				if (!ParagraphIdIQ.ValidateObject(liveList, idIqPositioned, ParagraphIdIQ.eMatchOption.ParagraphIdToListOfParagraphIds, out positionForMatch))
				{
					ignoredTermList.Delete(ignoredTerm);
				}
				else
				{
                    // The entry gets a copy of the matched live instance rather than a shared
                    // reference.
                    GroupWordsIQ newGroupWordsIQ = allInstancesOfTerm[positionForMatch].CreateCopy();
                    ignoredTerm.GroupWordsIQ = newGroupWordsIQ;
                }
			}
		}
		/// <summary>
		/// Returns one ParagraphIdIQ per instance, in input order. PositionInParagraph counts
		/// consecutive instances in the same paragraph and restarts at 0 when the paragraph
		/// changes. For example, paragraphs A, A, B, A give 0, 1, 0, 0. Instances in one paragraph
		/// are numbered in sequence only when they are adjacent, which the caller's position sort
		/// provides.
		/// </summary>
		private static List<ParagraphIdIQ> GetLiveList(List<GroupWordsIQ> ignoredTerms)
		{
			var paragraphsIiqs = new List<ParagraphIdIQ>();
			int positionInParagraph = 0;
			for (int i = 0; i < ignoredTerms.Count; i++)
			{
				GroupWordsIQ ignoredTerm = ignoredTerms[i];
				if (i != 0)
				{
					GroupWordsIQ lastIgnoredTerm = ignoredTerms[i - 1];
					if (lastIgnoredTerm.FirstWord.Sentence.Paragraph == ignoredTerm.FirstWord.Sentence.Paragraph)
					{
						positionInParagraph++;
					}
					else
					{
						positionInParagraph = 0;
					}
				}
				ParagraphIdIQ paragraphIdIq = ignoredTerm.FirstWord.Sentence.Paragraph.ParagraphId.CopyWithDetail(ignoredTerm);
				paragraphIdIq.PositionInParagraph = positionInParagraph;
				paragraphsIiqs.Add(paragraphIdIq);
			}
			return paragraphsIiqs;
		}
		/// <summary>
		/// Matches by hash: the live text, with invalid XML characters removed and trimmed, is
		/// hashed and compared as a string with ParentTerm.Text. For example, " Lessee " and
		/// "Lessee" give the same hash and both match.
		/// </summary>
		private static List<GroupWordsIQ> GetAllInstancesOfTerm(List<GroupWordsIQ> termsUsedNotDefined, IgnoredTerm ignoredTerm)
		{
			var results = new List<GroupWordsIQ>();
			foreach (GroupWordsIQ termUsedNotDefined in termsUsedNotDefined)
			{
				string text = Common.RemoveInvalidXmlChars(termUsedNotDefined.TextAll).Trim();
				if (text.GetHashCode64().ToString() == ignoredTerm.ParentTerm.Text)
				{
					results.Add(termUsedNotDefined);
				}
			}
			return results;
		}
		/// <summary>
		/// Iterates backwards because RemoveAt shifts the later items. Matching uses the term's
		/// TextAll string against the document's cached ignored list.
		/// </summary>
		private void RemoveIgnoredItemsForCurrentDocument(List<GroupWordsIQ> termsUsedNotDefined)
		{
			IgnoredTermList cachedIgnoredItems = Common.GetCachedTermsUsedNotDefinedIgnoredErrorList(_dataObjectIQ);
			for (int i = termsUsedNotDefined.Count - 1; i >= 0; i--)
			{
				GroupWordsIQ GroupWordsIQ = termsUsedNotDefined[i];
                string stringTerm = GroupWordsIQ.TextAll;
				if (Common.TermExistInIgnoredList(stringTerm, cachedIgnoredItems))
				{
					termsUsedNotDefined.RemoveAt(i);
				}
			}
		}
		/// <summary>
		/// Removes nothing; every item's IsReviewed is set to true or false, so a flag left from an
		/// earlier run is overwritten. Unlike the ignore check, it passes the whole GroupWordsIQ to
		/// TermExistInIgnoredList rather than its text.
		/// </summary>
		private void MarkAsReviewedItemsForCurrentDocument(List<GroupWordsIQ> termsUsedNotDefined, Comparison<GroupWordsIQ> comparisonGroups)
		{
            termsUsedNotDefined.Sort(comparisonGroups);
		    IgnoredTermList cachedItems = Common.GetCachedTermsUsedNotDefinedReviewedTermList(_dataObjectIQ);

            for (int i = termsUsedNotDefined.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ GroupWordsIQ = termsUsedNotDefined[i];

				termsUsedNotDefined[i].IsReviewed = Common.TermExistInIgnoredList(GroupWordsIQ, cachedItems);
			}
		}
        /// <summary>
        /// Each menu entry maps a caption to a pair: the action first, then its can-execute check.
        /// Key 0 holds the full menu, with the ignore item only when the disable file is absent;
        /// key 1 holds only the review pair. Keys 100 and 101 each hold a single ShowMenuDropDown
        /// predicate with a null second slot.
        /// </summary>
        private Dictionary<Int32, Dictionary<string, object[]>> GetMenuCommands()
		{
            Dictionary<Int32, Dictionary<string, object[]>> dictionary = new Dictionary<Int32, Dictionary<string, object[]>>();
            Dictionary<string, object[]> menuItems = new Dictionary<string, object[]>();
            if (!Common.DisableDocumentIgnoreFileExists())
			{
                menuItems.Add(Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(Ignore), new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument) });
			}
            menuItems.Add(Resources.ADD_TO_CUSTOM_LIST, new object[] { new Function_Bool_1P_GroupWordsIQ(AddToTheCustomList), new Function_Bool_1P_GroupWordsIQ(CanExecuteAddToTheCustomList) });
            menuItems.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.Review), new Function_Bool_1P_GroupWordsIQ(CanExecuteReviewForCurrentDocument) });
            menuItems.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(CanExecuteUnReviewForCurrentDocument) });
			dictionary.Add(0, menuItems);

			menuItems = new Dictionary<string, object[]>();
            menuItems.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.Review), new Function_Bool_1P_GroupWordsIQ(CanExecuteReviewForCurrentDocument) });
            menuItems.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(CanExecuteUnReviewForCurrentDocument) });
			dictionary.Add(1, menuItems);

			menuItems = new Dictionary<string, object[]>();
            menuItems.Add("ShowMenuDropDown", new Function_Bool_1P_GroupWordsIQ[] { new Function_Bool_1P_GroupWordsIQ(CanShowMenuDropDown_TermsUsedNotDefined), null });
            dictionary.Add(100, menuItems);

            menuItems = new Dictionary<string, object[]>();
            menuItems.Add("ShowMenuDropDown", new Function_Bool_1P_GroupWordsIQ[] { new Function_Bool_1P_GroupWordsIQ(CanShowMenuDropDown_ForReviewed), null });
            dictionary.Add(101, menuItems);

			return dictionary;
		}
        /// <summary>
        /// Clears the review state first, so an ignored term is not left in the reviewed list as
        /// well.
        /// </summary>
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }
        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            return _documentReviewHandler.NotReview(groupWordsIQ, 
                Common.GetCachedTermsUsedNotDefinedReviewedTermList(_dataObjectIQ), false);
		}
        /// <summary>
        /// Creates the nested side-filter dictionaries and the Hashtable on demand, then records
        /// TextAll as a key with five empty strings. For a new key it also persists the entry and
        /// removes the item from level zero. For an existing key it returns false. The view is
        /// refreshed in both cases.
        /// </summary>
        public bool AddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
			bool add = true;
			if (!_dataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.DocumentSpecificRules))
			{
				_dataObjectIQ.SideFiltersRun.Add(eSideFilterType.DocumentSpecificRules, new Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>());
			}
			if(!_dataObjectIQ.SideFiltersRun[eSideFilterType.DocumentSpecificRules].ContainsKey("Ignored Entries"))
			{
                _dataObjectIQ.SideFiltersRun[eSideFilterType.DocumentSpecificRules].Add("Ignored Entries", new Dictionary<eSideFilterTriggersCollectionType, object>());
			}
            if (!_dataObjectIQ.SideFiltersRun[eSideFilterType.DocumentSpecificRules]["Ignored Entries"].ContainsKey(eSideFilterTriggersCollectionType.T0))
			{
                _dataObjectIQ.SideFiltersRun[eSideFilterType.DocumentSpecificRules]["Ignored Entries"].Add(eSideFilterTriggersCollectionType.T0, new System.Collections.Hashtable());
			}
            System.Collections.Hashtable h = (System.Collections.Hashtable)_dataObjectIQ.SideFiltersRun[eSideFilterType.DocumentSpecificRules]["Ignored Entries"][eSideFilterTriggersCollectionType.T0];
            if (!h.ContainsKey(groupWordsIQ.TextAll))
			{
                h.Add(groupWordsIQ.TextAll, new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });
                InsertSideTrigger(eSideFilterType.DocumentSpecificRules.ToString(), "Ignored Entries", eSideFilterTriggersCollectionType.T0.ToString(), groupWordsIQ.TextAll);
                groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevelZero(groupWordsIQ);
			}
			else
			{
				add = false;
			}
			Common.RefreshView(groupWordsIQ, true);
			return add;
		}
		private bool CanShowMenuDropDown_TermsUsedNotDefined(GroupWordsIQ groupWordIQ)
		{
			return CanShowMenuDropDown(groupWordIQ);
		}
		/// <summary>
		/// Level 0 shows the drop-down only when the first child, in the dictionary's order, has
		/// words. Level 1 shows it only under a parent with no words whose text starts with
		/// "Ignored Entries". Every other level returns false.
		/// </summary>
		private bool CanShowMenuDropDown(GroupWordsIQ groupWordIQ)
		{
			bool canShowMenuDropDown = false;
			switch (groupWordIQ.LevelDeep)
			{
				case 0:
					if (groupWordIQ.Children.Values.Count > 0 && groupWordIQ.Children.Values.ToList()[0].Words.Count > 0)
					{
						canShowMenuDropDown = true;
					}
					break;
				case 1:
					if (groupWordIQ.Parent.Words.Count == 0 && groupWordIQ.Parent.Text.StartsWith("Ignored Entries"))
					{
						canShowMenuDropDown = true;
					}
					break;
			}
			return canShowMenuDropDown;
		}
		/// <summary>
		/// Returns true for a root item, or for a direct child of a root that has no children. A
		/// grandchild, or a child that has its own children, gets false.
		/// </summary>
		private bool CanShowMenuDropDown_ForReviewed(GroupWordsIQ groupWordIQ)
		{
			if (groupWordIQ.Parent != null)
			{
				if (groupWordIQ.Parent.Parent != null || groupWordIQ.Children.Count > 0)
				{
					return false;
				}
			}
			
			return true;
		}
		private bool CanExecuteAddToTheCustomList(GroupWordsIQ groupWordsIQ)
		{
			if (_dataObjectIQ == null)
			{
				return false;
			}
			bool canAdd = true;
			if (_dataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.DocumentSpecificRules) && _dataObjectIQ.SideFiltersRun[eSideFilterType.DocumentSpecificRules].ContainsKey("Ignored Entries") && _dataObjectIQ.SideFiltersRun[eSideFilterType.DocumentSpecificRules]["Ignored Entries"].ContainsKey(eSideFilterTriggersCollectionType.T0))
			{
				System.Collections.Hashtable h = (System.Collections.Hashtable)_dataObjectIQ.SideFiltersRun[eSideFilterType.DocumentSpecificRules]["Ignored Entries"][eSideFilterTriggersCollectionType.T0];
				if (h != null && h.ContainsKey(groupWordsIQ.TextAll))
				{
					canAdd = false;
				}
			}
			return canAdd;
		}
		private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
		{
			return true;
		}
		/// <summary>
		/// Writes only when the user storage file already exists; if the file is missing, nothing
		/// is persisted. Single quotes in the trigger text are doubled for the DataTable Select
		/// filter. A row with a new Guid is added, and the whole file is rewritten, only when no
		/// matching row exists.
		/// </summary>
		private static void InsertSideTrigger(String stringType, String stringTag, String stringTriggerCollectionType, String stringTriggerText)
		{
            using (TermDefinitionStorage dataSet = new TermDefinitionStorage())
			{
				FileInfo fi = TermDefinitionStorage.USER_DATA_STORAGE_FILE;
				if (fi.Exists)
				{
					dataSet.ReadXml(fi.FullName);
					if(dataSet.SideFilter.Select(String.Format("FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND T0 = '{3}'", stringType, stringTag, stringTriggerCollectionType, stringTriggerText.Replace("'", "''"))).Length == 0)
					{
						dataSet.SideFilter.AddSideFilterRow(Guid.NewGuid(), stringType, stringTag, stringTriggerCollectionType, stringTriggerText, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
						dataSet.WriteXml(fi.FullName);
					}
				}
			}
		}
        /// <summary>
        /// This and CanExecuteReviewForCurrentDocument are complements, so exactly one of the two
        /// review commands is enabled for an item.
        /// </summary>
        public bool CanExecuteUnReviewForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return groupWordsIQ.IsReviewed;
        }
        public bool CanExecuteReviewForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return !groupWordsIQ.IsReviewed;
        }
        /// <summary>
        /// Loads the full cached list, unfiltered by ignores, using the dispatcher saved by the
        /// last Process call.
        /// </summary>
        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            DataResult termsUsedNotDefinedList = Common.GetCachedTermsUsedNotDefinedList(_dataObjectIQ);
            List<GroupWordsIQ> termsUsedNotDefined = new List<GroupWordsIQ>();
            termsUsedNotDefined.AddRange(termsUsedNotDefinedList.Results.Keys.ToList());
			Symenex.IQ.Build.Filters.LoadResults(dataResult, termsUsedNotDefined, null, DocumentIQ.GetComparisonGroupTextPosition(), new Dictionary<string, string>(), _dispatcher);
		}
	}
}
