/*
 * Reports terms whose main definition has no recorded instances, that is, terms defined but never
 * used, and offers ignore, custom-list and review actions on them. Process hands the data object,
 * document and dispatcher to the ignore and review handlers and builds the cached ignore and
 * review lists. It then builds an unfiltered cached result, prunes invalid ignore and review
 * entries and finally loads the visible result. The visible load drops terms ignored for the
 * document or the user and flags reviewed ones, while the cached load keeps everything. A
 * custom-list addition is stored both in the in-memory side filter table and in the user storage
 * XML file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Text;
using Symenex.IQ.Build;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.Properties;
// ReSharper disable PossibleNullReferenceException

namespace Symenex.Filters
{

    public class TermsDefinedNotUsed : IFilter
    {
        /// <summary>
        /// Both handlers share one factory, which is created with this filter and is also given the
        /// cached full result.
        /// </summary>
        private readonly TermIgnoreHandler _documentIgnoreHandler;
        private readonly Symenex.Filters.IgnoredTerms.IgnoredTermFactory _ignoredErrorFactory;
        /// <summary>
        /// There are separate pruning objects for the ignore list and the review list. Each is
        /// created with this filter and receives the data object and dispatcher in Process.
        /// </summary>
        private readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        private readonly TermReviewHandler _documentReviewHandler;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;

        #region IFilter Members

        public DataObjectIQ DataObjectIQ { get; set; }
        public Object Document { get; set; }
        public System.Windows.Threading.Dispatcher Dispatcher { get; set; }

        public DataResult CachedDataResult { get; set; }

        /// <summary>
        /// Uses the runtime type name, so a derived filter gets its own id, its own description key
        /// and its own cache id, which is Id plus Cache.
        /// </summary>
        public string Id
        {
            get { return GetType().Name; }
        }


        public string[] PreProcessors
        {
            get { return new string[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP" }; }
        }

        public eRunScope RunScope
        {
            get { return eRunScope.Both; }
        }

        public TermsDefinedNotUsed()
        {
            _ignoredErrorFactory = new IgnoredTerms.IgnoredTermFactory(this);
            _documentIgnoreHandler = new IgnoredTerms.TermIgnoreHandler(_ignoredErrorFactory);
            _removeInvalidIgnoredErrorsAndMapToLive = new IgnoredTerms.RemoveInvalidItems(this);
            _documentReviewHandler = new IgnoredTerms.TermReviewHandler(_ignoredErrorFactory);
            _removeInvalidReviewedTermsAndMapToLive = new IgnoredTerms.RemoveInvalidItems(this);
        }

        public DataResult CreateDataResult(string stringCaption, System.Windows.Threading.Dispatcher dispatcher)
        {
            DataResult dataResult = new DataResult(Id, dispatcher);

            dataResult.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();
            dataResult.RemoveChildless = true;
            // Adds the caption the first time and overwrites it on later calls, so the header is
            // built from the latest caption for this id.
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            else
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, this.Id);
            // The menu comes from the virtual GetMenuCommands, so a derived filter replaces the
            // whole menu.
            dataResult.DataDelegates = GetMenuCommands();

            return dataResult;
        }

        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, System.Windows.Threading.Dispatcher dispatcher)
        {
            DataObjectIQ = dataObjectIQ;
            Dispatcher = dispatcher;
            // The handlers and pruners are filled in here before they are passed to the
            // list-building calls below.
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

            Common.CreateAndCacheDefinedNotUsedDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheTermsDefinedNotUsedDocumentReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);

            // The full cached result is built first, then invalid ignores and reviews are pruned,
            // and the filtered result is loaded last.
            CacheDataResult(dispatcher);
            RemoveInvalidIgnoresAndReviews();
            LoadResults(dataResult, false);
        }

        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            _removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            _removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();
        }
        protected virtual void CacheDataResult(System.Windows.Threading.Dispatcher dispatcher)
        {
            // When the refresh comes from an ignore or review action, the existing cache is kept.
            // Otherwise the old cache is disposed and rebuilt with every term.
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                if (CachedDataResult != null) 
                    CachedDataResult.Dispose();
                CachedDataResult = new DataResult(Id + "Cache", dispatcher);
                LoadResults(CachedDataResult, true);
                // The factory is handed the new cache each time the cache is rebuilt.
                _ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }

        #endregion

        #region Private Methods

        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            // Only main-definition descriptions are fetched, and the load is placed between the
            // reset and release calls keyed on ExistsInCurrentResults.
            dataResult.RunReset_ExistsInCurrentResults(null);
            LoadResultsTermsNoInstances(dataResult, DataObjectIQ.GetRunDescriptions(eDescriptionType.MainDefinition), loadAll);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        private void LoadResultsTermsNoInstances(DataResult dataResult, List<DescriptionIQ> descriptionsIQ, bool loadAll)
        {
            // The character map is read once per load and is attached only to groups that carry
            // symbol text.
            Hashtable _characterMap = ((Hashtable)(DataObjectIQ.SideFilters[eSideFilterType.CharacterMap]["CharacterMap"][eSideFilterTriggersCollectionType.Location]));
            for (int index = 0; index < descriptionsIQ.Count; index++)
            {
                DescriptionIQ descriptionIQ = descriptionsIQ[index];
                // Linked main definitions are skipped.
                if (descriptionIQ.DescriptionType == eDescriptionType.MainDefinition && !descriptionIQ.Linked)
                {
                    foreach (KeyValuePair<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> kvp in descriptionIQ.Instances)
                    {
                        // A definition key whose instance dictionary is empty is a term that is
                        // defined but never used. Duplicate definitions and keys without words are
                        // left out, and a term with two recorded instances has Count 2 and is
                        // skipped.
                        if (kvp.Value.Count <= 0 && kvp.Key.Type != eGroupWordsIQType.Duplicate
                            && kvp.Key.Words != null && kvp.Key.Words.Count > 0)
                        {
                            StringBuilder _joinedWords = new StringBuilder(); _joinedWords.Append(kvp.Key.Text);
                            // The two extended texts are separate objects built from the same
                            // runs, and only when the key has symbols. Otherwise both stay null
                            // and no character map is attached.
                            TextExtendedIQ _textExtended = kvp.Key.HasSymbols ? new TextExtendedIQ(kvp.Key.RunsWordML) : null;
                            TextExtendedIQ _textAllExtended = kvp.Key.HasSymbols ? new TextExtendedIQ(kvp.Key.RunsWordML) : null;

                            GroupWordsIQ _newGroup = new GroupWordsIQ(_joinedWords.ToString(), _joinedWords.ToString(), this.Dispatcher)
                            {
                                TextExtended = _textExtended,
                                TextAllExtended = _textAllExtended,
                                CharacterTranslation = _textExtended == null ? null : _characterMap
                            };
                            _newGroup.AddWords(kvp.Key.Words, eGroupWordsIQType.DefinitionClause);
                            // Only the visible load filters: an ignored term is disposed and
                            // skipped, and a kept term gets its reviewed flag. The cached load,
                            // with loadAll true, keeps every term and leaves the flag unset.
                            if (!loadAll)
                            {
                                if (ParentTermWasIgnored(_newGroup))
                                {
                                    _newGroup.Dispose();
                                    continue;
                                }
                                _newGroup.IsReviewed = ParentTermWasReviewed(_newGroup);
                            }
                            dataResult.AddGroupWordsIQ(ref _newGroup);
                        }
                    }
                }
            }
            // Cleared after every load, whether visible or cached.
            dataResult.FirstLoad = false;
        }
        /// <summary>
        /// Virtual so a derived view can change which terms are dropped. Here a term is dropped
        /// when it is ignored for the document or for the user.
        /// </summary>
        protected virtual bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {
            if (TermWasIgnored(parentNew))
                return true;

            return false;
        }
        protected bool TermWasIgnored(GroupWordsIQ groupWord)
        {
            // Both tests match on the full text. The document cache is checked first, and the
            // user's list only when that check fails.
            return TermWasIgnoredForCurrentDocument(groupWord) ||
                    Common.TermWasIgnoredForCurrentUser(DataObjectIQ, groupWord.TextAll, FilterDatabaseFields.IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST.ToString());
        }
        protected bool TermWasIgnoredForCurrentDocument(GroupWordsIQ groupWord)
        {
            var cache = Common.GetCachedTermsDefinedNotUsedIgnoredErrorList(DataObjectIQ);
            var message = groupWord.TextAll;
            return Common.TermExistInIgnoredList(message, cache);
        }

        /// <summary>
        /// Reviews are tracked only per document, and that check passes the group itself rather
        /// than its text.
        /// </summary>
        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term))
                return true;
            return false;
        }
        protected bool TermWasReviewed(GroupWordsIQ term)
        {
            return TermWasReviewedForCurrentDocument(term);
        }
        protected bool TermWasReviewedForCurrentDocument(GroupWordsIQ child)
        {
            var cache = Common.GetCachedTermsDefinedNotUsedReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, cache);
        }

        /// <summary>
        /// Each entry maps a resource caption to an array holding the action delegate and then its
        /// can-execute delegate, all under key 0. The document ignore entry is left out when the
        /// disable file exists.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            Dictionary<int, Dictionary<string, object[]>> returnList = new Dictionary<int, Dictionary<string, object[]>>();
            var _delegates = new Dictionary<string, object[]>();

            if (!Common.DisableDocumentIgnoreFileExists())
                _delegates.Add(Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(Ignore), new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument) });

            _delegates.Add(Resources.ADD_TO_CUSTOM_LIST, new object[] { new Function_Bool_1P_GroupWordsIQ(AddToTheCustomList), new Function_Bool_1P_GroupWordsIQ(CanExecuteAddToTheCustomList) });
            // Marking goes straight to the review handler, while unmarking goes through
            // MarkAsNotReviewed so that the cached review list is supplied.
            _delegates.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.ReviewParentOnly), new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.CanExecuteReviewForCurrentDocument) });
            _delegates.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(this._documentReviewHandler.CanExecuteUnReviewForCurrentDocument) });
            returnList.Add(0, _delegates);
            return returnList;
        }


        protected bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            return _documentReviewHandler.NotReviewParentOnly(groupWordsIQ, Common.GetCachedTermsDefinedNotUsedReviewedTermList(DataObjectIQ));
        }
        private void MarkAsNotReviewedGroup(GroupWordsIQ groupWordsIQ)
        {
            // Every watched result whose full text matches ordinally, with case included, is
            // unmarked, so a term listed more than once loses its review on every row.
            foreach (GroupWordsIQ group in groupWordsIQ.DataResult.ResultsWatch)
            {
                if (String.Compare(group.TextAll, groupWordsIQ.TextAll, StringComparison.Ordinal) == 0)
                {
                    MarkAsNotReviewed(group);
                }
            }
        }
        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            // Review marks on all rows with this text are cleared first, and then the ignore
            // handler's result is returned.
            MarkAsNotReviewedGroup(groupWordsIQ);
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }
        public bool AddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            // Runs before the duplicate check, so reviews are cleared even when the term is
            // already in the list and false is returned.
            MarkAsNotReviewedGroup(groupWordsIQ);
            bool result = true;
            // Builds the nested side filter path Ignore, list name, Location on demand, ending in
            // a Hashtable keyed by full term text.
            if (!DataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.Ignore))
                DataObjectIQ.SideFiltersRun.Add(eSideFilterType.Ignore, new Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>());
            if (!DataObjectIQ.SideFiltersRun[eSideFilterType.Ignore].ContainsKey(Symenex.IQ.Build.FilterDatabaseFields.IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST.ToString()))
                DataObjectIQ.SideFiltersRun[eSideFilterType.Ignore].Add(Symenex.IQ.Build.FilterDatabaseFields.IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST.ToString(), new Dictionary<eSideFilterTriggersCollectionType, object>());
            if (!DataObjectIQ.SideFiltersRun[eSideFilterType.Ignore][Symenex.IQ.Build.FilterDatabaseFields.IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST.ToString()].ContainsKey(eSideFilterTriggersCollectionType.Location))
                DataObjectIQ.SideFiltersRun[eSideFilterType.Ignore][Symenex.IQ.Build.FilterDatabaseFields.IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST.ToString()].Add(eSideFilterTriggersCollectionType.Location, new Hashtable());

            Hashtable _tmpHashtable = ((Hashtable)(DataObjectIQ.SideFiltersRun[eSideFilterType.Ignore][Symenex.IQ.Build.FilterDatabaseFields.IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST.ToString()][eSideFilterTriggersCollectionType.Location]));
            if (!_tmpHashtable.ContainsKey(groupWordsIQ.TextAll))
            {
                // Each entry holds five empty strings. Only a new entry is written to the storage
                // file and removed from its level. A repeat entry returns false without either
                // step, but the view is refreshed in both cases.
                _tmpHashtable.Add(groupWordsIQ.TextAll, new String[] { String.Empty, String.Empty, String.Empty, String.Empty, String.Empty });
                InsertSideTrigger(eSideFilterType.Ignore.ToString(),
                    Symenex.IQ.Build.FilterDatabaseFields.IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST.ToString(),
                    eSideFilterTriggersCollectionType.Location.ToString(), groupWordsIQ.TextAll);
                groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            }
            else
            {
                result = false;
            }

            Common.RefreshView(groupWordsIQ);
            return result;
        }
        private bool CanExecuteAddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            // Returns false when there is no data object. Otherwise it returns false only when the
            // text is already in the Location table, so a missing path means the command is
            // offered.
            if (DataObjectIQ == null)
                return false;

            bool result = true;
            if (DataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.Ignore) && DataObjectIQ.SideFiltersRun[eSideFilterType.Ignore].ContainsKey(Symenex.IQ.Build.FilterDatabaseFields.IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST.ToString()) && DataObjectIQ.SideFiltersRun[eSideFilterType.Ignore][Symenex.IQ.Build.FilterDatabaseFields.IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST.ToString()].ContainsKey(eSideFilterTriggersCollectionType.Location))
            {
                Hashtable _tmpHashtable = ((Hashtable)(DataObjectIQ.SideFiltersRun[eSideFilterType.Ignore][Symenex.IQ.Build.FilterDatabaseFields.IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST.ToString()][eSideFilterTriggersCollectionType.Location]));
                if (_tmpHashtable != null && _tmpHashtable.ContainsKey(groupWordsIQ.TextAll))
                {
                    result = false;
                }
            }

            return result;
        }

        private static void InsertSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            // Nothing is written when the user storage file does not exist, and the term then
            // stays only in the in-memory table.
            using (TermDefinitionStorage termDef = new TermDefinitionStorage())
            {
                System.IO.FileInfo defFile = TermDefinitionStorage.USER_DATA_STORAGE_FILE;
                if (defFile.Exists)
                {
                    termDef.ReadXml(defFile.FullName);

                    // Single quotes in the term are doubled for the DataTable filter, so Buyer's
                    // is matched as 'Buyer''s'. The row is added and the file rewritten only when
                    // no row has the same type, tag, collection type and T0.
                    if (termDef.SideFilter.Select(string.Format("FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND T0 = '{3}'", stringType, stringTag, stringTriggerCollectionType, stringTriggerText.Replace("'", "''"))).Length == 0)
                    {
                        // The new row gets a fresh Guid, the term in the first trigger column and
                        // empty strings in the remaining columns.
                        termDef.SideFilter.AddSideFilterRow(Guid.NewGuid(), stringType, stringTag, stringTriggerCollectionType, stringTriggerText, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                        termDef.WriteXml(defFile.FullName);
                    }
                }
            }
        }
        #endregion
    }


}
