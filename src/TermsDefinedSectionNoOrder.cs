/*
 * Flags terms in a document's definition section whose alphabetical order breaks against a
 * neighbour. Process first binds the ignore and review handlers and both RemoveInvalidItems
 * instances to the current run objects. It then builds and caches the document's ignored-error and
 * reviewed-term lists through Common, rebuilds an unfiltered cached result, prunes invalid ignores
 * and reviews, and loads the filtered result. LoadResults locates the section's paragraph range,
 * gathers unlinked Global "off" instances in two passes, and keeps the position-sorted in-section
 * terms that compare out of order. It adds one new group per flagged term. Menu commands let a
 * user ignore, review or un-review a result.
 */
namespace Symenex.Filters
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Threading;
    using IgnoredTerms;
    using static IQ.Build.Pluralization;
    using IQ.Build;
    using Function_Bool_1P_GroupWordsIQ = IQ.Build.Function_Bool_1P_GroupWordsIQ;

    public class TermsDefinedSectionNoOrder : IFilter
    {
        private readonly TermIgnoreHandler _documentIgnoreHandler;
        /// <summary>
        /// One factory is shared by both handlers and is given CachedDataResult each time the cache
        /// is rebuilt.
        /// </summary>
        private readonly IgnoredTermFactory _ignoredErrorFactory;
        /// <summary>
        /// There are two separate RemoveInvalidItems instances, one for ignored errors and one for
        /// reviewed terms. Process gives both the same DataObjectIQ and Dispatcher.
        /// </summary>
        private readonly IRemoveInvalidAndMapToLive _removeInvalidIgnoredErrorsAndMapToLive;
        private readonly TermReviewHandler _documentReviewHandler;
        private readonly IRemoveInvalidAndMapToLive _removeInvalidReviewedTermsAndMapToLive;

        public DataObjectIQ DataObjectIQ { get; set;}
        public object Document { get; set;}
        public Dispatcher Dispatcher { get; set;}
        public DataResult CachedDataResult { get;  set;}
        /// <summary>
        /// This is the runtime type name, so a subclass gets its own Id, its own data-description
        /// key and its own cache Id (Id + "Cache").
        /// </summary>
        public string Id { get { return GetType().Name; } }
        public string[] PreProcessors { get { 
                        return new[]
                   {
                       "LocateTermsDefinitions"
                       , "LocateSection"
                       , "LocateTermsInstances"
                       , "LoadDefinitionParagraphsPP"
                   }; }}
        public eRunScope RunScope { get { return eRunScope.Document; } }   

        public TermsDefinedSectionNoOrder()
        {
            // The factory is built first because both handlers take it.
            _ignoredErrorFactory = new IgnoredTermFactory(this);
            _documentIgnoreHandler = new TermIgnoreHandler(_ignoredErrorFactory);
            _removeInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);
            _documentReviewHandler = new TermReviewHandler(_ignoredErrorFactory);
            _removeInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);
        }

        /// <summary>
        /// Create a root node that later will be filled by data-results.
        /// </summary>
        /// <param name="stringCaption">Name of the filter, will show on GUI.</param>
        /// <param name="dispatcher">Dispatcher for objects that handle GUI.</param>
        /// <returns>The data result with headers set up.</returns>
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            // RemoveChildless is set only on this visible result; the cache built in
            // CacheDataResult is a bare DataResult.
            var dataResult = new DataResult(Id, dispatcher)
            {
                ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition(),
                RemoveChildless = true
            };

            // A repeated call replaces the caption stored under Id rather than adding the key
            // again.
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }
            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions,
                Id, string.Empty);
            // Menu commands come from the virtual GetMenuCommands, so subclasses supply their own
            // entries here.
            dataResult.DataDelegates = GetMenuCommands();
            return dataResult;
        }
        
        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            // LoadResults, the ignored and reviewed checks and the menu handlers all read these
            // properties, so they are set before anything else.
            DataObjectIQ = dataObjectIQ;
            Dispatcher = dispatcher;

            _documentIgnoreHandler.DocumentIQ = documentIQ;
            _documentIgnoreHandler.DataObjectIQ = dataObjectIQ;
            // Document is not a parameter: whatever the property holds when Process runs is passed
            // on, so it must be assigned beforehand.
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

            // The handlers and removers are wired before these calls, which receive them. The
            // ignored list is created before the reviewed list.
            Common.CreateAndCacheTermsDefinedSectionNoOrderDocumentIgnoredErrorList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentIgnoreHandler, _removeInvalidIgnoredErrorsAndMapToLive);
            Common.CreateAndCacheTermsDefinedSectionNoOrderDocumentReviewedTermList(dataObjectIQ, documentIQ, _ignoredErrorFactory, _documentReviewHandler, _removeInvalidReviewedTermsAndMapToLive);

            // The cache is rebuilt first, then invalid ignores and reviews are removed. Last, the
            // visible result loads with loadAll false, so ignores and reviews apply to it.
            CacheDataResult(dispatcher);

            RemoveInvalidIgnoresAndReviews();

            LoadResults(dataResult, false);
        }


        /// <summary>
        /// Ignored errors are cleaned before reviewed terms.
        /// </summary>
        protected virtual void RemoveInvalidIgnoresAndReviews()
        {
            _removeInvalidIgnoredErrorsAndMapToLive.RemoveInvalidAndMapToLive();
            _removeInvalidReviewedTermsAndMapToLive.RemoveInvalidAndMapToLive();
        }

        protected virtual void CacheDataResult(Dispatcher dispatcher)
        {        
            // When the view is refreshing because of an ignore or review, the previous cache and
            // the factory's reference to it are kept unchanged.
            if (!DataObjectIQ.RefreshViewDueToIgnoreOrReview) 
            {
                if (CachedDataResult != null)
                {
                    // The previous cache is disposed before it is replaced.
                    CachedDataResult.Dispose();
                }
                CachedDataResult = new DataResult(Id + "Cache", dispatcher);
                // With loadAll true, the cache holds every out-of-order term, whether or not it is
                // ignored or reviewed.
                LoadResults(CachedDataResult, true);           
                _ignoredErrorFactory.CachedDataResult = CachedDataResult;
            }
        }

        /// <summary>
        /// Load the results.
        /// </summary>
        /// <param name="dataResult">The result to process.</param>
        /// <param name="loadAll">Load everything found, otherwise ignore the ignores and reviewed.</param>
        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            // CheckIfFirstTermDefinition looks up line-break words in this hashtable by their hash
            // code.
            var hashtableTermDefinitions =  DataObjectIQ.GetRunDataHashtable
                                                            ("rd_hashtableDefinitions");

            // Global descriptions come first, then DefinitionTerm ones. The section range is found
            // from the latter and candidate terms from the former.
            var descriptionsIQ = new List<DescriptionIQ>();
            descriptionsIQ.AddRange(
                DataObjectIQ.GetRunDescriptions(eDescriptionType.Global));
            descriptionsIQ.AddRange(
                DataObjectIQ.GetRunDescriptions(eDescriptionType.DefinitionTerm));

            // The whole load runs between the reset and release calls on dataResult.
            dataResult.RunReset_ExistsInCurrentResults(null);

            LoadResultsDefinitionsOutOfOrder(dataResult, loadAll, descriptionsIQ,
                DocumentIQ.GetComparisonGroupPosition(), hashtableTermDefinitions);
            
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        private void LoadResultsDefinitionsOutOfOrder(DataResult dataResult, bool loadAll, List<DescriptionIQ> descriptionsIQ, Comparison<GroupWordsIQ> comparisonGroupsByPosition, Hashtable hashtableTermDefinitions)
        {           
            DescriptionIQ descriptionIQDefinition = null;
            var definitionSectionStart = -1;
            var definitionSectionEnd = -1;

            // The section range comes from the first DefinitionTerm description that has
            // instances. In its first non-empty instance, the first item gives the start as the
            // paragraph of its first word and the end as the paragraph of its last word. For
            // example, an item spanning paragraphs 40 to 95 gives the range 40..95.
            foreach (var descriptionIQ in descriptionsIQ)
            {
                if (descriptionIQ.DescriptionType == eDescriptionType.DefinitionTerm)
                {
                    descriptionIQDefinition = descriptionIQ; // there is only 1 Definition Description
                    if (descriptionIQDefinition.Instances.Count > 0)
                    {
                        foreach (var instance in descriptionIQDefinition.Instances)
                        {

                            foreach(var item in instance.Value)
                            {
                                definitionSectionStart = item.Value.Words[0].Position.ParagraphIndex;
                                definitionSectionEnd = item.Value.Words[item.Value.Words.Count - 1].Position.ParagraphIndex;
                                break;
                            }
                                                 
                            if(definitionSectionStart >= 0)
                            {
                                break;
                            }

                        }

                        // assuming there is only 1 section Definition
                        break;
                    }
                }
            }
            // Without a DefinitionTerm description or a found range, nothing is added to
            // dataResult.
            if(descriptionIQDefinition == null || definitionSectionStart < 0)
            {
                return;
            }

            // Flagged terms from both passes accumulate here.
            var groupWordIQSectionTermList = new List<GroupWordsIQ>();

            // get off terms in order, then get off terms out of order, need the order of each set to be consistent in filter results

            // the reason why I'm here is that we have an issue getting section terms that are "On" ... 
            // sometimes groupWordIQ.Words[0].PartOfDefinition is "on" and one of its words is inside: 
            // definitionSectionStart <= groupWordIQ.Words[0].ParagraphIndex && groupWordIQ.Words[0].ParagraphIndex <= definitionSectionEnd
            // and later the rest of the words get considered off (WordIQ.Off == true)

            for (var offOnSwitcheroo = 0; offOnSwitcheroo <2; offOnSwitcheroo++)
            {
                // Pass 0 takes Global descriptions of subtype Term, and pass 1 takes every other
                // subtype; linked descriptions are skipped in both. Each pass rebuilds this map of
                // InstancesOff keys, keeping the first value seen for a key and skipping keys of
                // type Other.
                var instancesOffOneOrMore = new Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>>();

                foreach (var descriptionIQIterate in descriptionsIQ)
                {
                    if (descriptionIQIterate.DescriptionType == eDescriptionType.Global && !descriptionIQIterate.Linked)
                    {
                        if ((offOnSwitcheroo == 0 && descriptionIQIterate.DescriptionSubtype == eDescriptionSubType.Term) ||
                             (offOnSwitcheroo != 0 && descriptionIQIterate.DescriptionSubtype != eDescriptionSubType.Term))
                        {
                            foreach (var instance in descriptionIQIterate.InstancesOff)
                            {
                                if (!instancesOffOneOrMore.ContainsKey(instance.Key))
                                {
                                    if (instance.Key.Type != eGroupWordsIQType.Other)
                                    {
                                        instancesOffOneOrMore.Add(instance.Key, instance.Value); // unique pair only
                                    }                                    
                                }
                            }
                        }
                    }
                }

                var instancesWithKeys = instancesOffOneOrMore.Keys.ToList<GroupWordsIQ>();

                // remove keys that are not for definitions
                // (for example caption ""Table 1-2.  This is a caption with C term in it), "1-2045" is a reference for the caption in the head of a table. Can't really do anything
                // with such cases.
                for (var i = instancesWithKeys.Count - 1; i >= 0; i--)
                {
                    // The loop walks backward so that RemoveAt does not shift indices not yet
                    // checked. Keys failing CheckIfFirstTermDefinition, including those with no
                    // words, are dropped.
                    if (!CheckIfFirstTermDefinition(instancesWithKeys[i], hashtableTermDefinitions))
                    {
                        instancesWithKeys.RemoveAt(i);
                    }
                }

                // Sorting by document position makes list neighbours text neighbours, which the
                // order checks below rely on.
                instancesWithKeys.Sort(comparisonGroupsByPosition);

                var definitionSectionStartHit = false;

                for (var i = 0; i < instancesWithKeys.Count; i++)
                {
                    // A term is in the section when its first word is PartOfDefinition, that
                    // word's paragraph is at or after the start, and its last word's paragraph is
                    // at or before the end.
                    var groupWordIQDefinition = instancesWithKeys[i];

                    // find the definitions / terms in the definition section

                    if(groupWordIQDefinition.Words[0].PartOfDefinition && 
                        definitionSectionStart <= groupWordIQDefinition.Words[0].Position.ParagraphIndex && 
                        groupWordIQDefinition.Words[groupWordIQDefinition.Words.Count - 1].Position.ParagraphIndex <= definitionSectionEnd) // last line, not just first
                    {
                        // The first in-section term has no predecessor, so it is compared with the
                        // next in-section term, skipping any terms outside the section. If there
                        // is no such term, it is not flagged.
                        if(!definitionSectionStartHit)
                        {
                            definitionSectionStartHit = true;

                            // find the next term in definition, see if out of order...

                            var groupWordIQDefinitionPost = false;
                            var j = i + 1;

                            while (j < instancesWithKeys.Count)
                            {
                                if(instancesWithKeys[j].Words[0].PartOfDefinition && 
                                    definitionSectionStart <= instancesWithKeys[j].Words[0].Position.ParagraphIndex &&
                                    instancesWithKeys[j].Words[instancesWithKeys[j].Words.Count - 1].Position.ParagraphIndex <= definitionSectionEnd)
                                {
                                    groupWordIQDefinitionPost = true;
                                    break;
                                }

                                j++;
                            }

                            if (groupWordIQDefinitionPost)
                            {
                                var groupWordIQDefinitionNextTemp = instancesWithKeys[j];

                                // Arguments go to CheckIfTermsWithSignsShouldBeSkipped as (next,
                                // current), and its Item2 and Item3 come back as (current, next).
                                var definitionTermNormalized = NormalizeStringForOrderComparison(groupWordIQDefinition.TextFromWords);
                                var definitionTermNextNormalized = NormalizeStringForOrderComparison(groupWordIQDefinitionNextTemp.TextFromWords);

                                var termsWithSigns = CheckIfTermsWithSignsShouldBeSkipped(definitionTermNextNormalized, definitionTermNormalized);

                                if(!termsWithSigns.Item1)
                                {
                                    if(!string.IsNullOrEmpty(termsWithSigns.Item2) && !string.IsNullOrEmpty(termsWithSigns.Item3))
                                    {
                                        definitionTermNormalized = termsWithSigns.Item2;
                                        definitionTermNextNormalized = termsWithSigns.Item3;
                                    }

                                    // The test is >= 0 here, so a first term equal to the next one
                                    // is flagged. For example, "Term" followed by "term" compares
                                    // 0 under OrdinalIgnoreCase and is added, and "Beta" followed
                                    // by "Alpha" compares above 0 and is added.
                                    if (string.Compare(definitionTermNormalized, definitionTermNextNormalized, StringComparison.OrdinalIgnoreCase) >= 0) /* out of order */
                                    {
                                        groupWordIQSectionTermList.Add(groupWordIQDefinition);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Each later in-section term is compared with the entry just before it
                            // in the sorted list, which need not itself lie in the section.
                            var groupWordIQDefinitionTemp = instancesWithKeys[i - 1];

                            var definitionTermNormalized = NormalizeStringForOrderComparison(groupWordIQDefinitionTemp.TextFromWords);
                            var definitionTermNextNormalized = NormalizeStringForOrderComparison(groupWordIQDefinition.TextFromWords);

                            var termsWithSigns = CheckIfTermsWithSignsShouldBeSkipped(definitionTermNextNormalized, definitionTermNormalized);

                            if (!termsWithSigns.Item1)
                            {
                                if (!string.IsNullOrEmpty(termsWithSigns.Item2) && !string.IsNullOrEmpty(termsWithSigns.Item3))
                                {
                                    definitionTermNormalized = termsWithSigns.Item2;
                                    definitionTermNextNormalized = termsWithSigns.Item3;
                                }

                                // The test is strictly > 0: "Beta" after "Alpha" is in order,
                                // "Alpha" after "Beta" is flagged, and an equal pair is not
                                // flagged at this step. Only the later term of a pair is added.
                                if (string.Compare(definitionTermNormalized, definitionTermNextNormalized, StringComparison.OrdinalIgnoreCase) > 0) /* out of order */
                                {
                                    groupWordIQSectionTermList.Add(groupWordIQDefinition);
                                }
                            }
                        }
                    }
                }
            }
           
            // we want the same order here for no order filters.
            groupWordIQSectionTermList.Sort(comparisonGroupsByPosition);

            // The character map is attached only to groups that get extended text.
            var charactermMap = (Hashtable)
                DataObjectIQ.SideFilters[eSideFilterType.RegularExpression]["CharacterMap"][eSideFilterTriggersCollectionType.Desired];

            foreach (var groupWordIQSectionTerm in groupWordIQSectionTermList)
            {              
                TextExtendedIQ wordMLTxtX = null;
                TextExtendedIQ wordMLtxtAllX = null;

                // Extended text is built from WordML runs only for terms with symbols, and
                // CharacterTranslation is set only in that case.
                if (groupWordIQSectionTerm.HasSymbols)
                {
                    wordMLTxtX = new TextExtendedIQ(groupWordIQSectionTerm.RunsWordML);
                    wordMLtxtAllX = new TextExtendedIQ(groupWordIQSectionTerm.RunsWordML);
                }

                // A new group is created per flagged term, with Text used for both text arguments
                // and the words added as type TermDefinedSection.
                var groupWordIQParentNew =
                    new GroupWordsIQ(groupWordIQSectionTerm.Text, groupWordIQSectionTerm.Text,
                        Dispatcher)
                    {
                        TextExtended = wordMLTxtX,
                        TextAllExtended = wordMLtxtAllX,
                        CharacterTranslation = (wordMLTxtX == null) ? null : charactermMap
                    };

                groupWordIQParentNew.AddWords(groupWordIQSectionTerm.Words, eGroupWordsIQType.TermDefinedSection);
               
                // Ignore and review filtering applies only to the visible load; the cache (loadAll
                // true) keeps every term and sets no review flag.
                if (!loadAll)
                {
                    if (ParentTermWasIgnored(groupWordIQParentNew))
                    {
                        // An ignored term's new group is never added, so it is disposed here.
                        groupWordIQParentNew.Dispose();
                        continue;
                    }

                    groupWordIQParentNew.IsReviewed = ParentTermWasReviewed(groupWordIQParentNew);
                }

                dataResult.AddGroupWordsIQ(ref groupWordIQParentNew);
            }
        }
        /// <summary>
        /// Compares the two terms after ToWithoutSignsChange.Change. Item1 true means the order
        /// comparison is skipped. Otherwise Item2 (current) and Item3 (next) are the converted
        /// strings to compare, or empty when the normalized originals are used.
        /// </summary>
        private static Tuple<bool, string, string> CheckIfTermsWithSignsShouldBeSkipped(string termDefinitionNext, string termDefinition)
        {
            var toWithoutSignsChange = new ToWithoutSignsChange();
            var wordsTemp = new Words(new[] { TextExtendedIQ.FromStringWithNoFormatting(termDefinitionNext) });
            var wordsTempNewHigh = toWithoutSignsChange.Change(wordsTemp, -1);

            var wordsTemp2 = new Words(new[] { TextExtendedIQ.FromStringWithNoFormatting(termDefinition) });
            var wordsTempNewLow = toWithoutSignsChange.Change(wordsTemp2, -1);

            // If either conversion returns null, nothing is skipped and the originals are kept.
            if (wordsTempNewHigh == null || wordsTempNewLow == null)
            {
                return new Tuple<bool, string, string>(false, string.Empty, string.Empty); ;
            }

            var termDefinitionLow = wordsTempNewLow.ToString();
            var termDefinitionHigh = wordsTempNewHigh.ToString();

            // The conversion counts as applied only when both strings changed length. If either
            // kept its length, the originals are compared.
            if (wordsTemp2.ToString().Length != termDefinitionLow.Length &&
                            wordsTemp.ToString().Length != termDefinitionHigh.Length)
            {
                // skip list
                if (string.Compare(termDefinitionLow, termDefinitionHigh, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // if the two expansions are the same, then don't do nothing...
                    return new Tuple<bool, string, string>(true, string.Empty, string.Empty); ;
                }
                else
                {
                    // Differing converted forms replace the originals for the comparison.
                    return new Tuple<bool, string, string>(false, termDefinitionLow, termDefinitionHigh); ;
                }
            }
            else
            {
                return new Tuple<bool, string, string>(false, string.Empty, string.Empty); ;
            }
        }
        /// <summary>
        /// Strips possessive and optional-plural endings in either case before ordering, e.g.
        /// "Device’s" becomes "Device" and "Command(s)" becomes "Command". The replacements apply
        /// anywhere in the string, not only at the end.
        /// </summary>
        private string NormalizeStringForOrderComparison(string str)
        {
            var stringBuilder = new StringBuilder(str);

            stringBuilder.Replace("’s", "")
                .Replace("’S", "")
                .Replace("'s", "")
                .Replace("'S", "")
                .Replace("(s)", "")
                .Replace("(S)", "");

            return stringBuilder.ToString();
        }

        // prevent a found issue at: 16-085 Tables with terms that are "out of order" even though they are not, this happens for example in section 15.4.6 when explaining what happens when a command word is used in a table.
        private bool CheckIfFirstTermDefinition(GroupWordsIQ groupWordIQDefinition, Hashtable hashtableTermDefinitions)
        {
            // A term counts as first only if no earlier word in its paragraph, walking back
            // through PreviousParagraphWord, is a LineBreak whose hash code is in the definitions
            // hashtable. A term with null or empty Words is never first.
            var firstTermDef = true;

            if (groupWordIQDefinition.Words != null && groupWordIQDefinition.Words.Count > 0)
            {
                var wordIQIterate = groupWordIQDefinition.Words[0].PreviousParagraphWord;

                while (wordIQIterate != null)
                {
                    if (wordIQIterate.WordType == eWordType.LineBreak &&
                        hashtableTermDefinitions.ContainsKey(wordIQIterate.GetHashCode()))
                    {
                        firstTermDef = false;
                        break;
                    }
                    else
                    {
                        wordIQIterate = wordIQIterate.PreviousParagraphWord;
                    }
                }
            }
            else
            {
                firstTermDef = false;
            }

            return firstTermDef;
        }
        /// <summary>
        /// This is virtual so subclasses can change which terms LoadResults skips; here it checks
        /// the document's cached ignored-error list.
        /// </summary>
        protected virtual bool ParentTermWasIgnored(GroupWordsIQ parentNew)
        {          
            return TermWasIgnored(parentNew) ? true : false;
        }

        protected bool TermWasIgnored(GroupWordsIQ groupWord)
        {          
            return TermWasIgnoredForCurrentDocument(groupWord);          
        }

        protected bool TermWasIgnoredForCurrentDocument(GroupWordsIQ groupWord)
        {
            var termList = Common.GetCachedTermsDefinedSectionNoOrderIgnoredErrorList(DataObjectIQ);
            // The lookup is by TextAll.
            var node = groupWord.TextAll;
            return Common.TermExistInIgnoredList(node, termList);           
        }

        protected virtual bool ParentTermWasReviewed(GroupWordsIQ term)
        {          
            return TermWasReviewed(term) ? true : false;
        }

        protected bool TermWasReviewed(GroupWordsIQ term)
        {                      
            return TermWasReviewedForCurrentDocument(term);           
        }
        protected bool TermWasReviewedForCurrentDocument(GroupWordsIQ child)
        {
            var termList = Common.GetCachedTermsDefinedSectionNoOrderReviewedTermList(DataObjectIQ);
            // Unlike the ignore check, the whole group is passed here rather than its TextAll.
            return Common.TermExistInIgnoredList(child, termList);
        }

        protected virtual Dictionary<int, Dictionary<string, object[]>> GetMenuCommands()
        {
            // Entries map a label to an [execute, can-execute] pair, all in one group under key 0.
            // The ignore entry is left out entirely when Common.DisableDocumentIgnoreFileExists()
            // returns true, while both review entries are always present.
            var dataDelegatesSingle = new Dictionary<string, object[]>();
            if (!Common.DisableDocumentIgnoreFileExists())
            {
                dataDelegatesSingle.Add(Properties.Resources.IGNORE_FOR_CURRENT_DOCUMENT, new
                                        object[] { (Function_Bool_1P_GroupWordsIQ)Ignore, (Function_Bool_1P_GroupWordsIQ)CanExecuteIgnoreForCurrentDocument });
            }          

            dataDelegatesSingle.Add(Properties.Resources.MARK_AS_REVIEWED, new object[] { (Function_Bool_1P_GroupWordsIQ)_documentReviewHandler.ReviewParentOnly, (Function_Bool_1P_GroupWordsIQ)_documentReviewHandler.CanExecuteReviewForCurrentDocument });
            dataDelegatesSingle.Add(Properties.Resources.MARK_AS_NOT_REVIEWED, new object[] {(Function_Bool_1P_GroupWordsIQ) MarkAsNotReviewed , (Function_Bool_1P_GroupWordsIQ)_documentReviewHandler.CanExecuteUnReviewForCurrentDocument });

            return new Dictionary<int, Dictionary<string, object[]>>
            {
                {
                    0,
                    dataDelegatesSingle
                }
            };

        }

        protected bool MarkAsNotReviewed(GroupWordsIQ groupWordsIQ)
        {
            // The final true is passed to NotReviewParentOnly along with the cached reviewed-term
            // list.
            return _documentReviewHandler.NotReviewParentOnly(groupWordsIQ, Common.GetCachedTermsDefinedSectionNoOrderReviewedTermList(DataObjectIQ), true);
        }

        private void MarkAsNotReviewedGroup(GroupWordsIQ groupWordsIQ)
        {
            // Uses an ordinal, case-sensitive TextAll match over ResultsWatch, so every watched
            // result with exactly this text is un-reviewed.
            foreach (var result in groupWordsIQ.DataResult.ResultsWatch)
            {
                if (string.Compare(result.TextAll, groupWordsIQ.TextAll, StringComparison.Ordinal) == 0)
                {
                    MarkAsNotReviewed(result);
                }
            }
        }

        private bool CanExecuteIgnoreForCurrentDocument(GroupWordsIQ groupWordsIQ)
        {
            // Always enabled; whether the ignore command exists at all is decided in
            // GetMenuCommands.
            return true;
        }

        private bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            // All same-text results are un-reviewed before the ignore is recorded, and the
            // handler's result is returned.
            MarkAsNotReviewedGroup(groupWordsIQ);
            return _documentIgnoreHandler.Ignore(groupWordsIQ);
        }
    }
}
