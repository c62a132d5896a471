/*
 * Finds, splits, caches and retracts candidate terms for the terms-used-not-defined check.
 * GetCandidatesForTermsFiltered walks words in position order, skips words that cannot start a
 * term, and builds candidate groups, splitting them at commas where IsNeedToSplitCandidateByComma
 * allows. ProcessCandidatesForLocations cuts groups at location exclusion words taken from the
 * side filters. ProcessCandidatesWithTermCandidatesFollower drops candidates that a
 * TermCandidatesFollower rejects or reports as outdated, and CleanCacheTermsUsedNotDefined removes
 * them from the cached flat and by-category results while asking for their paragraphs to be
 * reprocessed. CacheTermsUsedNotDefined refills those same two caches, which are reached through
 * the shared _dataObjectIQ field.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Threading;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions;
using Symenex.Helpers;
using Symenex.Logging;

namespace Symenex.Filters.PreProcessors
{
    ///<summary>
    /// This class searches the existing Terms Used, while those terms were not defined in the document under analysis.
    ///</summary>
    public partial class TermsUsedNotDefined : IPreProcessor
    {
        /// <summary>
        /// Drops candidates that the follower rejects or reports as outdated, both from groupWords
        /// and from the cached results. Candidates are grouped by text before validation, so the
        /// groups can be compared with whatever texts survive it.
        /// </summary>
        private void ProcessCandidatesWithTermCandidatesFollower(List<GroupWordsIQ> groupWords,
            TermCandidatesFollower termCandidatesFollower, Hashtable hashtableInstances)
        {
            // Maps each distinct text to every candidate that carries it; for example, two "Buyer"
            // groups and one "Seller" give the key Buyer with 2 entries and the key Seller with 1.
            var candidatesGrouped = new Dictionary<string, List<GroupWordsIQ>>();
            foreach (var currentGroupWord in groupWords)
            {
                var groupWordText = currentGroupWord.Text;
                if (candidatesGrouped.ContainsKey(groupWordText))
                {
                    candidatesGrouped[groupWordText].Add(currentGroupWord);
                }
                else
                {
                    candidatesGrouped.Add(groupWordText, new List<GroupWordsIQ> { currentGroupWord });
                }
            }
            // This call must come after the grouping above, because candidatesGrouped keeps the
            // snapshot taken before it, and the texts read back from groupWords below are compared
            // against that snapshot.
            termCandidatesFollower.ValidateExistingInstances(groupWords, hashtableInstances);
            // The result is used as a text-keyed dictionary of group lists, like
            // candidatesGrouped, so it is cleaned from the cache and removed from groupWords in
            // the same way.
            var possibleOutdatedGroups = termCandidatesFollower.GetPossibleOutOfDateGroup(candidatesGrouped.Keys.ToList());
            // remove the ones already validated, this way we can continue to process the non rejected ones
            var groupWordsTextsAfterValidation = groupWords
                                                    .Where(x => !string.IsNullOrWhiteSpace(x.Text))
                                                    .Select(x => x.Text)
                                                    .Distinct();
            {
                // removed already validated ones from outdated results
                var terminatedGroups = candidatesGrouped
                        .Where(x => !groupWordsTextsAfterValidation.Contains(x.Key))
                    .ToDictionary(k => k.Key, v => v.Value);

                // terminatedGroups holds texts that were present before validation but are absent
                // or blank afterwards; if only "Seller" remains, the Buyer key and both its groups
                // land here. The text query is deferred, so it is enumerated inside ToDictionary,
                // before any removal below.
                CleanCacheTermsUsedNotDefined(terminatedGroups);
                CleanCacheTermsUsedNotDefined(possibleOutdatedGroups);

                // remove outdated and terminated from candidates group
                foreach (var o in terminatedGroups.SelectMany(x => x.Value))
                {
                    // Contains guards the removal, so a group that is no longer in the list is
                    // skipped, for example one already removed by the first loop.
                    if (groupWords.Contains(o))
                    {
                        groupWords.Remove(o);
                    }
                }
                foreach (var o in possibleOutdatedGroups.SelectMany(x => x.Value))
                {
                    if (groupWords.Contains(o))
                    {
                        groupWords.Remove(o);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each candidate whose text contains a location exclusion with the pieces
        /// produced by splitting it at its first excluded word, keeping them at the same place in
        /// the list. It returns early when the side filter has no LocationsExclusions entry or that
        /// entry holds no words.
        /// </summary>
        private void ProcessCandidatesForLocations(List<GroupWordsIQ> groupWords, Dispatcher dispatcher)
        {
            if (!(DataObjectIQ.SideFilters[eSideFilterType.FilterTermsUsedNotDefined].ContainsKey("LocationsExclusions")))
            {
                return;
            }
            // A missing or non-Hashtable Words entry becomes an empty table, and the next check
            // turns that into an early return.
            var locationsExclusionsList = (DataObjectIQ.SideFilters[eSideFilterType.FilterTermsUsedNotDefined]["LocationsExclusions"][eSideFilterTriggersCollectionType.Words] as Hashtable) ?? new Hashtable();
            if (locationsExclusionsList.Count == 0)
            {
                return;
            }

            // The loop walks backwards, so the pieces inserted at index i and after are never
            // visited again; it moves on to i-1.
            for (int i = groupWords.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ currentGroupWordValue = groupWords[i];
                if (CheckIfTermContainsLocationsExclusions(currentGroupWordValue, locationsExclusionsList))
                {
                    // The pieces are inserted one after another starting at this position, so they
                    // keep the order the split returned.
                    int position = groupWords.IndexOf(currentGroupWordValue);
                    groupWords.Remove(currentGroupWordValue);
                    int j = position;

                    IEnumerable<GroupWordsIQ> newTermCandidates = SplitWordsByExclusionWordsForLocations(currentGroupWordValue, locationsExclusionsList, dispatcher);
                    foreach (GroupWordsIQ groupWord in newTermCandidates)
                    {
                        groupWords.Insert(j, groupWord);
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the candidate's text contains, ignoring case, the third element of any
        /// string-array value in the exclusion table; values that are not arrays are skipped.
        /// IndexOf must be greater than zero, so an exclusion found only at the very start of the
        /// text does not count.
        /// </summary>
        private bool CheckIfTermContainsLocationsExclusions(GroupWordsIQ groupWord, Hashtable exclusionList)
        {
            foreach (var o in exclusionList.Keys)
            {
                var currentValue = exclusionList[o] as string[];
                if (currentValue != null && groupWord.Text.IndexOf(currentValue[2].ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits a candidate at its first word whose TextNormalized is a key of the exclusion
        /// table, giving at most two groups: the words before that word, and the tail starting at
        /// it. For example, words A, B, X, C with X excluded give [A, B] and [X, C]. If the first
        /// word is excluded, a single group [X, C] results, and with no excluded word a single
        /// group holds all the words.
        /// </summary>
        private static IEnumerable<GroupWordsIQ> SplitWordsByExclusionWordsForLocations(GroupWordsIQ groupWord, Hashtable locationsExclusionsList, Dispatcher dispatcher)
        {
            List<GroupWordsIQ> result = new List<GroupWordsIQ>();
            // Only the keys are copied, because membership is tested against each word's
            // TextNormalized and the values play no part here.
            var exclusions = new Hashtable();
            foreach (var key in locationsExclusionsList.Keys)
            {
                exclusions.Add(key, key);
            }
            GroupWordsIQ newElement = null;
            for (int i = 0; i < groupWord.Words.Count; i++)
            {
                if (!exclusions.Contains(groupWord.Words[i].TextNormalized))
                {
                    if (newElement == null)
                    {
                        newElement = new GroupWordsIQ(groupWord.Words[i], groupWord.Type, dispatcher);
                    }
                    else
                    {
                        newElement.AddWord(groupWord.Words[i]);
                    }
                }
                else
                {
                    if (newElement != null)
                    {
                        // Trimming and rear clean-up apply only to pieces with more than one word;
                        // the leading piece is also cleaned from the rear, while the final piece
                        // below is only trimmed.
                        if (newElement.Words.Count > 1)
                        {
                            newElement.TrimLeft();
                            newElement.TrimRight();
                            RemoveSpacesOrWordsNotCapitalized_MixedCapAndNotUppercaseFromRear(newElement);
                        }
                        result.Add(newElement);
                    }
                    // The tail from the excluded word to the end becomes the last piece. Setting i
                    // to the count ends the loop, so later exclusion words in the tail are not
                    // split again.
                    newElement = new GroupWordsIQ(groupWord.Words.GetRange(i, groupWord.Words.Count - i), groupWord.Type, dispatcher);
                    i = groupWord.Words.Count;
                }
            }

            if (newElement != null)
            {
                if (newElement.Words.Count > 1)
                {
                    newElement.TrimLeft();
                    newElement.TrimRight();
                }
                result.Add(newElement);
            }
            return result;
        }

        /// <summary>
        /// Keeps uppercase alphabetical words whose character count equals stateAbbrLength exactly;
        /// with 2, a two-letter all-caps word stays and a three-letter one is dropped.
        /// </summary>
        private static List<WordIQ> GetWordsThatAreUppercaseAndMatchesLength(List<WordIQ> listWords, int stateAbbrLength)
        {
            return DocumentIQ.ApplyFilters(listWords, eWordParagraphPlacement.Anywhere, eCase.Uppercase, eWordSentencePosition.Anywhere)
                .Where(w => w.WordType == eWordType.Alphabetical && w.CharactersList.Count == stateAbbrLength)
                .ToList();
        }

        /// <summary>
        /// Returns, in source order, the words that belong to none of the given groups; the HashSet
        /// makes each lookup constant-time instead of rescanning every group.
        /// </summary>
        private List<WordIQ> ExcludeWordsFromGroupWords(IEnumerable<WordIQ> source, IEnumerable<GroupWordsIQ> groupWords)
        {
            var wordsIncludedInGroupWords = new HashSet<WordIQ>(groupWords.SelectMany(x => x.Words));
            return source
                .Where(x => !wordsIncludedInGroupWords.Contains(x))
                .ToList();
        }

        /// <summary>
        /// Narrows the word list through a fixed chain of filters, each taking the previous result:
        /// paragraphs in toaParagraphs, then in tocParagraphs, then the ignored-words side filter,
        /// then the definitions, instances and instances-off tables. Every filter is called with
        /// level + 1.
        /// </summary>
        private List<WordIQ> ExcludeAllExistingWords(string rootFunction, int level, string filter,
                                                    List<WordIQ> wordsStateCandidates, Dictionary<int,bool> toaParagraphs, Dictionary<int, bool> tocParagraphs, 
                                                    Hashtable hashtableDefinitions, Hashtable hashtableInstances, Hashtable hashtableInstancesOff)
        {
            var newLevel = level + 1;
  
            wordsStateCandidates = DocumentIQ.ApplyFiltersBasedOnParagraphPosition(rootFunction, newLevel, filter,
                                                                                   "ExcludeAllExistingWords",
                                                                                   wordsStateCandidates,
                                                                                   toaParagraphs);

            wordsStateCandidates = DocumentIQ.ApplyFiltersBasedOnParagraphPosition(rootFunction, newLevel, filter,
                                                                                   "ExcludeAllExistingWords",
                                                                                   wordsStateCandidates,
                                                                                   tocParagraphs);
        
            // Each lookup in this chain is checked for presence and null before the next indexer
            // is used, so the ignored-words filter is skipped, not failed, when any level is
            // absent.
            if (DataObjectIQ.SideFilters.ContainsKey(eSideFilterType.SFTermsUsedNotDefined) &&
                DataObjectIQ.SideFilters[eSideFilterType.SFTermsUsedNotDefined] != null &&
                DataObjectIQ.SideFilters[eSideFilterType.SFTermsUsedNotDefined].ContainsKey(WordsIgnored) &&
                DataObjectIQ.SideFilters[eSideFilterType.SFTermsUsedNotDefined][WordsIgnored] != null &&
                DataObjectIQ.SideFilters[eSideFilterType.SFTermsUsedNotDefined][WordsIgnored]
                .ContainsKey(eSideFilterTriggersCollectionType.Words) &&
                DataObjectIQ.SideFilters[eSideFilterType.SFTermsUsedNotDefined][WordsIgnored][
                    eSideFilterTriggersCollectionType.Words] != null)
            {
                wordsStateCandidates = DocumentIQ.ApplyFiltersBasedOnWords(rootFunction, newLevel, filter, "ExcludeAllExistingWords",
                                                                  wordsStateCandidates,
                                                                  (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.SFTermsUsedNotDefined][WordsIgnored][eSideFilterTriggersCollectionType.Words]);
            }

            wordsStateCandidates = DocumentIQ.ApplyFiltersBasedOnWordHash(rootFunction, newLevel, filter, "ExcludeAllExistingWords",
                                                                  wordsStateCandidates, hashtableDefinitions);

            wordsStateCandidates = DocumentIQ.ApplyFiltersBasedOnWordHash(rootFunction, newLevel, filter, "ExcludeAllExistingWords",
                                                                  wordsStateCandidates, hashtableInstances);

            wordsStateCandidates = DocumentIQ.ApplyFiltersBasedOnWordHash(rootFunction, newLevel, filter, "ExcludeAllExistingWords",
                                                                  wordsStateCandidates, hashtableInstancesOff);
            // ToList hands the caller a new list.
            return wordsStateCandidates.ToList();
        }

        /// <summary>
        /// Publishes candidates to two cached results, a flat list and a category tree. Each is
        /// reset with RunReset_ExistsInCurrentResults, refilled, and then passed to
        /// RunReleaseFromGui_BasedOn_ExistsInCurrentResults only after all current entries are
        /// added. The caches are looked up through the _dataObjectIQ field, while the reset
        /// receives the dataObjectIq parameter.
        /// </summary>
        private void CacheTermsUsedNotDefined(IEnumerable<GroupWordsIQ> processedGroupWords, SortedList<string, List<GroupWordsIQ>> termsByCategory, DataObjectIQ dataObjectIq)
        {
            DataResult resultTermsUsedNotDefinedList = Common.GetCachedTermsUsedNotDefinedList(_dataObjectIQ);
            resultTermsUsedNotDefinedList.RunReset_ExistsInCurrentResults(dataObjectIq);
            foreach (GroupWordsIQ currentGroupWordValue in processedGroupWords)
            {
                // Each entry is a new group over the same Words, retyped as TermsUsedNotDefined.
                GroupWordsIQ newValue = new GroupWordsIQ(currentGroupWordValue.Words, eGroupWordsIQType.TermsUsedNotDefined, _dispatcher);
                resultTermsUsedNotDefinedList.AddGroupWordsIQ(ref newValue);
            }
            resultTermsUsedNotDefinedList.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();

            DataResult resultTermsUsedNotDefinedByCategory = Common.GetCachedTermsUsedNotDefinedByCategory(_dataObjectIQ);
            resultTermsUsedNotDefinedByCategory.RunReset_ExistsInCurrentResults(dataObjectIq);
            foreach (KeyValuePair<string, List<GroupWordsIQ>> currentGroup in termsByCategory)
            {
                // The category name serves as both constructor arguments of the parent group.
                GroupWordsIQ groupValue = new GroupWordsIQ(currentGroup.Key, currentGroup.Key, _dispatcher);
                groupValue.Type = eGroupWordsIQType.TermsUsedNotDefined;
                // Children are attached to the group that AddGroupWordsIQ returns, not to
                // groupValue.
                GroupWordsIQ group = resultTermsUsedNotDefinedByCategory.AddGroupWordsIQ(ref groupValue);
                foreach (GroupWordsIQ currentGroupWordValue in currentGroup.Value)
                {
                    GroupWordsIQ newValue = new GroupWordsIQ(currentGroupWordValue.Words, eGroupWordsIQType.TermsUsedNotDefined, _dispatcher);
                    group.AddGroupWordsIQ(newValue);
                }
            }
            resultTermsUsedNotDefinedByCategory.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();              
        }

        /// <summary>
        /// Removes every listed group from the flat cached list and from each category's children,
        /// requesting paragraph reprocessing for each removal. A group held in both places triggers
        /// the request more than once.
        /// </summary>
        private void CleanCacheTermsUsedNotDefined(Dictionary<string, List<GroupWordsIQ>> processedGroupWords)
        {
            var termsUsedNotDefinedList = Common.GetCachedTermsUsedNotDefinedList(_dataObjectIQ);
            var termsUsedNotDefinedByCategory = Common.GetCachedTermsUsedNotDefinedByCategory(_dataObjectIQ);
            // Category keys are copied once before the loops, so the removals below work over a
            // fixed set of categories.
            var terms = termsUsedNotDefinedByCategory.Results.Keys.ToList();

            foreach (var currentGroupWords in processedGroupWords)
            {
                foreach (var currentGroupWordValue in currentGroupWords.Value)
                {
                    if (termsUsedNotDefinedList.Results.ContainsKey(currentGroupWordValue))
                    {
                        AddParagraphsToReprocessBusinessLogic(currentGroupWordValue);
                        termsUsedNotDefinedList.Results.Remove(currentGroupWordValue);
                    }

                    foreach (var term in terms)
                    {
                        if (term.ChildrenWatch.Contains(currentGroupWordValue))
                        {
                            AddParagraphsToReprocessBusinessLogic(currentGroupWordValue);
                            term.RemoveGroupWordsIQ(currentGroupWordValue, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the document that owns the group's first word to reprocess that word's paragraph by
        /// sending a ReprocessPiece event carrying the paragraph's Position.Id. A group without a
        /// first word is ignored, and the event args are disposed once the request returns.
        /// </summary>
        private static void AddParagraphsToReprocessBusinessLogic(GroupWordsIQ processedGroupWordValue)
        {
            if (processedGroupWordValue.FirstWord == null)
            {
                return;
            }
            using (IQEventArgs args = new IQEventArgs("", eDocumentObject.Paragraph, eDocumentOperation.ReprocessPiece, null, new List<string> { processedGroupWordValue.FirstWord.Sentence.Paragraph.Position.Id }))
            {
                processedGroupWordValue.FirstWord.Sentence.Paragraph.Document.InformationRequest(args);
            }
        }

        /// <summary>
        /// Scans words and builds TermsUsedNotDefinedCandidates groups around them. Words that
        /// cannot start a term are recorded in hashtableProcessed, keyed by their hash code, so
        /// later scans skip them.
        /// </summary>
        private static List<GroupWordsIQ> GetCandidatesForTermsFiltered(string rootFunction, int level, List<WordIQ> words, Hashtable hashtableInstances, Dispatcher dispatcher, Hashtable hashtableProcessed)
        {
            var newLevel = level + 1;
            
            var possibleOutdatedGroups = new List<GroupWordsIQ>();
            
            // Sorting by position is done in place, so the caller's list order changes too.
            words.Sort(DocumentIQ.GetComparisonWordPosition());
            
            for (int i = 0; i < words.Count; i++)
            {
                Common.LogWord(rootFunction, level, words[i], "GetCandidatesForTermsFiltered", "##StartingProcess##_GetCandidatesForTermsFiltered");
                ParagraphIQ currentParagraph = words[i].Sentence.Paragraph;
                var hashOfWord = words[i].GetHashCode();
                // Words already recorded are skipped with no further work.
                if (WordIQ.AlreadyProcessed(rootFunction, newLevel, hashtableProcessed, words[i], "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered"))
                {
                    LogSkipMessage(rootFunction, newLevel, "GetCandidatesForTermsFiltered", words[i]);
                    continue;
                }
                // Single letters, "the", predefined numbering keywords and reference-pattern words
                // are recorded as processed and skipped.
                if (WordIQ.IsASingleLetterWord(rootFunction, newLevel, words[i], "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered") || WordIQ.WordIsThe(rootFunction, newLevel, words[i], "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered") || WordIQ.APredefinedNumberingKeyword(rootFunction, newLevel, words[i], "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered") || words[i].ReferencePattern)
                {
                    hashtableProcessed.Add(hashOfWord, hashOfWord);
                    LogAddingToHashtableProcessed(rootFunction, newLevel, "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered", words[i]);
                    LogSkipMessage(rootFunction, newLevel, "GetCandidatesForTermsFiltered", words[i]);
                    continue;
                }

                // A numbering candidate is always skipped, but it is recorded as processed only
                // when the alphabetical word that SlideToWord reaches from it is a predefined
                // numbering keyword.
                if (WordIQ.IsNumberingCandidate(rootFunction, newLevel, words[i], "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered"))
                {
                    WordIQ word = DocumentIQ.SlideToWord(words[i], new List<WordIQ>(), eWordType.Alphabetical, 1, false);
                    if (word != null && WordIQ.APredefinedNumberingKeyword(rootFunction, newLevel, word, "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered"))
                    {
                        hashtableProcessed.Add(hashOfWord, hashOfWord);
                        LogAddingToHashtableProcessed(rootFunction, newLevel, "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered", words[i]);
                        LogSkipMessage(rootFunction, newLevel, "GetCandidatesForTermsFiltered", words[i]);
                    }
                    continue;
                }
                
                // Table paragraphs made of one sentence ending with a colon are recorded and
                // skipped.
                if (currentParagraph.InsideTable && currentParagraph.Sentences.Count == 1 && IsSentenceEndedWithColon(currentParagraph.FirstSentence))
                {
                    hashtableProcessed.Add(hashOfWord, hashOfWord);
                    LogAddingToHashtableProcessed(rootFunction, newLevel, "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered", words[i]);
                    LogSkipMessage(rootFunction, newLevel, "GetCandidatesForTermsFiltered", words[i]);
                    continue;
                }

                List<WordIQ> possibleCandidates = GetPossibleCandidates(rootFunction, newLevel, words[i], hashtableInstances, hashtableProcessed, "GetCandidatesForTermsFiltered");

                RemoveSpacesOrWordsNotCapitalized_MixedCapAndNotUppercaseFromRear(possibleCandidates);
                LogPossibleCandidates(rootFunction, level, possibleCandidates,"After RemoveSpacesOrWordsNotCapitalized_MixedCapAndNotUppercaseFromRear");
                // If nothing is left after the rear clean-up, no term is built around this word.
                if (possibleCandidates.Count == 0)
                {
                    continue;
                }
            
                // add the 2 words before as possible candidate
                AddPreviousTwoWordsToPossibleCandidates(rootFunction, newLevel, hashtableProcessed, possibleCandidates, "GetCandidatesForTermsFiltered");
               
                // The two preceding words, added just before, take part in this validity test.
                if (!ThereAreValidCandidates(rootFunction, newLevel, possibleCandidates, "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered"))
                {
                    continue;
                }
                
                // Only the first candidate is checked, and if it is in a title the whole group is
                // dropped.
                if (!WordIQ.WordIsNotInTitle(rootFunction, newLevel, possibleCandidates[0], "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered"))
                {
                    // do nothing for this group, as it contains words from the title
                    continue;
                }
                RemoveWordsFromFrontTillWordIsCapitalizedOrCapitalizedMixedOrUppercase(possibleCandidates);
                RemoveWordsFromRearTillWordIsCapitalizedOrCapitalizedMixedOrUppercaseOrQuote(possibleCandidates);

                var result = new List<List<WordIQ>>();
                // Comma splitting may yield several lists; each is trimmed again at both ends,
                // because a cut can leave non-capitalized words at an edge.
                result.AddRange(ProcessByComma(hashtableInstances, possibleCandidates));
                foreach (var currentWordList in result)
                {
                    RemoveWordsFromFrontTillWordIsCapitalizedOrCapitalizedMixedOrUppercase(currentWordList);
                    RemoveWordsFromRearTillWordIsCapitalizedOrCapitalizedMixedOrUppercaseOrQuote(currentWordList);

                    if (currentWordList.Count > 0)
                    {
                        // Empty pieces are skipped. The first word is offered to
                        // MergeWithAnInstance with false and the last with true.
                        MergeWithAnInstance(currentWordList[0], currentWordList, hashtableInstances, false);
                        MergeWithAnInstance(currentWordList[currentWordList.Count - 1], currentWordList, hashtableInstances, true);
                        GroupWordsIQ groupWords = new GroupWordsIQ(currentWordList, eGroupWordsIQType.TermsUsedNotDefinedCandidates, dispatcher);
                        possibleOutdatedGroups.Add(groupWords);
                        Common.LogAddGroupWord(rootFunction, level, groupWords, "GetCandidatesForTermsFiltered", "GetCandidatesForTermsFiltered");
                    }
                }
            }
            // Despite its name, this list holds every candidate group built in this scan.
            return possibleOutdatedGroups;
        }

        
        /// <summary>
        /// Returns either the comma-split pieces or the whole list as its only element.
        /// </summary>
        private static List<List<WordIQ>> ProcessByComma(Hashtable hashtableInstances, List<WordIQ> possibleCandidates)
        {
            var result = new List<List<WordIQ>>();
            if (IsNeedToSplitCandidateByComma(possibleCandidates, hashtableInstances))
            {
                result.AddRange(SplitWordsByCharacter(possibleCandidates, DocumentIQ.COMA));
            }
            else
            {
                result.Add(possibleCandidates);
            }
            return result;
        }

        /// <summary>
        /// Returns true only when some word is missing from hashtableInstances and every missing
        /// word is non-alphabetical. For example, Buyer, comma, Seller with both names as instances
        /// leaves only the comma missing, so the list is split; with "and" missing in place of the
        /// comma, the method returns false at that word. If every word is an instance, result stays
        /// true and the method returns false; empty input also returns false.
        /// </summary>
        private static bool IsNeedToSplitCandidateByComma(List<WordIQ> possibleCandidates, Hashtable hashtableInstances)
        {
            if (possibleCandidates.Count() == 0)
            {
                return false;
            }
            bool result = true;
            foreach (var word in possibleCandidates)
            {
                if (!hashtableInstances.ContainsKey(word.GetHashCode()))
                {
                    result = false;
                    if (word.WordType == eWordType.Alphabetical)
                    {
                        return false;
                    }
                }
            }
            return !result;
        }
        
        /// <summary>
        /// Looks at the last content or punctuation character of the sentence; if none is found,
        /// the sentence counts as not ending with a colon.
        /// </summary>
        private static bool IsSentenceEndedWithColon(SentenceIQ sentence)
        {
            var character = GetFirstContentOrPunctuationFromTheEnd(sentence);
            return (character != null && character.Character == ':');
        }
    }
}
