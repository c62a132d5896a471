namespace Symenex.Filters.PreProcessors
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Threading;

    using Symenex.IQ.Build;
    using Symenex.IQ.Extensions;

    /// <summary>
    /// Terms Used But Not Defined
    /// </summary>
    public partial class TermsUsedNotDefined : IPreProcessor
    {
        /// <summary>
        /// Main process
        /// </summary>
        /// <param name="documentIq"> the document object IQ</param>
        /// <param name="paragraphsIq"> all the paragraphs</param>
        /// <param name="dataObjectIq"> the data object IQ</param>
        /// <param name="dispatcher"> the dispatcher</param>
        public void Process(DocumentIQ documentIq, List<ParagraphIQ> paragraphsIq, DataObjectIQ dataObjectIq, Dispatcher dispatcher)
        {
            this._dispatcher = dispatcher;
            this._dataObjectIQ = dataObjectIq;

            // create cache and import list
            Common.CreateAndCacheTermsUsedNotDefinedList(dataObjectIq, dispatcher);

            // Both tables come from earlier run data and are passed as they are to
            // ExcludeAllExistingWords below, while their merged copy is handed to the numbering
            // engine.
            Dictionary<int, bool> dictionaryTocParagraphExclusions = (Dictionary<int, bool>)dataObjectIq.GetRunData("rd_dictionary_toc_paragraphs");
            Dictionary<int, bool> dictionaryToaParagraphExclusions = (Dictionary<int, bool>)dataObjectIq.GetRunData("rd_dictionary_toa_paragraphs");
            Dictionary<int, bool> dictionaryParagraphsExclusions = new Dictionary<int, bool>();
            // The TOC and TOA exclusions are merged into one fresh dictionary, so the run-data
            // dictionaries themselves are never modified here.
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryTocParagraphExclusions);
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryToaParagraphExclusions);

            // We are going to know if wxyz must be included in ListNums
            bool tempRD_WxyzToBePartOfNumbering;
            // ToString() is called on the stored value, so a missing "rd_WxyzToBePartOfNumbering"
            // entry would throw before TryParse runs; a value that does not parse as a boolean
            // leaves the flag false.
            bool.TryParse(dataObjectIq.GetRunData("rd_WxyzToBePartOfNumbering").ToString(), out tempRD_WxyzToBePartOfNumbering);
            // The flag is copied as it was parsed, so a run value of true sets
            // IgnoreWxyzInListNums to true.
            documentIq.NumberingEngine.IgnoreWxyzInListNums = tempRD_WxyzToBePartOfNumbering;

            // We are going to exclude all paragraphs from DTN and DTA into account since they shouldn't be taken
            // in consideration when looking for Definitions/instances.
            documentIq.NumberingEngine.DictionaryParagraphsExclusions = dictionaryParagraphsExclusions;

            // This is used to calculate the numbering hierarchy that is going to help to identify defs/inst
            // DO NOT Remove this line,  the documentIq.NumberingEngine is being set when calling to AllNumberingElements...
            var useless = documentIq.NumberingEngine.AllNumberingElements;

            // Get paragraphs to work with
            var paragraphsToWorkWith = (List<ParagraphIQ>)dataObjectIq.GetRunData("rd_list_paragraphs_to_process");
            // When no earlier step stored a paragraph list, an empty one is stored so later steps
            // share the same instance; with no paragraphs, no words are collected and every
            // candidate list stays empty.
            if (paragraphsToWorkWith == null)
            {
                paragraphsToWorkWith = new List<ParagraphIQ>();
                dataObjectIq.SetRunData("rd_list_paragraphs_to_process", paragraphsToWorkWith);
            }

            // Get hashtable definitions, instances and instaces off
            Hashtable hashtableDefinitions = dataObjectIq.GetRunDataHashtable("rd_hashtableDefinitions");
            Hashtable hashtableInstances = dataObjectIq.GetRunDataHashtable("rd_hashtableInstances");
            Hashtable hashtableInstancesOff = dataObjectIq.GetRunDataHashtable("rd_hashtableInstancesOff");

            // Get the dictionary to link definition to its execution
            Dictionary<string, Hashtable> dictionaryTermExecutionLink = (Dictionary<string, Hashtable>)dataObjectIq.GetRunData("rd_dictionaryTermDefinitionTexts");

            // Get all appereances of Definition/displayed in TOC etc.. with all their execution
            List<DescriptionIQ> descriptionsTocAndDefintions = dataObjectIq.GetRunDescriptions(eDescriptionType.TOC);

            // Create the TermCandidateFollower if it hasn't been created already
            TermCandidatesFollower termCandidatesFollower = (TermCandidatesFollower)dataObjectIq.GetRunData("rd_termCandidatesFollower");
            // The follower is created once and kept in run data, so repeated calls to Process
            // reuse it and keep its state; only its dispatcher is replaced on each call.
            if (termCandidatesFollower == null)
            {
                // The follower is bound to the instances hashtable that exists on its first
                // creation.
                termCandidatesFollower = new TermCandidatesFollower(hashtableInstances);
                dataObjectIq.SetRunData("rd_termCandidatesFollower", termCandidatesFollower);
            }

            // Set the current dispatcher
            termCandidatesFollower.CurrentDispatcher = dispatcher;

            // Create a list of words that are going to be tested
            List<WordIQ> wordsWithRealWords = new List<WordIQ>();
            for (int i = 0; i < paragraphsToWorkWith.Count; i++)
            {
                // Paragraphs without sentences are skipped and contribute no words.
                if (paragraphsToWorkWith[i].Sentences != null)
                {
                    for (int j = 0; j < paragraphsToWorkWith[i].Sentences.Count; j++)
                    {
                        // Words are collected in paragraph and sentence order; the same list also
                        // feeds the state search and the all-case pass further down.
                        wordsWithRealWords.AddRange(paragraphsToWorkWith[i].Sentences[j].Words);
                    }
                }
            }

            // Get all words with the following initial conditions
            List<WordIQ> candidates = DocumentIQ.ApplyFilters(
                wordsWithRealWords,
                eWordParagraphPlacement.CheckAll,
                eCase.UpperCase,
                eWordSentencePosition.CheckAll);

            Common.LogWords("PreProcessor TermsUsedNotDefined", 0, candidates, "Capitalized Terms");

            // exclude from this list all of the words that are already we have already captured 
            candidates = ExcludeAllExistingWords(
                "PreProcessor TermsUsedNotDefined",
                1,
                "TermsUsedNotDefined",
                candidates,
                dictionaryToaParagraphExclusions,
                dictionaryTocParagraphExclusions,
                hashtableDefinitions,
                new Hashtable(),
                hashtableInstancesOff);

            // Sort them since the candidates might not be in order
            candidates.Sort(DocumentIQ.GetComparisonWordPosition());

            // Create a list of words that are STATE and do not appear in the definitions of legal entities.
            SortedList<string, List<GroupWordsIQ>> groupWordsLog = new SortedList<string, List<GroupWordsIQ>>();

            // prepare to generate hashtable of used states...
            Hashtable ht_usedStates = new Hashtable();

            // The state pass runs only when a state side filter is configured and not null.
            if ((DataObjectIQ.SideFilters.ContainsKey(eSideFilterType.State)) && (DataObjectIQ.SideFilters[eSideFilterType.State] != null))
            {
                // Get all words with capital letters only with a length longer than 2 characters
                int CONST_LENGTH = 2;
                // Only fully uppercase words whose length passes the check against CONST_LENGTH
                // are picked here, so short uppercase tokens do not enter this pass.
                List<WordIQ> candidatesWithState = GetWordsThatAreUppercaseAndMatchesLength(wordsWithRealWords, CONST_LENGTH);
                Common.LogWords("PreProcessor TermsUsedNotDefined", 0, candidatesWithState, WordIQ.Info + " Capitalized state words are ");

                // exclude from this list all of the words that are already we have already captured 
                candidatesWithState = ExcludeAllExistingWords(
                    "PreProcessor TermsUsedNotDefined",
                    1,
                    "TermsUsedNotDefined",
                    candidatesWithState,
                    dictionaryToaParagraphExclusions,
                    dictionaryTocParagraphExclusions,
                    hashtableDefinitions,
                    new Hashtable(),
                    hashtableInstancesOff);

                // Add them all to the candidates collection
                candidates.AddRange(candidatesWithState);
                // The combined list is sorted again because the state words were appended at the
                // end, out of document order.
                candidates.Sort(DocumentIQ.GetComparisonWordPosition());
                Common.LogWords("PreProcessor TermsUsedNotDefined", 0, candidatesWithState, WordIQ.Info + " Adding to Terms: State candidates");

                // Filter the state candidates
                ApplySidedFiltersAddressUS(
                    "PreProcessor TermsUsedNotDefined",
                    1,
                    candidates,
                    groupWordsLog,
                    DataObjectIQ.SideFilters[eSideFilterType.State],
                    dispatcher,
                    ht_usedStates);

                // Remove the state candidates from the global one
                foreach (WordIQ wordToRemove in candidatesWithState)
                {
                    // The state words were added only so the address filter could see them next to
                    // their neighbours; they are taken out again so they do not stay as term
                    // candidates unless the filter placed them in groups.
                    candidates.Remove(wordToRemove);
                }

                Common.LogWords("PreProcessor TermsUsedNotDefined", 0, candidatesWithState, WordIQ.Info + " Removing from Terms: State candidates");
            }

            // Do the same for UK addresses
            if ((DataObjectIQ.SideFilters.ContainsKey(eSideFilterType.UKAddress)) && (DataObjectIQ.SideFilters[eSideFilterType.UKAddress] != null))
            {
                // Filter the UK candidates
                ApplySidedFiltersAddressUK(
                    "PreProcessor TermsUsedNotDefined",
                    1,
                    candidates,
                    groupWordsLog,
                    DataObjectIQ.SideFilters[eSideFilterType.UKAddress],
                    dispatcher,
                    ht_usedStates,
                    hashtableDefinitions);
            }

            // Apply filters for dates
            if ((DataObjectIQ.SideFilters.ContainsKey(eSideFilterType.Date)) &&
                (DataObjectIQ.SideFilters[eSideFilterType.Date]["Dates"] != null))
            {
                // Filter the date candidates
                ApplySidedFiltersDates(
                    candidates,
                    groupWordsLog,
                    DataObjectIQ.SideFilters[eSideFilterType.Date]["Dates"],
                    dispatcher,
                    ht_usedStates,
                    hashtableDefinitions);
            }

            // Merge the dateshashtable with the other states used
            foreach (DictionaryEntry tmp in hashtableDefinitions)
            {
                // Hashtable.Add throws on a duplicate key, so a definition key that an address or
                // date filter already recorded in ht_usedStates would stop the run here.
                ht_usedStates.Add(tmp.Key, tmp.Value);
            }

            // Find the candidates for TERMS by our side filters on words
            List<GroupWordsIQ> candidatesForTerms = GetCandidatesForTermsFiltered(
                "PreProcessor TermsUsedNotDefined",
                1,
                candidates,
                hashtableInstances,
                dispatcher,
                ht_usedStates);

            // Remove all definitions that refer to a page number
            RemoveDefinitionsThatArePageNumbers(candidatesForTerms);

            // Apply filters for legislations grouping before anything else.
            /* rev 2.0 - APPLY ALL DYNAMIC SIDED FILTERS */
            ApplySidedFiltersDynamic(
                "PreProcessor TermsUsedNotDefined",
                1,
                GROUP_GLegislation,
                candidatesForTerms,
                groupWordsLog,
                DataObjectIQ.SideFilters,
                DataObjectIQ.SideFiltersRegexes,
                false);

            // move the legislation group to legislation with instances
            if (groupWordsLog.ContainsKey("Legislation"))
            {
                // Any earlier "LegislationWithInstances" group is dropped, so only this run's
                // legislation groups end up under that key.
                if (groupWordsLog.ContainsKey("LegislationWithInstances"))
                {
                    groupWordsLog.Remove("LegislationWithInstances");
                }

                groupWordsLog.Add("LegislationWithInstances", new List<GroupWordsIQ>());

                // Each group is copied because later calls to ApplySidedFiltersDynamic clear the
                // original "Legislation" entries.
                foreach (var gw in groupWordsLog["Legislation"])
                {
                    // Create a copy of the groupword, o/w it will be deleted once ApplySidedFiltersDynamic has run...
                    groupWordsLog["LegislationWithInstances"].Add(new GroupWordsIQ(gw.Words, gw.Type, dispatcher));
                }

                // With "Legislation" removed, the later dynamic passes and ProcessLegislation
                // start again from an empty legislation group.
                groupWordsLog.Remove("Legislation");
            }

            // Process candidates using candidate follower...
            ProcessCandidatesWithTermCandidatesFollower(candidatesForTerms, termCandidatesFollower, hashtableInstances);

            // Clean empty group words
            CleanEmptyGroupWords(candidatesForTerms);

            // Modify exclusion for location filter...
            ProcessCandidatesForLocations(candidatesForTerms, dispatcher);

            // hashtable for used states are no longer in use, free the memory...
            ht_usedStates.Clear();

            // rev 2.0 - APPLY ALL DYNAMIC SIDED FILTERS - THESE VERSION USES A TRIGGER-TYPE AS THE OPERATIONTYPE TO FIND
            ApplySidedFiltersDynamic(
                "PreProcessor TermsUsedNotDefined",
                1,
                GROUP_G1,
                candidatesForTerms,
                groupWordsLog,
                DataObjectIQ.SideFilters,
                DataObjectIQ.SideFiltersRegexes,
                true);

            // rev 2.0 - APPLY ALL DYNAMIC SIDED FILTERS - THESE VERSION USES A TRIGGER-TYPE AS THE OPERATIONTYPE TO FIND
            ApplySidedFiltersDynamic(
                "PreProcessor TermsUsedNotDefined",
                1,
                GROUP_G2,
                candidatesForTerms,
                groupWordsLog,
                DataObjectIQ.SideFilters,
                DataObjectIQ.SideFiltersRegexes,
                true);

            Common.LogGroupWords(
                "PreProcessor TermsUsedNotDefined",
                0,
                candidatesForTerms,
                "After calling ApplySidedFiltersDynamic GROUP_G2",
                WordIQ.Info + " Grouped candidates are ");

            Common.LogGroupWordsSided(
                "PreProcessor TermsUsedNotDefined",
                0,
                groupWordsLog,
                "After calling ApplySidedFiltersDynamic GROUP_G2",
                WordIQ.Info + " " + WordIQ.GroupWords + " for category: {0}");

            // get all of the uppercase words...
            List<WordIQ> uppercaseWords =
                DocumentIQ.ApplyFilters(wordsWithRealWords, eWordParagraphPlacement.CheckAll, eCase.All, eWordSentencePosition.CheckAll)
                .Where(w => w.WordType == eWordType.Word)
                .Where(w => !w.ReferencePattern)
                .Where(w => w.CharactersList.Count != 1 || w.CharactersList[0].Character != DocumentIQ.LEFT_TO_RIGHT_MARK)
                .Where(w => WordIQ.WordIsNotInTitle("PreProcessor TermsUsedNotDefined", 1, w, "TermsUsedNotDefined", "Process"))
                .ToList();

            // exclude from this list all of the words that are already we have already captured 
            uppercaseWords = ExcludeAllExistingWords(
                "PreProcessor TermsUsedNotDefined",
                1,
                "TermsUsedNotDefined",
                uppercaseWords,
                dictionaryToaParagraphExclusions,
                dictionaryTocParagraphExclusions,
                hashtableDefinitions,
                hashtableInstances,
                hashtableInstancesOff);

            // remove words that are already inside classed candidates...
            uppercaseWords = ExcludeWordsFromGroupWords(uppercaseWords, candidatesForTerms);

            // and add to the terms collection
            List<GroupWordsIQ> newGrpWrds = DocumentIQ.GetGroupWords(uppercaseWords, dispatcher);
            // newGrpWrds is kept as a separate reference so these same group objects can be
            // removed again after the later filters have run.
            candidatesForTerms.AddRange(newGrpWrds);
            // The list is sorted again because the appended groups would otherwise break the
            // position order that the later sliding and filtering depend on.
            candidatesForTerms.Sort(DocumentIQ.GetComparisonGroupPosition());

            // process abbreviations of Companies
            this.ProcessAbbreviationCompanies(candidatesForTerms);

            Common.LogGroupWords(
                "PreProcessor TermsUsedNotDefined",
                0,
                candidatesForTerms,
                "After adding abbreviation group words",
                WordIQ.Info + " " + WordIQ.GroupWords + " are ");

            // and apply advanced filter based on RuleType.Multiple. This MUST take place AFTER adding abbr. companies since
            // there are rules on what NOT to capture. Also, it is better to apply this filter BEFORE removing group words
            // - consider "we bought an unique place."... "an Unique" would have been removed. Removing the group words with the abbrev.
            // group words before would have created the term candidate group words "an", "an unique", and "unique".

            if ((DataObjectIQ.SideFilters.ContainsKey(eSideFilterType.Acts)) && 
                (DataObjectIQ.SideFilters[eSideFilterType.Acts] != null))
            {
                // This runs after the company abbreviations are joined, because the acts rules
                // include cases that must not be captured. It also runs before the abbreviation
                // groups are removed: with "we bought an unique place." the groups "an", "an
                // unique" and "unique" would otherwise appear.
                ApplySidedFiltersActs(
                    "PreProcessor TermsUsedNotDefined",
                    1,
                    candidatesForTerms,
                    groupWordsLog,
                    DataObjectIQ.SideFilters[eSideFilterType.Acts]);
            }

            // rev 2.0 - APPLY ALL DYNAMIC SIDED FILTERS - THESE VERSION USES A TRIGGER-TYPE AS THE OPERATIONTYPE TO FIND
            ApplySidedFiltersDynamic(
                "PreProcessor TermsUsedNotDefined",
                1,
                GROUP_G3,
                candidatesForTerms,
                groupWordsLog,
                DataObjectIQ.SideFilters,
                DataObjectIQ.SideFiltersRegexes,
                true);

            // Process legislation...
            ProcessLegislation(
                "PreProcessor TermsUsedNotDefined",
                0,
                candidatesForTerms,
                groupWordsLog);

            // Get all words that are part of the candidates
            if ((DataObjectIQ.SideFilters.ContainsKey(eSideFilterType.Names)) &&
                (DataObjectIQ.SideFilters[eSideFilterType.Names] != null))
            {
                // Get all of the candidates as words
                List<WordIQ> diffCandidates = DocumentIQ.GetGroupWords(candidatesForTerms);

                // Sort the words by position
                diffCandidates.Sort(DocumentIQ.GetComparisonWordPosition());

                // Use side filters to apply names filters
                ApplySidedFiltersNamesUS(
                    "PreProcessor TermsUsedNotDefined",
                    1,
                    diffCandidates,
                    groupWordsLog,
                    DataObjectIQ.SideFilters[eSideFilterType.Names],
                    dispatcher);

                // put the candidates again as group words
                candidatesForTerms = DocumentIQ.GetGroupWords(diffCandidates, dispatcher);

                // Clean empty group words, once uppercase filters are applied
                CleanNoContentOrNoCapitalizedFromGroups(candidatesForTerms);
            }

            // Do es/is this AGAIN after ProcessLegislation because the ApplySidedFiltersDynamic INDEED changes the values
            /* rev 2.0 - APPLY ALL DYNAMIC SIDED FILTERS - THESE VERSION USES A TRIGGER-TYPE AS THE OPERATIONTYPE TO FIND */
            ApplySidedFiltersDynamic(
                "PreProcessor TermsUsedNotDefined",
                1,
                GROUP_G4,
                candidatesForTerms,
                groupWordsLog,
                DataObjectIQ.SideFilters,
                DataObjectIQ.SideFiltersRegexes,
                true);

            // remove the abbreviations candidates from the final list.
            foreach (GroupWordsIQ grp in newGrpWrds)
            {
                // Removal matches the group objects themselves, so a group that the names pass
                // rebuilt into a new object is no longer matched and remains in the list.
                candidatesForTerms.Remove(grp);
            }

            Common.LogGroupWords(
                "PreProcessor TermsUsedNotDefined",
                0,
                candidatesForTerms,
                "After removing abbreviation group words",
                WordIQ.Info + " " + WordIQ.GroupWords + " candidates are ");

            // Apply advanced filters on prefixes/suffixes
            if ((DataObjectIQ.SideFilters.ContainsKey(eSideFilterType.PrefixSuffix)) &&
                (DataObjectIQ.SideFilters[eSideFilterType.PrefixSuffix] != null))
            {
                // Apply it ONLY to single word candidates.
                ApplySidedFiltersPrefixSuffix(
                    "PreProcessor TermsUsedNotDefined",
                    1,
                    candidatesForTerms,
                    groupWordsLog,
                    DataObjectIQ.SideFilters[eSideFilterType.PrefixSuffix],
                    DataObjectIQ.SideFiltersRegexes);
            }

            // Apply filters - finally!
            List<GroupWordsIQ> filteredGroupWords = ApplyFilterSeparators(candidatesForTerms, dispatcher);

            Common.LogGroupWords(
                "PreProcessor TermsUsedNotDefined",
                0,
                filteredGroupWords,
                "After calling ApplyFilterSeparators",
                WordIQ.Info + " Grouped candidates are ");

            // Remove empty and lower cases ones
            CleanNoContentOrNoCapitalizedFromGroups(filteredGroupWords);

            Common.LogGroupWords(
                "PreProcessor TermsUsedNotDefined",
                0,
                filteredGroupWords,
                "After calling CleanNoContentOrNoCapitalizedFromGroups",
                WordIQ.Info + " Grouped candidates are ");

            // clean instances of term
            CleanTermsInstancesFromGroups(filteredGroupWords, hashtableInstances, dictionaryTermExecutionLink, descriptionsTocAndDefintions);

            // The filtered groups and the side-filter log are cached on the data object stored at
            // the top of Process.
            this.CacheTermsUsedNotDefined(filteredGroupWords, groupWordsLog, this._dataObjectIQ);

            // The local lists are cleared once the results are cached; groupWordsLog and
            // filteredGroupWords are left as they are because they were handed to the cache.
            candidates.Clear();
            candidatesForTerms.Clear();
        }

        /// <summary>
        /// Remove definition that are page numbers
        /// </summary>
        /// <param name="definitions">Candidates</param>
        private void RemoveDefinitionsThatArePageNumbers(List<GroupWordsIQ> definitions)
        {
            // The loop runs backwards so RemoveAt does not shift the indexes that are still to be
            // checked.
            for (int i = definitions.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ candidate = definitions[i];

                // definition must be composed of three words
                // first word must begin with page
                // last word must be numeric
                if (candidate.Words.Count == 3 && 
                    DefinitionExclusions.Contains(candidate.FirstWord.Text) && 
                    candidate.LastWord.Numeric)
                {
                    definitions.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Join the word directly after the company abbreviation when it means belongs to the definiton like Ltg.,Inc.,Corp.
        /// </summary>
        /// <param name="groupWords">The list of group words candidates</param>
        private void ProcessAbbreviationCompanies(List<GroupWordsIQ> groupWords)
        {
            // Joined abbreviation words are collected first and removed only after every group has
            // been extended, so a word that is its own group can still be found by an earlier
            // candidate.
            List<WordIQ> slidedWordsToRemove = new List<WordIQ>();
            for (int i = groupWords.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ candidate = groupWords[i];

                // Conditions to check, the candidate is not a company on itself
                if (!DocumentIQ.AbbreviationsCompany.ContainsKey(candidate.Text))
                {
                    // It must have an abbreviation at the end with a coma after the abbreviation
                    List<WordIQ> wordsFound = new List<WordIQ>();
                    // This slides one word forward from the candidate's last word; wordsFound
                    // receives the words passed on the way, which include the slid word and the
                    // comma.
                    WordIQ slidedWord = DocumentIQ.SlideToWord(candidate.LastWord, wordsFound, eWordType.Word, 1, true);

                    // Conditions to check
                    // - There is a word sliding and it's in the situation uppercase, in the list, in the same paragraph and sentence and
                    // and the wordsFound is composed of a coma right after the slided word only
                    if (slidedWord != null
                        && slidedWord.Position.ParagraphIndex == candidate.FirstWord.Position.ParagraphIndex
                        && slidedWord.Position.SentenceIndex == candidate.FirstWord.Position.SentenceIndex
                        && char.IsUpper(slidedWord.CharactersList[0].Character)
                        && DocumentIQ.AbbreviationsCompany.ContainsKey(slidedWord.Text)
                        && wordsFound.Select(w => w.Text).Contains(DocumentIQ.COMA.ToString(CultureInfo.InvariantCulture)))
                    {
                        // Add it to the candidate
                        slidedWordsToRemove.Add(slidedWord);
                        foreach (WordIQ sw in wordsFound)
                        {
                            // Everything in wordsFound, including the comma, is appended to the
                            // candidate.
                            candidate.AddWord(sw);
                        }
                    }
                }
            }

            // after all the sliding is done, ensure that the final wordIQ ends just at the company abbreviation
            // since we have consumed the space in the writer, we don't need to put them in a reverse order
            for (int i = groupWords.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ groupword = groupWords[i];
                for (int j = slidedWordsToRemove.Count - 1; j >= 0; j--)
                {
                    WordIQ slidedWord = slidedWordsToRemove[j];
                    if (groupword.Words.Contains(slidedWord))
                    {
                        // And remove it unless it is the last word of a longer group...
                        if (groupword.Words.Count == 1 || (groupword.Words.Count > 1 && groupword.LastWord != slidedWord))
                        {
                            // Words.Remove removes only the first occurrence of the word in the
                            // group.
                            groupword.Words.Remove(slidedWord);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clean Empty Group Words
        /// </summary>
        /// <param name="groupWords">Candidates</param>
        private static void CleanEmptyGroupWords(List<GroupWordsIQ> groupWords)
        {
            // Remove the empty lines at the end
            for (int i = groupWords.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ line = groupWords[i];
                // Groups left empty by earlier filters are dropped, iterating backwards so
                // RemoveAt keeps the remaining indexes valid.
                if (line.Words.Count == 0)
                {
                    groupWords.RemoveAt(i);
                }
            }
        }
    }
}
