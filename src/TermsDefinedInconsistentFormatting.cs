/*
 * Gathers the "off" instances recorded for defined terms, groups them under one parent entry per
 * distinct term text, and loads them into a DataResult for display, hiding ignored items and
 * flagging reviewed ones. The constructor wires one IgnoredTermFactory into both the ignore and
 * the review handler. Process then injects the run context into those helpers, builds and caches
 * the per-document ignore and review lists, builds an unfiltered cached result, prunes stale
 * ignores and reviews, and finally loads the visible results. Menu delegates let the user ignore,
 * review, un-review or add a term to a persisted custom list.
 */
namespace Symenex.Filters
{
    using IQ.Build;
    using IQ.Extensions.IgnoredItem;
    using Filters.IgnoredTerms;
    using Properties;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Input;
    using System.Windows.Threading;
  using static Symenex.IQ.Build.Filters;
  using IQ.Extensions;
    using Symenex.Logging;

    /// <summary>
    /// Document-scoped filter that pairs each defined term (parent) with its off instances
    /// (children) and records per-document or per-user ignore and review decisions.
    /// </summary>
    public class TermsDefinedInconsistentFormatting : IFilter
    {
        /// <summary>
        /// Handles per-document ignores; it receives DocumentIQ, DataObjectIQ, Document and
        /// Dispatcher in Process, not at construction.
        /// </summary>
        private readonly TermIgnoreHandler _documentIgnoreHandler;
        private readonly IgnoredTermFactory _ignoredErrorFactory;
        /// <summary>
        /// Prunes the ignore list; it is a separate RemoveInvalidItems instance from the one used
        /// for reviews, so each is configured on its own in Process.
        /// </summary>
        private readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        private readonly TermReviewHandler _documentReviewHandler;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;

        /// <summary>
        /// Assigned in Process, and read by nearly every other member, so it must be set before
        /// CreateDataResult or LoadResults run.
        /// </summary>
        public DataObjectIQ DataObjectIQ { get; set; }
        /// <summary>
        /// Not assigned in this class; Process passes its current value on to both handlers.
        /// </summary>
        public Object Document { get; set; }
        public Dispatcher Dispatcher { get; set; }
        /// <summary>
        /// Result built with loadAll true, so it also holds ignored parents and children;
        /// CacheDataResult hands it to the factory.
        /// </summary>
        public DataResult CachedDataResult { get; set; }

        public string Id
        {
            get { return GetType().Name; }
        }

        public string[] PreProcessors
        {
            get { return new[] {"LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP"}; }
        }

        public eRunScope RunScope
        {
            get { return eRunScope.Document; }
        }

        public TermsDefinedInconsistentFormatting()
        {
            // One factory is shared by both handlers so that ignore and review entries are built
            // the same way and both see the same CachedDataResult.
            _ignoredErrorFactory = new IgnoredTermFactory(this);

            _documentIgnoreHandler = new TermIgnoreHandler(_ignoredErrorFactory);
            _removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);

            _documentReviewHandler = new TermReviewHandler(_ignoredErrorFactory);
            _removeInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);
        }

        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            // RemoveChildless is also set in the initializer; the following lines configure the
            // result before any groups are added.
            var dataResult = new DataResult(Id, dispatcher) { RemoveChildless = true };
            dataResult.RemoveChildless = true;
            dataResult.RemoveResultChildrenCount = 2;

            // Adds or overwrites the caption under this filter's Id, so a second call with a new
            // caption replaces the old one rather than throwing on a duplicate key.
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }

            // Reads the caption just stored, so the header always matches the stringCaption passed
            // in.
            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);
            dataResult.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();
            dataResult.DataDelegates = GetMenuCommands();

            return dataResult;
        }

        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            // The context must be injected before the Common calls below, because the handlers and
            // removers they receive rely on it.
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

            // Builds and caches the per-document ignore list; the Ignored checks in the loading
            // code read this cached list back through Common.
            Common.CreateAndCacheTermsDefinedInconsistentFormattingDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            // Same for the reviewed-term list, which ChildTermWasReviewed reads when results are
            // populated.
            Common.CreateAndCacheTermsDefinedInconsistentFormattingDocumentReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);

            // Runs before the removal pass, so the unfiltered cache already exists and has been
            // handed to the factory when RemoveInvalidIgnoresAndReviews runs.
            CacheDataResult(dispatcher);

            RemoveInvalidIgnoresAndReviews();

            // loadAll is false here, so parents and children found in either ignore list are left
            // out of the visible result.
            LoadResults(dataResult, false);
        }

        /// <summary>
        /// Overridable; the ignore remover runs first, then the review remover.
        /// </summary>
        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            _removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            _removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();
        }

        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {
            // When the refresh was triggered by an ignore or review action, the existing cache is
            // kept instead of being rebuilt, so CachedDataResult still reflects the earlier full
            // run.
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview)
            {
                CachedDataResult = new DataResult(Id + "Cache", dispatcher);
                LoadResults(CachedDataResult, true);

                _ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }

        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            // The run data must already hold these keys; unboxing a missing max length into int
            // throws, and casting a missing dictionary yields null.
            var intMaxLengthDescription = (int)DataObjectIQ.GetRunData("rd_intMaxLengthDescription");
            var tocParagraphExclusions = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toc_paragraphs");
            var toaParagraphExclusions = (Dictionary<int, bool>)DataObjectIQ.GetRunData("rd_dictionary_toa_paragraphs");

            // TOC and TOA paragraph hashes are merged into one lookup, so children in either kind
            // of paragraph are skipped.
            var dictionaryParagraphsEclusions = new Dictionary<int, bool>();
            ProcessHelpers.LoadExclusions(dictionaryParagraphsEclusions, tocParagraphExclusions);
            ProcessHelpers.LoadExclusions(dictionaryParagraphsEclusions, toaParagraphExclusions);

            // Everything loaded between this reset and the release call below is marked as present
            // (PopulateResult sets ExistsInCurrentResult); the release step acts on those marks.
            dataResult.RunReset_ExistsInCurrentResults(null);

            LoadResultsTermsDefinedOff(dataResult, loadAll, DataObjectIQ.GetRunDescriptions(eDescriptionType.TermsDefined), DocumentIQ.GetComparisonGroupTextPosition(), dictionaryParagraphsEclusions, intMaxLengthDescription);

            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        private void LoadResultsTermsDefinedOff(DataResult dataResult, bool loadAll, IEnumerable<DescriptionIQ> descriptionsIQ, Comparison<GroupWordsIQ> comparisonGroups, Dictionary<int, bool> dictionaryParagraphsEclusions, int intMaxLengthDescription)
        {
            // Keyed by parent group. The first description that lists a key wins, so later
            // descriptions with the same key are ignored; empty instance sets and Hyphen-type keys
            // are never added.
            var allInstances = new Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>>();
            foreach (var descriptionIQ in descriptionsIQ)
            {
                // The descriptions are requested by TermsDefined type, and this check filters them
                // again so only that type contributes.
                if (descriptionIQ.DescriptionType == eDescriptionType.TermsDefined)
                {
                    foreach (var instancesEntry in descriptionIQ.InstancesOff)
                    {
                        if (!allInstances.ContainsKey(instancesEntry.Key))
                        {
                            if (instancesEntry.Value.Count > 0 && instancesEntry.Key.Type != eGroupWordsIQType.Hyphen)
                            {
                                allInstances.Add(instancesEntry.Key, instancesEntry.Value);
                            }
                        }
                    }
                }
            }

           
            LoadResultsTermsDefinedCatalogInstancesOff(dataResult, loadAll, allInstances, comparisonGroups, dictionaryParagraphsEclusions, intMaxLengthDescription, true);
        }

        private void LoadResultsTermsDefinedCatalogInstancesOff(DataResult dataResult, bool loadAll, Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> dictionaryAllInstances, Comparison<GroupWordsIQ> comparisonGroups, Dictionary<int, bool> dictionaryParagraphsEclusions, int intMaxLengthDescription, bool boolClearParentsWithNoChildren)
        {
            // Parents are processed in comparison-group order, which decides which key survives
            // when two keys share the same text.
            var parents = dictionaryAllInstances.Keys.ToList();
            parents.Sort(comparisonGroups);

            // Tracks parent texts already handled. If keys A and B both have Text "Buyer", only
            // the first in sorted order is processed, and B's instances are never shown.
            var parentsTexts = new Hashtable();
            var hashtableCharactersMap = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.CharacterMap]["CharacterMap"][eSideFilterTriggersCollectionType.Text];
            var childrenPerParent = new List<GroupWordsIQ>();
            foreach (var parent in parents)
            {
                var parentText = new StringBuilder();
                parentText.Append(parent.Text);
                var stringTextParent = parentText.ToString();

                if (!parentsTexts.ContainsKey(stringTextParent))
                {
                    parentsTexts.Add(stringTextParent, stringTextParent);

                    // The display text may be truncated, while CreateParent keeps the full text as
                    // the second argument.
                    var stringTextParentCorrected = GetCorrectedText(intMaxLengthDescription, stringTextParent);
                    var parentGroupWordsIQ = CreateParent(parent, stringTextParentCorrected, hashtableCharactersMap);

                    // Only the visible pass drops ignored parents; the cache pass (loadAll true)
                    // keeps them.
                    if (!loadAll && ParentTermWasIgnored(parentGroupWordsIQ))
                    {
                        parentGroupWordsIQ.Dispose();
                        parentGroupWordsIQ = null;
                        continue;
                    }

                    foreach (var childEntry in dictionaryAllInstances[parent])
                    {
                        var child = childEntry.Value;
                        // Children whose paragraph hash is in the merged TOC/TOA set are excluded.
                        if (child.Words.Count > 0 && dictionaryParagraphsEclusions.ContainsKey(child.PositionStart.SentencePosition.ParagraphPosition.ParagraphPositionHash))
                        {
                            continue; // Exlude TOC-TOA locations for Off Definition terms.
                        }

                        // An instance in a paragraph flagged Uppercase is treated as a heading and
                        // skipped.
                        if (child.Words != null && child.Words.Count > 0 && child.Words[0].Sentence.Paragraph.Uppercase)
                        {
                            continue; // Consider as a heading.
                        }

                        // A new child object is created each time, so duplicates are detected
                        // through the list's equality check, not by reference.
                        var childGroupWordsIQ = CreateChild(child);
                        if (!loadAll && ChildTermWasIgnored(childGroupWordsIQ, parentGroupWordsIQ))
                        {
                            childGroupWordsIQ.Dispose();
                            childGroupWordsIQ = null;
                            continue;
                        }

                        // A duplicate child is disposed right away, so each parent gets at most
                        // one equal child.
                        if (!childrenPerParent.Contains(childGroupWordsIQ))
                            childrenPerParent.Add(childGroupWordsIQ);
                        else
                        {
                            childGroupWordsIQ.Dispose();
                            childGroupWordsIQ = null;
                        }
                    }

                    // A parent whose children were all filtered out is disposed and never added to
                    // the result.
                    if (childrenPerParent.Count > 0)
                    {
                        PopulateResult(parentGroupWordsIQ, childrenPerParent, dataResult);
                    } else
                    {
                        parentGroupWordsIQ.Dispose();
                    }

                    parentGroupWordsIQ = null;
                    // The list is reused for every parent, so it must be emptied before the next
                    // one.
                    childrenPerParent.Clear();
                }
            }
        }

        /// <summary>
        /// Cuts text longer than the limit and appends "...". With a limit of 5, "Agreement" (9
        /// characters) becomes "Agree..."; text of exactly 5 characters is unchanged. A negative
        /// limit makes Substring throw.
        /// </summary>
        private static string GetCorrectedText(int intMaxLengthDescription, string stringTextParent)
        {
            var stringTextParentCorrected = stringTextParent;
            if (stringTextParent.Length > intMaxLengthDescription)
            {
                stringTextParentCorrected = stringTextParent.Substring(0, intMaxLengthDescription) + "...";
            }

            return stringTextParentCorrected;
        }

        private GroupWordsIQ CreateChild(GroupWordsIQ group)
        {
            // Wraps the instance's words in a new group typed AcronymsWithPeriodNonSearchable; the
            // type is given in the constructor and set again in the initializer.
            var childGroupWordsIQ = new GroupWordsIQ(group.Words, eGroupWordsIQType.AcronymsWithPeriodNonSearchable, Dispatcher) { Type = eGroupWordsIQType.AcronymsWithPeriodNonSearchable };
            return childGroupWordsIQ;
        }

        private GroupWordsIQ CreateParent(GroupWordsIQ groupWordsIQ, string stringTextParentCorrected, Hashtable hashtableCharactersMap)
        {
            TextExtendedIQ textExtended, textAllExtended;
            // Extended text is built only for terms that contain symbols; otherwise both stay
            // null.
            if (groupWordsIQ.HasSymbols)
            {
                textExtended = new TextExtendedIQ(groupWordsIQ.RunsWordML, eCompareTypeSpacesHyphenes.None);
                textAllExtended = new TextExtendedIQ(groupWordsIQ.RunsWordML, eCompareTypeSpacesHyphenes.None);
            }
            else
            {
                textExtended = null;
                textAllExtended = null;
            }

            // The character map is attached only when extended text exists, so plain terms carry
            // no CharacterTranslation.
            var parentGroupWordsIQ = new GroupWordsIQ(stringTextParentCorrected, groupWordsIQ.Text, Dispatcher)
            {
                TextExtended = textExtended,
                TextAllExtended = textAllExtended,
                CharacterTranslation = textExtended == null ? null : hashtableCharactersMap,
            };

            return parentGroupWordsIQ;
        }

        private void PopulateResult(GroupWordsIQ parent, IEnumerable<GroupWordsIQ> children, DataResult dataResult)
        {
            // Passed by ref, so the call may replace parent with another instance; the child
            // checks below then run against whatever parent it holds.
            dataResult.AddGroupWordsIQ(ref parent);
            foreach (var child in children)
            {
                // A child that the parent already holds is not added again. The existing one is
                // marked present and the new copy is disposed.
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

            // A parent counts as present only while it has children; its reviewed state is then
            // derived from them.
            parent.ExistsInCurrentResult = parent.Children.Count != 0;
            parent.SetReviewedByChildren();
        }

        /// <summary>
        /// Returns the result of TermWasReviewed for this term.
        /// </summary>
        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {
            if (TermWasReviewed(term))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A top-level term (no Parent) is matched by its TextAll string; a nested term is matched
        /// as a GroupWordsIQ against the same cached review list.
        /// </summary>
        private bool TermWasReviewed(GroupWordsIQ term)
        {
            if (term.Parent == null)
            {
                var textAll = term.TextAll;
                return TermWasReviewedForCurrentDocument(textAll);
            }

            return TermWasReviewedForCurrentDocument(term);
        }

        protected bool TermWasReviewedForCurrentDocument(string term)
        {
            // Reads the review list that Process cached; the result depends on Process having run
            // for this DataObjectIQ.
            IgnoredTermList cachedUserReviewed = Common.GetCachedTermsDefinedInconsistentFormattingReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(term, cachedUserReviewed);
        }

        private bool TermWasReviewedForCurrentDocument(GroupWordsIQ child)
        {
            IgnoredTermList cachedUserReviewed = Common.GetCachedTermsDefinedInconsistentFormattingReviewedTermList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, cachedUserReviewed);
        }

        /// <summary>
        /// The parent argument is unused; only the child's own entry in the review list matters.
        /// </summary>
        protected virtual bool ChildTermWasReviewed(GroupWordsIQ child, GroupWordsIQ parent)
        {
            return TermWasReviewedForCurrentDocument(child);
        }

        /// <summary>
        /// Returns the result of TermWasIgnored, which checks both the per-document list and the
        /// per-user custom list.
        /// </summary>
        protected virtual bool ParentTermWasIgnored(GroupWordsIQ term)
        {
            if (TermWasIgnored(term))
            {
                return true;
            }

            return false;
        }

        protected virtual bool ChildTermWasIgnored(GroupWordsIQ child, GroupWordsIQ parent)
        {
            // A child is hidden if it is in the per-document ignore list or its TextAll is in the
            // user's custom list, stored under the same tag that AddToTheCustomList writes.
            if (TermWasIgnoredForCurrentDocument(child) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, child.TextAll, "IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stored parent terms hold a 64-bit hash of the parent text as a decimal string, so the
        /// trimmed parent TextAll is hashed and compared ordinally. It returns true on the first
        /// match and false for an empty list.
        /// </summary>
        protected bool ThereAreIgnoredInstancesWithSameParent(GroupWordsIQ parent)
        {
            IgnoredTermList ignoredTermsList = Common.GetCachedTermsDefinedInconsistentFormattingIgnoredErrorList(DataObjectIQ);
            foreach (IgnoredItem ignoredItem in ignoredTermsList.IgnoredItems)
            {
                var ignoredTerm = ignoredItem as IgnoredTerm;
                string parentTextAll = parent.TextAll.Trim();
                string stringParentTermHashCode = ignoredTerm.ParentTerm.Text;
                if (string.CompareOrdinal(parentTextAll.GetHashCode64().ToString(), stringParentTermHashCode) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same split as TermWasReviewed: top-level terms are matched by text, nested ones by
        /// group, and either may also match the user's custom list by TextAll.
        /// </summary>
        private bool TermWasIgnored(GroupWordsIQ term)
        {
            if (term.Parent == null)
            {
                var textAll = term.TextAll;
                return
                    TermWasIgnoredForCurrentDocument(textAll) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, textAll, "IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST");
            }

            return TermWasIgnoredForCurrentDocument(term) || Common.TermWasIgnoredForCurrentUser(DataObjectIQ, term.TextAll, "IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST");
        }

        private bool TermWasIgnoredForCurrentDocument(GroupWordsIQ child)
        {
            IgnoredTermList cachedUserIgnoredTerms = Common.GetCachedTermsDefinedInconsistentFormattingIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(child, cachedUserIgnoredTerms);
        }

        protected bool TermWasIgnoredForCurrentDocument(string term)
        {
            IgnoredTermList cachedUserIgnoredTerms = Common.GetCachedTermsDefinedInconsistentFormattingIgnoredErrorList(DataObjectIQ);
            return Common.TermExistInIgnoredList(term, cachedUserIgnoredTerms);
        }

        /// <summary>
        /// Builds identical menus for levels 0 and 1. Each entry maps a caption to {execute
        /// delegate, can-execute delegate}.
        /// </summary>
        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            var delegatesList = new Dictionary<int, Dictionary<string, object[]>>();

            Dictionary<string, object[]> menuItems = new Dictionary<string, object[]>();
            // The "ignore for current document" entry is left out whenever Common reports that the
            // disable file exists.
            if (!Common.DisableDocumentIgnoreFileExists())
            {
                menuItems.Add(Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(Ignore), new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument) });
            }
            menuItems.Add(Resources.ADD_TO_CUSTOM_LIST, new object[] { new Function_Bool_1P_GroupWordsIQ(AddToTheCustomList), new Function_Bool_1P_GroupWordsIQ(CanExecuteAddToTheCustomList) });
            menuItems.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.Review), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument) });
            menuItems.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument) });
            delegatesList.Add(0, menuItems);

            menuItems = new Dictionary<string, object[]>();
            if (!Common.DisableDocumentIgnoreFileExists())
            {
                menuItems.Add(Resources.IGNORE_FOR_CURRENT_DOCUMENT, new object[] { new Function_Bool_1P_GroupWordsIQ(Ignore), new Function_Bool_1P_GroupWordsIQ(CanExecuteIgnoreForCurrentDocument) });
            }
            menuItems.Add(Resources.ADD_TO_CUSTOM_LIST, new object[] { new Function_Bool_1P_GroupWordsIQ(AddToTheCustomList), new Function_Bool_1P_GroupWordsIQ(CanExecuteAddToTheCustomList) });
            menuItems.Add(Resources.MARK_AS_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.Review), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteReviewForCurrentDocument) });
            menuItems.Add(Resources.MARK_AS_NOT_REVIEWED, new object[] { new Function_Bool_1P_GroupWordsIQ(MarkAsNotReviewed), new Function_Bool_1P_GroupWordsIQ(_documentReviewHandler.CanExecuteUnReviewForCurrentDocument) });
            delegatesList.Add(1, menuItems);

            return delegatesList;
        }

        /// <summary>
        /// Removes the term from the cached reviewed list through the review handler.
        /// </summary>
        private bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            return _documentReviewHandler.NotReview(groupWordsIQ, Common.GetCachedTermsDefinedInconsistentFormattingReviewedTermList(DataObjectIQ), false);
        }

        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            return true;
        }

        /// <summary>
        /// The review mark is cleared first, so an ignored term does not stay in the reviewed list.
        /// </summary>
        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }

        /// <summary>
        /// Adds the term's TextAll to the user's custom ignore list, both in memory for this run
        /// and in the persisted storage file. It returns false when the text is already listed.
        /// </summary>
        public bool AddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            MarkAsNotReviewed(groupWordsIQ);
            bool addedToCustomList = true;
            // The three nested containers (customization side filter, tag and Text collection) are
            // created as needed, so the lookup on the Hashtable below cannot hit a missing key.
            if (!DataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.Customization))
            {
                DataObjectIQ.SideFiltersRun.Add(eSideFilterType.Customization, new Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>());
            }

            if (!DataObjectIQ.SideFiltersRun[eSideFilterType.Customization].ContainsKey("IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST"))
            {
                DataObjectIQ.SideFiltersRun[eSideFilterType.Customization].Add("IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST", new Dictionary<eSideFilterTriggersCollectionType, object>());
            }

            if (!DataObjectIQ.SideFiltersRun[eSideFilterType.Customization]["IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST"].ContainsKey(eSideFilterTriggersCollectionType.Text))
            {
                DataObjectIQ.SideFiltersRun[eSideFilterType.Customization]["IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST"].Add(eSideFilterTriggersCollectionType.Text, new Hashtable());
            }

            var addToTheCustomList = (Hashtable)DataObjectIQ.SideFiltersRun[eSideFilterType.Customization]["IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST"][eSideFilterTriggersCollectionType.Text];
            if (!addToTheCustomList.ContainsKey(groupWordsIQ.TextAll))
            {
                // The value is five empty strings; only the key (TextAll) is what
                // TermWasIgnoredForCurrentUser checks against.
                addToTheCustomList.Add(groupWordsIQ.TextAll, new[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });
                InsertSideTrigger(eSideFilterType.Customization.ToString(), "IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST", eSideFilterTriggersCollectionType.Text.ToString(), groupWordsIQ.TextAll);

                // The term is removed from its result level right away, so it disappears without
                // waiting for a reload.
                groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            }
            else
            {
                addedToCustomList = false;
            }

            // The view is refreshed even when nothing was added.
            Common.RefreshView(groupWordsIQ, false);

            return addedToCustomList;
        }

        /// <summary>
        /// Allowed only for top-level entries (LevelDeep 0), so individual instances cannot be
        /// added to the custom list.
        /// </summary>
        private bool CanExecuteAddToTheCustomList(GroupWordsIQ groupWordsIQ)
        {
            var boolValue = false;
            var intLevel = groupWordsIQ.LevelDeep;
            if (intLevel == 0)
            {
                boolValue = true;
            }

            return boolValue;
        }

        /// <summary>
        /// Writes the trigger to the user storage file only if the file already exists; if it is
        /// missing, nothing is persisted and only the in-memory list changes.
        /// </summary>
        private static void InsertSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            using (TermDefinitionStorage termDefGenericUserDataStorage = new TermDefinitionStorage())
            {
                FileInfo fileInfo = TermDefinitionStorage.USER_DATA_STORAGE_FILE;
                if (fileInfo.Exists)
                {
                    termDefGenericUserDataStorage.ReadXml(fileInfo.FullName);
                    // Single quotes in the trigger text are doubled for the DataTable filter
                    // expression; a row is added only when no row with the same type, tag,
                    // collection and text exists.
                    if (termDefGenericUserDataStorage.SideFilter.Select("FilterType='" + stringType + "' AND " + " Tag = '" + stringTag + "' AND " + "TriggerCollectionType = '" + stringTriggerCollectionType + "' AND " + "T0 = '" + stringTriggerText.Replace("'", "''") + "'").Length == 0)
                    {
                        // New rows get a fresh Guid and empty remaining columns, and the file is
                        // rewritten only when a row was added.
                        termDefGenericUserDataStorage.SideFilter.AddSideFilterRow(Guid.NewGuid(), stringType, stringTag, stringTriggerCollectionType, stringTriggerText, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                        termDefGenericUserDataStorage.WriteXml(fileInfo.FullName);
                    }
                }
            }
        }

    }
}
