namespace Symenex.Filters.PreProcessors
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Threading;

    using Symenex.IQ.Build;

    /// <summary>
    /// Class that takes care of holding track of potential candidates.
    /// </summary>
    public class TermCandidatesFollower
    {
        /// <summary>
        /// Gets or sets the hashtable where we are storing all instances of terms as key=hashcode/value=parent result of the group word.
        /// </summary>
        public Hashtable HashtableInstances { get; private set; }

        /// <summary>
        /// Gets or sets dispatcher used to create new instances.
        /// </summary>
        public Dispatcher CurrentDispatcher { get; set; }

        /// <summary>
        /// Dictionary that hold relation between word and creted GroupWordsIQ
        /// </summary>
        private readonly Dictionary<string, Dictionary<GroupWordsIQ, GroupWordsIQ>> _trackDictionaryByText =
            new Dictionary<string, Dictionary<GroupWordsIQ, GroupWordsIQ>>();
        /// <summary>
        /// Dictionary that hold relation between paragraph and cretedmprodost GroupWordsIQ
        /// </summary>
        private readonly Dictionary<ParagraphIQ, Dictionary<GroupWordsIQ, string>> _trackDictionaryByParagraph =
            new Dictionary<ParagraphIQ, Dictionary<GroupWordsIQ, string>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TermCandidatesFollower"/> class.
        /// </summary>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        public TermCandidatesFollower(Hashtable hashtableInstances)
        {
            this.HashtableInstances = hashtableInstances;
        }

        /// <summary>
        /// Validates existing instances. If some exist and some are new it will find other candidates.
        /// </summary>
        /// <param name="listGroupWordsIq">The list group words iq.</param>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        public void ValidateExistingInstances(List<GroupWordsIQ> listGroupWordsIq, Hashtable hashtableInstances)
        {
            //// find the connected groups to the one removed - to run validation on them
            Hashtable hashtableForCheckTheConnectedGroups = new Hashtable();
            foreach (GroupWordsIQ groupWordsIq in listGroupWordsIq)
            {
                Add(groupWordsIq);
                // The hashtable removes duplicates so a connected group already in the list is not
                // added to it a second time.
                if (!hashtableForCheckTheConnectedGroups.ContainsKey(groupWordsIq))
                {
                    hashtableForCheckTheConnectedGroups.Add(groupWordsIq, true);
                }
            }

            // The count is taken once because the loop below appends connected groups to this same
            // list, and those appended groups must not be expanded again here.
            int count = listGroupWordsIq.Count;
            for (int i = 0; i < count; i++)
            {
                var connectedGroupWordsIqs = this.ForceConnectedGroupsToReprocess(listGroupWordsIq[i]);
                foreach (var newConnectedGroupWordsIq in connectedGroupWordsIqs)
                {
                    if (!hashtableForCheckTheConnectedGroups.ContainsKey(newConnectedGroupWordsIq))
                    {
                        hashtableForCheckTheConnectedGroups.Add(newConnectedGroupWordsIq, true);
                        listGroupWordsIq.Add(newConnectedGroupWordsIq);
                    }
                }
            }

            // By this point the list holds both the incoming groups and every group that shares
            // their text, so the whole set is validated together.
            ValidateExistingInstancesDetails(listGroupWordsIq, hashtableInstances);
        }

        /// <summary>
        /// Validates existing instances. If some exist and some are new it will find other candidates.
        /// </summary>
        /// <param name="listGroupWordsIq">The list group words iq.</param>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        private void ValidateExistingInstancesDetails(List<GroupWordsIQ> listGroupWordsIq, Hashtable hashtableInstances)
        {
            List<GroupWordsIQ> tmpListSecondWalkRun = new List<GroupWordsIQ>();
            for (int i = 0; i < listGroupWordsIq.Count; i++)
            {
                try
                {
                    GroupWordsIQ groupWordsIq = listGroupWordsIq[i];
                    string text = groupWordsIq.Text;
                    if (!this._trackDictionaryByText.ContainsKey(text))
                    {
                        continue;
                    }

                    bool boolRemoveFirstWord = CheckIfWeNeedToRemoveFirstWord(text, groupWordsIq, hashtableInstances);
                    // A text with exactly one tracked occurrence is treated as a single use, which
                    // can keep instances from being released in ProcessCandidateForInstances.
                    bool boolSinglenstance = this._trackDictionaryByText[text].Count == 1;
                    bool boolActLogic = CheckIfActLogicRelated(groupWordsIq);

                    if (boolRemoveFirstWord)
                    {
                        // when we enter this if we found that first word is leading to instance and that instance is used with some different capitalization (or that all other use first word as instance);
                        // first word is not dedicated as uppercase not capitalized word and with such words we can follow others usage as instance and show warning;
                        // intention is to delete this word cause other candidates word is covering the same cases with all the words in words collection
                        // we pick up this words as those that could be instances (we check that definition they will create dont already exist as instance);
                        // for those words that are not leading to instance we check if they could be the instances (we check that definition they will create dont already exist as single instance)
                        List<GroupWordsIQ> reprocessedGroupWordsIqs = new List<GroupWordsIQ>();
                        // The entry in the list is replaced with the shortened copy, so the later
                        // AddRange and the caller see the group without its first word.
                        listGroupWordsIq[i] =
                            RemoveFirstWordAddResultGroupToTheTrackingCollection(hashtableInstances, groupWordsIq, reprocessedGroupWordsIqs, 
                                boolSinglenstance, boolActLogic);
                        tmpListSecondWalkRun.AddRange(reprocessedGroupWordsIqs);
                    }
                    else
                    {
                        // here we need to check all words that are inside group we re-run for instances - to check if any of them are capitalized + uppercase
                        // togather with singular instances
                        // the point is that if behind this instances capitalized uppercase exist
                        // we should delete them since intention was to include other candidates that are more inclusive (and they contains each instance) and replace them;
                        // or the intention was that this words or partial groups are instances and then this should not be running
                        // we fugure out this by inserting other candidates and seeing if there is some of them that contains many instances
                        List<GroupWordsIQ> reprocessedGroupWordsIqs = ProcessCandidateForInstances(
                            hashtableInstances, groupWordsIq, boolSinglenstance, boolActLogic);
                        tmpListSecondWalkRun.AddRange(reprocessedGroupWordsIqs);
                    }
                }
                catch (System.Exception)
                {
                    // do nothing - that is usual when we modify collections
                }
            }

            // add results to the first level result
            listGroupWordsIq.AddRange(tmpListSecondWalkRun);
        }

        /// <summary>
        /// Determines whether we need to remove first word from given group reprocess item and resign it on all ocurances of the group in the document.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="groupWordsIq">The group words iq.</param>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <returns>
        ///   <c>true</c> if this instance determines whether we need to remove first word from given group reprocess item and resign it on all ocurances of the group in the document; otherwise, <c>false</c>.
        /// </returns>
        private bool CheckIfWeNeedToRemoveFirstWord(string text, GroupWordsIQ groupWordsIq, Hashtable hashtableInstances)
        {
            bool boolRemoveFirstWord = true;
            // If the first word is already a term instance, it must stay part of the group.
            if ((groupWordsIq.FirstWord != null) && hashtableInstances.ContainsKey(groupWordsIq.FirstWord.GetHashCode()))
            {
                boolRemoveFirstWord = false;
            }
            else
            {
                foreach (var groupWordsIqWhichUseTheGroupWordsIq in this._trackDictionaryByText[text])
                {
                    if (groupWordsIqWhichUseTheGroupWordsIq.Key.FirstWord != null)
                    {
                        // Groups whose first word starts a sentence with no real content before
                        // it, or follows a colon, are skipped, because their capitalization may
                        // come only from their position.
                        if (WordIQ.CheckIfFollowsNoContentNoNumbersInSentence(string.Empty, 0, groupWordsIqWhichUseTheGroupWordsIq.Key.FirstWord, string.Empty, string.Empty))
                        {
                            continue;
                        }

                        if (WordIQ.WordIsAfterColon(string.Empty, 0, groupWordsIqWhichUseTheGroupWordsIq.Key.FirstWord, string.Empty, string.Empty))
                        {
                            continue;
                        }

                        // A copy of the text whose first word appears mid-sentence shows the first
                        // word is capitalized on purpose, so the first word is kept.
                        if (groupWordsIqWhichUseTheGroupWordsIq.Key.FirstWord.Position.WordIndex > 0)
                        {
                            boolRemoveFirstWord = false;
                            break;
                        }
                    }
                }
            }
            return boolRemoveFirstWord;
        }

        /// <summary>
        /// Processes the candidate for instances; founds candidates and store them. Returns list with created resulting GroupWordsIq.
        /// </summary>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <param name="groupWordsIq">The group words iq.</param>
        /// <param name="singleOccurance">if set to <c>true</c> [single occurance].</param>
        /// <param name="actLogic">if set to <c>true</c> [act logic].</param>
        /// <returns>List with created resulting GroupWordsIq</returns>
        private List<GroupWordsIQ> ProcessCandidateForInstances(
            Hashtable hashtableInstances, GroupWordsIQ groupWordsIq, bool singleOccurance, bool actLogic)
        {
            List<GroupWordsIQ> reprocessedGroupWordsIqs = new List<GroupWordsIQ>();
            ResultContainsInstances infoAboutWordsInTheGroup = CheckIfContainsInstances(groupWordsIq, hashtableInstances);
            if (infoAboutWordsInTheGroup.ContainsInstances)
            {
                if (infoAboutWordsInTheGroup.ContainsOnlyInstances)
                {
                    // if there is only one time that instances is used and all other parts of group is not uppercase or instance
                    // we consider that instance is covering the definition situation and we will not shrink it
                    // we could increase this number for example if we anly revieved it twice and thought that is to little
                    if (!singleOccurance && !infoAboutWordsInTheGroup.ContainsLowercaseWords && !infoAboutWordsInTheGroup.ContainsOneInstance)
                    {
                        // release group since we found that there is no single instance
                        // (it will also remove from hashtable parts that are instances - part of other result groups)
                        ResetInstances(hashtableInstances, groupWordsIq);
                    }
                    else
                    {
                        bool runTrim = false;
                        // The loop walks backwards because the callee removes words and can move i
                        // back, and going from the end keeps the words not yet visited at the same
                        // positions.
                        for (int i = groupWordsIq.Words.Count - 1; i >= 0; i--)
                        {
                            ValidateOneExistingInstanceDetails(groupWordsIq, hashtableInstances, ref i, ref runTrim);
                        }

                        if (runTrim)
                        {
                            TrimUnwantedWords_ResetHashCode(groupWordsIq);
                        }
                    }
                }
                else
                {
                    // If the group has no clean instance runs, no run ending in an instance, and
                    // no inner separator, there is no place to split it, so the instances it
                    // touches are released.
                    if (!infoAboutWordsInTheGroup.ContainsPureInstanceGroups && !infoAboutWordsInTheGroup.ContainsInstanceGroup
                        && !infoAboutWordsInTheGroup.ContainsPunctuation)
                    {
                        // since instance is used also as part of other group we need to remove that it is instance
                        // remove all words - release instances - single items part of this collection
                        ResetInstances(hashtableInstances, groupWordsIq);
                    }
                    else
                    {
                        // we divide this group since it has instances and possible new instances in the single group
                        // we need to validate new group here to if it contains upercase (we ma then divide this group and delete it)
                        // get on the base new groups;
                        reprocessedGroupWordsIqs.AddRange(DivideGroupForInstancesAndNotOnTheBase(groupWordsIq, hashtableInstances));
                    }
                }
            }

            return reprocessedGroupWordsIqs;
        }

        /// <summary>
        /// Divides the group - removes all from the group - to create new groups.
        /// </summary>
        /// <param name="groupWordsIq">The group words iq.</param>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <returns>The list of new group words iqs created from dividing of the given groupWordsIq</returns>
        private static IEnumerable<GroupWordsIQ> DivideGroupForInstancesAndNotOnTheBase(GroupWordsIQ groupWordsIq, Hashtable hashtableInstances)
        {
            List<GroupWordsIQ> reprocessedGroupWordsIqs = new List<GroupWordsIQ>();
            List<WordIQ> tmpList = new List<WordIQ>();
            bool boolInstance = false;
            bool boolNoneInstance = false;

            foreach (WordIQ word in groupWordsIq.Words)
            {
                // Consecutive capitalized words collect into a run; instance words and spaces may
                // continue a run but cannot start one.
                if (word.WordType == eWordType.Word && (word.Capitalized || word.CapitalizedMixed || word.Uppercase))
                {
                    tmpList.Add(word);
                    if (hashtableInstances.ContainsKey(word.GetHashCode()))
                    {
                        boolInstance = true;
                    }
                    else
                    {
                        boolNoneInstance = true;
                    }
                }
                else if (hashtableInstances.ContainsKey(word.GetHashCode()) || word.WordType == eWordType.Space)
                {
                    if (tmpList.Count > 0)
                    {
                        tmpList.Add(word);
                    }
                }
                else
                {
                    if (tmpList.Count > 0)
                    {
                        // Any other word ends the current run, and the run is turned into a
                        // sub-group before the flags are reset for the next run.
                        ReprocessPartialGroup(groupWordsIq, hashtableInstances, boolInstance, boolNoneInstance, tmpList, reprocessedGroupWordsIqs);
                        tmpList.Clear();
                    }

                    boolInstance = false;
                    boolNoneInstance = false;
                    continue;
                }
            }

            if (tmpList.Count > 0)
            {
                ReprocessPartialGroup(groupWordsIq, hashtableInstances, boolInstance, boolNoneInstance, tmpList, reprocessedGroupWordsIqs);
            }

            // The source group is emptied so it no longer takes part in tracking; Add ignores
            // groups with no words.
            groupWordsIq.Words.Clear();
            return reprocessedGroupWordsIqs;
        }

        /// <summary>
        /// Reprocesses the partial group.
        /// </summary>
        /// <param name="groupWordsIq"></param>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <param name="boolInstance">if set to <c>true</c> [bool instance].</param>
        /// <param name="boolNoneInstance">if set to <c>true</c> [bool none instance].</param>
        /// <param name="tmpList">The temporary list.</param>
        /// <param name="returnValue">The return values.</param>
        private static void ReprocessPartialGroup(GroupWordsIQ groupWordsIq, Hashtable hashtableInstances, bool boolInstance, bool boolNoneInstance, List<WordIQ> tmpList, List<GroupWordsIQ> returnValue)
        {
            // create new group word and add to tracking for reprocessing
            if (boolInstance && boolNoneInstance)
            {
                ResetInstances(hashtableInstances, tmpList);
                returnValue.Add(new GroupWordsIQ(tmpList, groupWordsIq.Type, groupWordsIq.Dispatcher));
            }
            else if (boolNoneInstance)
            {
                returnValue.Add(new GroupWordsIQ(tmpList, groupWordsIq.Type, groupWordsIq.Dispatcher));
            }
        }

        /// <summary>
        /// Resets the instances. Remove them from hashtable.
        /// </summary>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <param name="groupWordsIq">The group words iq.</param>
        private static void ResetInstances(Hashtable hashtableInstances, GroupWordsIQ groupWordsIq)
        {
            ResetInstances(hashtableInstances, groupWordsIq.Words);
        }

        /// <summary>
        /// Resets the instances. Remove them from hashtable.
        /// </summary>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <param name="listWords">The list of word iqs.</param>
        private static void ResetInstances(Hashtable hashtableInstances, IEnumerable<WordIQ> listWords)
        {
            foreach (var word in listWords)
            {
                int hash = word.GetHashCode();
                // Only words that are currently instances are released. The release call is made
                // on the word itself, and any removal from the table happens inside that call.
                if (hashtableInstances.ContainsKey(hash))
                {
                    word.RunReleaseFromResultsTermsInstance();
                }
            }
        }

        /// <summary>
        /// Check if group word iq is used in act logic reference.
        /// </summary>
        /// <param name="groupWordsIq">The group words iq.</param>
        /// <returns>True if word is act logic related</returns>
        private bool CheckIfActLogicRelated(GroupWordsIQ groupWordsIq)
        {
            WordIQ word = groupWordsIq.LastWord;
            if (word == null)
            {
                return false;
            }

            // Walks back from the last word to the nearest capitalized, non-numeric word and stops
            // at the first word, so the trigger lookup uses the last real name-like word.
            while (word.WordType != eWordType.Word || word.Numeric || !(word.Capitalized || word.CapitalizedMixed || word.Uppercase))
            {
                if (word == groupWordsIq.FirstWord)
                {
                    break;
                }

                word = word.PreviousWord;
            }

            if (word == null || word.WordType != eWordType.Word)
            {
                return false;
            }

            // When the closing capitalized word is one of the listed exception triggers, the
            // caller passes the act-logic flag down.
            if (DataObjectIQ.UsedNotDefinedSingleInstanceExceptionTriggers.ContainsKey(word.Text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates one existing instance details.
        /// </summary>
        /// <param name="groupWordsIq">The group words iq.</param>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <param name="i">The i.</param>
        /// <param name="runTrim">if set to <c>true</c> [run trim].</param>
        private void ValidateOneExistingInstanceDetails(GroupWordsIQ groupWordsIq, Hashtable hashtableInstances, ref int i, ref bool runTrim)
        {
            bool boolDoNotRelease = true;

            // find class instances
            if (AreAtLeastOneWordIsFromInstance(groupWordsIq.Words, hashtableInstances)
                && groupWordsIq.Words[i].WordType != eWordType.Space
                && groupWordsIq.Words[i].WordType != eWordType.Punctuation)
            {
                if (groupWordsIq.Words[i].Capitalized || groupWordsIq.Words[i].CapitalizedMixed || groupWordsIq.Words[i].Uppercase)
                {
                    // here we check all candidates that we have founnd up to the words, if we find some that contains two or more instances,
                    // we will take future candidates instead of the existing
                    var possibleCandidates = this.GetPossibleCandidates(i, groupWordsIq.Words);
                    foreach (var candidate in possibleCandidates)
                    {
                        // we consider candidates that contains more than two instances - it will be covered when they start tokenizing - we will take to look for the future candidates
                        if (this._trackDictionaryByText.ContainsKey(candidate.Key))
                        {
                            // first we will remove all words that are part of the existing candidates
                            boolDoNotRelease = false;

                            // remove all words of the current candidate from hashtable and from the collection
                            foreach (var item in candidate.Value)
                            {
                                groupWordsIq.Words.Remove(item);
                            }

                            // The candidate's words were removed from the list, so the index is
                            // moved back by the candidate length minus one. For example, with i =
                            // 5 and a three-word candidate, i becomes 3, and the caller's loop
                            // then decrements it to 2.
                            i = i - (candidate.Value.Count - 1);

                            // then we will check if new canidate is not from the same instance words -
                            // in that case we will not add any instances since we already have one;
                            // if that is not the case we will check if all new words are instance - in that case we will collect new candidates
                            if (!AreAllWordsIsInstance(candidate.Value, hashtableInstances))
                            {
                                var tmpGroupWordsIq = new GroupWordsIQ(candidate.Value, groupWordsIq.Type, this.CurrentDispatcher);

                                // we need to check also if all words are after colon etc.
                                ResultContainsInstances resultCandidates = CheckIfContainsInstances(tmpGroupWordsIq, hashtableInstances);
                                // The new group is tracked unless it is made only of instances
                                // that all belong to a single owner group, which would just repeat
                                // an existing instance.
                                if (!resultCandidates.ContainsInstances || !resultCandidates.ContainsOneInstance
                                    || !resultCandidates.ContainsOnlyInstances)
                                {
                                    this.Add(tmpGroupWordsIq);
                                }
                            }

                            runTrim = true;
                            // Candidates come longest first, so only the longest candidate already
                            // tracked by text is taken; shorter overlapping ones are not applied
                            // to words that were already removed.
                            break;
                        }
                    }
                }
            }

            // When no tracked candidate replaced the word, a word that is itself an instance is
            // still dropped from the group, so the group shrinks to its non-instance words.
            if (boolDoNotRelease)
            {
                int hashcode = groupWordsIq.Words[i].GetHashCode();
                if (hashtableInstances.ContainsKey(hashcode))
                {
                    groupWordsIq.Words.RemoveAt(i);
                    runTrim = true;
                }
            }
        }

        /// <summary>
        /// Gets the possible candidates. For all given words that are capitalized or uppercase
        /// it creates list of words that could be new candidates beginning or ending on the particular word and it increases
        /// until we get maximum length of words that are capitalized or uppercase.
        /// </summary>
        /// <param name="startWordIndex">Start index of the term word.</param>
        /// <param name="termWords">The term words.</param>
        /// <returns>Dictionary<string, List<WordIQ>> with candidates internal text as key and list of word iqs as value</returns>
        private Dictionary<string, List<WordIQ>> GetPossibleCandidates(int startWordIndex, List<WordIQ> termWords)
        {
            Dictionary<string, List<WordIQ>> candidates = new Dictionary<string, List<WordIQ>>();
            int fullLengthOfTerm = termWords.Count;
            if (startWordIndex > 0)
            {
                // Left-side candidates end at startWordIndex and grow one word to the left each
                // time. With start 3 they are words 2..3, 1..3 and 0..3, and each is kept only if
                // its first word is capitalized.
                for (int i = 1; i <= startWordIndex; i++)
                {
                    List<WordIQ> tmpCandidate = new List<WordIQ>();
                    for (int ii = 0; ii <= i; ii++)
                    {
                        tmpCandidate.Add(termWords[startWordIndex - ii]);
                    }

                    tmpCandidate.Reverse();
                    this.AddCandidate(tmpCandidate[0], candidates, tmpCandidate, fullLengthOfTerm);
                }
            }

            if (startWordIndex < termWords.Count - 1)
            {
                // Right-side candidates start at startWordIndex and grow to the right, and each is
                // kept only if its last word is capitalized. With 6 words and start 3 they are
                // words 3..4 and 3..5.
                for (int i = 1; i < (termWords.Count - startWordIndex); i++)
                {
                    List<WordIQ> tmpCandidate = new List<WordIQ>();
                    for (int ii = 0; ii <= i; ii++)
                    {
                        tmpCandidate.Add(termWords[startWordIndex + ii]);
                    }

                    this.AddCandidate(tmpCandidate[tmpCandidate.Count - 1], candidates, tmpCandidate, fullLengthOfTerm);
                }
            }

            // order possible results - to give us longest first in the list of the records
            candidates = candidates.OrderByDescending(c => c.Value.Count).ToDictionary(k => k.Key, v => v.Value);

            return candidates;
        }

        /// <summary>
        /// Adds the candidate.
        /// </summary>
        /// <param name="wordToCheck">The word to check.</param>
        /// <param name="candidates">The candidates.</param>
        /// <param name="tmpCandidate">The temporary candidate.</param>
        /// <param name="fullLengthOfTerm">The full length of term.</param>
        private void AddCandidate(WordIQ wordToCheck, Dictionary<string, List<WordIQ>> candidates, List<WordIQ> tmpCandidate, int fullLengthOfTerm)
        {
            // A candidate as long as the whole term is skipped because it would just be the group
            // itself; a candidate that ends on a space or punctuation word is never built.
            if (tmpCandidate.Count < fullLengthOfTerm && wordToCheck.WordType != eWordType.Space && wordToCheck.WordType != eWordType.Punctuation)
            {
                if (wordToCheck.Capitalized || wordToCheck.CapitalizedMixed || wordToCheck.Uppercase)
                {
                    // Dictionary.Add throws on a duplicate key. The same text can come from both
                    // sides only if the words repeat, and in that case the exception reaches the
                    // catch in ValidateExistingInstancesDetails.
                    candidates.Add(GetTextFromWords(tmpCandidate), tmpCandidate);
                }
            }
        }

        /// <summary>
        /// Gets the text from words.
        /// </summary>
        /// <param name="words">The words.</param>
        /// <returns>Created string from words</returns>
        private string GetTextFromWords(List<WordIQ> words)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var word in words)
            {
                stringBuilder.Append(word.Text);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Determines whether [is in put instance collection] [the specified words].
        /// </summary>
        /// <param name="words">The words.</param>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <returns>
        ///   <c>true</c> if [is in put instance collection] [the specified words]; otherwise, <c>false</c>.
        /// </returns>
        private bool AreAllWordsIsInstance(List<WordIQ> words, Hashtable hashtableInstances)
        {
            // On an empty instance table no word is an instance, so this returns false and the
            // caller may create a group for the candidate.
            if (hashtableInstances.Count == 0)
            {
                return false;
            }

            foreach (WordIQ word in words)
            {
                if (!hashtableInstances.ContainsKey(word.GetHashCode()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether [is in put instance collection] [the specified words].
        /// </summary>
        /// <param name="words">The words.</param>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <returns>
        ///   <c>true</c> if [is in put instance collection] [the specified words]; otherwise, <c>false</c>.
        /// </returns>
        private bool AreAtLeastOneWordIsFromInstance(List<WordIQ> words, Hashtable hashtableInstances)
        {
            if (hashtableInstances.Count == 0)
            {
                return false;
            }

            foreach (WordIQ word in words)
            {
                if (hashtableInstances.ContainsKey(word.GetHashCode()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Trims the unwanted words_ reset hash code.
        /// </summary>
        /// <param name="groupWordsIq">The group words iq.</param>
        private static void TrimUnwantedWords_ResetHashCode(GroupWordsIQ groupWordsIq)
        {
            // The group is trimmed of punctuation at both ends and then of spaces and
            // non-capitalized words at the rear and front. Its hash is marked invalid because the
            // word list has changed.
            groupWordsIq.TrimPunctuationLeft();
            groupWordsIq.TrimPunctuationRight();
            TermsUsedNotDefined.RemoveSpacesOrWordsNotCapitalized_MixedCapAndNotUppercaseFromRear(groupWordsIq);
            TermsUsedNotDefined.RemoveSpacesOrWordsNotCapitalized_MixedCapAndNotUppercaseFromFront(groupWordsIq);
            groupWordsIq.HashCodeIsValid = false;
        }

        #region Track Usage

        /// <summary>
        /// Adds the specified group words iq.
        /// </summary>
        /// <param name="groupWordsIq">The group words iq.</param>
        /// <param name="groupWordsIqModified">The group words iq modified.</param>
        private void Add(GroupWordsIQ groupWordsIq, GroupWordsIQ groupWordsIqModified = null)
        {
            // An empty group has no first word and therefore no paragraph, so it is not tracked.
            if (groupWordsIq.Words.Count == 0)
            {
                return;
            }

            // fill dictionaries
            string text = groupWordsIq.Text;
            ParagraphIQ paragraphIq = groupWordsIq.FirstWord.Sentence.Paragraph;
            if (!this._trackDictionaryByText.ContainsKey(text))
            {
                this._trackDictionaryByText[text] = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
            }

            if (!this._trackDictionaryByText[text].ContainsKey(groupWordsIq))
            {
                // The stored key is a copy, so later edits to the caller's group do not change the
                // stored entry. The value links a derived group back to the group it came from,
                // and null means the group is an original.
                this._trackDictionaryByText[text][groupWordsIq.CreateCopy()] = ((groupWordsIqModified != null) ? groupWordsIqModified.CreateCopy() : null);
            }

            if (!this._trackDictionaryByParagraph.ContainsKey(paragraphIq))
            {
                this._trackDictionaryByParagraph[paragraphIq] = new Dictionary<GroupWordsIQ, string>();

                // we need to hook paragraph to remove track usage if paragraph si disposed or restarted
                paragraphIq.OnDispose += this.paragraphIq_OnDispose;
                paragraphIq.Restarted += this.paragraphIq_Restarted;
            }

            if (!this._trackDictionaryByParagraph[paragraphIq].ContainsKey(groupWordsIq))
            {
                this._trackDictionaryByParagraph[paragraphIq][groupWordsIq.CreateCopy()] = text;
            }
        }

        /// <summary>
        /// Handles the Restarted event of the paragraphIq control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Symenex.IQ.Build.IQEventArgsPosition" /> instance containing the event data.</param>
        private void paragraphIq_Restarted(object sender, IQEventArgsPosition e)
        {
            ParagraphIQ paragraphIq = (ParagraphIQ)sender;
            this.ResetParagraphData(paragraphIq);
        }

        /// <summary>
        /// Handles the OnDispose event of the paragraphIq control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Symenex.IQ.Build.IQEventArgsPosition" /> instance containing the event data.</param>
        private void paragraphIq_OnDispose(object sender, IQEventArgsPosition e)
        {
            ParagraphIQ paragraphIq = (ParagraphIQ)sender;
            this.ResetParagraphData(paragraphIq);
        }

        /// <summary>
        /// Resets the paragraph data.
        /// </summary>
        /// <param name="paragraphIq">The paragraph iq.</param>
        private void ResetParagraphData(ParagraphIQ paragraphIq)
        {
            // first we unhook paragraph
            paragraphIq.OnDispose -= this.paragraphIq_OnDispose;
            paragraphIq.Restarted -= this.paragraphIq_Restarted;

            // then remove track usage from relation text - group
            if (this._trackDictionaryByParagraph.ContainsKey(paragraphIq))
            {
                foreach (var item in this._trackDictionaryByParagraph[paragraphIq])
                {
                    var groupWordsIq = item.Key;
                    var text = item.Value;

                    if (this._trackDictionaryByText.ContainsKey(text) && this._trackDictionaryByText[text] != null)
                    {
                        // remove paragraph
                        if (this._trackDictionaryByText[text].ContainsKey(groupWordsIq))
                        {
                            this._trackDictionaryByText[text].Remove(groupWordsIq);
                        }

                        // check and make sure that in the case when instances no longer exist others groups will take action
                        bool reprocess = false;
                        // Reprocessing is considered only if the removed group's capitalization
                        // did not come from being at a sentence start or after a colon.
                        if (groupWordsIq.FirstWord != null &&
                            !WordIQ.CheckIfFollowsNoContentNoNumbersInSentence(string.Empty, 0, groupWordsIq.FirstWord, string.Empty, string.Empty)
                            && !WordIQ.WordIsAfterColon(string.Empty, 0, groupWordsIq.FirstWord, string.Empty, string.Empty))
                        {
                            // When every remaining occurrence of this text sits at a sentence
                            // start or after a colon, none of them proves the capitalization is
                            // meaningful, so the other paragraphs that use it are asked to be
                            // processed again.
                            if (this._trackDictionaryByText[text].Count > 0)
                            {
                                reprocess = true;
                                foreach (var groupWordsIqItem in this._trackDictionaryByText[text])
                                {
                                    if (groupWordsIqItem.Key.FirstWord != null)
                                    {
                                        if (WordIQ.CheckIfFollowsNoContentNoNumbersInSentence(string.Empty, 0, groupWordsIqItem.Key.FirstWord, string.Empty, string.Empty))
                                        {
                                            continue;
                                        }

                                        if (WordIQ.WordIsAfterColon(string.Empty, 0, groupWordsIqItem.Key.FirstWord, string.Empty, string.Empty))
                                        {
                                            continue;
                                        }

                                        reprocess = false;
                                        break;
                                    }
                                }

                                if (reprocess)
                                {
                                    foreach (var groupWordsIqItem in this._trackDictionaryByText[text])
                                    {
                                        // now reset all connected groups track usage since they are maybe wrongly counted
                                        if (groupWordsIqItem.Value != null)
                                        {
                                            this.ForceConnectedParagraphsToReprocess(groupWordsIqItem.Value, paragraphIq);
                                        }

                                        if (groupWordsIqItem.Key != null)
                                        {
                                            this.ForceConnectedParagraphsToReprocess(groupWordsIqItem.Key, paragraphIq);
                                        }
                                    }
                                }
                            }
                        }

                        // If only one occurrence remains and the removed group held an instance
                        // word, counts tied to that instance may be out of date, so the connected
                        // paragraphs are reprocessed too.
                        if (!reprocess && this._trackDictionaryByText[text].Count == 1)
                        {
                            // now we check and reprocess in the case that there is only one instance and we deleted it
                            foreach (var word in groupWordsIq.Words)
                            {
                                if (word.Instance)
                                {
                                    reprocess = true;
                                    break;
                                }
                            }

                            if (reprocess)
                            {
                                foreach (var groupWordsIqItem in this._trackDictionaryByText[text])
                                {
                                    // now reset all connected groups track usage since they are maybe wrongly counted
                                    if (groupWordsIqItem.Value != null)
                                    {
                                        this.ForceConnectedParagraphsToReprocess(groupWordsIqItem.Value, paragraphIq);
                                    }

                                    if (groupWordsIqItem.Key != null)
                                    {
                                        this.ForceConnectedParagraphsToReprocess(groupWordsIqItem.Key, paragraphIq);
                                    }
                                }
                            }
                        }

                        // Empty text entries are removed so that ContainsKey checks elsewhere mean
                        // at least one tracked group exists.
                        if (this._trackDictionaryByText[text].Count == 0)
                        {
                            this._trackDictionaryByText.Remove(text);
                        }
                    }

                    // The stored copy is disposed only after it has been used for the lookups
                    // above.
                    groupWordsIq.Dispose();
                }

                this._trackDictionaryByParagraph[paragraphIq].Clear();
                this._trackDictionaryByParagraph.Remove(paragraphIq);
            }
        }

        /// <summary>
        /// Forces the rezults gruops that are connected to GroupWordsIq to be recreated.
        /// </summary>
        /// <param name="groupWordsIq">The group words iq.</param>
        private IEnumerable<GroupWordsIQ> ForceConnectedGroupsToReprocessInstances(GroupWordsIQ groupWordsIq)
        {
            Dictionary<GroupWordsIQ, bool> returnValue = new Dictionary<GroupWordsIQ, bool>();
            string text = groupWordsIq.Text;
            if (!this._trackDictionaryByText.ContainsKey(text))
            {
                return new List<GroupWordsIQ>();
            }

            Dictionary<GroupWordsIQ, GroupWordsIQ> groups = this._trackDictionaryByText[text];
            var keys = groups.Keys.ToList();

            // Iterating over a snapshot of the keys, from last to first, leaves room for entries
            // to change while the loop runs.
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ innerGroupWordsIq = keys[i];
                ForceConnectedGroupsToReprocess(groupWordsIq, innerGroupWordsIq, returnValue);
            }

            return returnValue.Keys.ToList();
        }

        /// <summary>
        /// Forces the results groups that are connected to GroupWordsIq to be recreated.
        /// </summary>
        /// <param name="groupWordsIq">The group words iq.</param>
        private IEnumerable<GroupWordsIQ> ForceConnectedGroupsToReprocess(GroupWordsIQ groupWordsIq)
        {
            Dictionary<GroupWordsIQ, bool> returnValue = new Dictionary<GroupWordsIQ, bool>();
            string text = groupWordsIq.Text;
            if (!this._trackDictionaryByText.ContainsKey(text))
            {
                return new List<GroupWordsIQ>();
            }

            Dictionary<GroupWordsIQ, GroupWordsIQ> groups = this._trackDictionaryByText[text];
            var keys = groups.Keys.ToList();
            var values = groups.Values.ToList();
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ innerGroupWordsIq = keys[i];
                GroupWordsIQ innerGroupWordsIqModified = values[i];
                if (innerGroupWordsIqModified != null)
                {
                    ForceConnectedGroupsToReprocess(groupWordsIq, innerGroupWordsIqModified, returnValue);

                    string textValue = innerGroupWordsIqModified.Text;
                    if (this._trackDictionaryByText.ContainsKey(textValue))
                    {
                        foreach (var item in this._trackDictionaryByText[textValue])
                        {
                            GroupWordsIQ modifiedkey = item.Key;
                            ForceConnectedGroupsToReprocess(groupWordsIq, modifiedkey, returnValue);
                        }

                        // An entry that came from another group is removed once its related groups
                        // have been collected, and later calls will not return it again. Removing
                        // it is safe here because the loop runs over key and value lists copied
                        // beforehand.
                        groups.Remove(innerGroupWordsIq);
                    }
                }
                else
                {
                    ForceConnectedGroupsToReprocess(groupWordsIq, innerGroupWordsIq, returnValue);
                }
            }

            return returnValue.Keys.ToList();
        }

        /// <summary>
        /// Forces the connected paragraphs to reprocess.
        /// </summary>
        /// <param name="groupWordsIq">The group words iq.</param>
        /// <param name="paragraphIqExcluded">The paragraph iq excluded.</param>
        private void ForceConnectedParagraphsToReprocess(GroupWordsIQ groupWordsIq, ParagraphIQ paragraphIqExcluded)
        {
            string text = groupWordsIq.Text;
            if (!this._trackDictionaryByText.ContainsKey(text))
            {
                return;
            }

            foreach (var group in this._trackDictionaryByText[text])
            {
                GroupWordsIQ innerGroupWordsIq = group.Key;
                if (innerGroupWordsIq.Words != null
                    && innerGroupWordsIq.FirstWord != null
                    && innerGroupWordsIq.FirstWord.Sentence != null
                    && innerGroupWordsIq.FirstWord.Sentence.Paragraph != null
                    && innerGroupWordsIq.FirstWord.Sentence.Paragraph.Position != null)
                {
                    // The paragraph being reset is excluded, since it is already being rebuilt.
                    if (paragraphIqExcluded != innerGroupWordsIq.FirstWord.Sentence.Paragraph)
                    {
                        // reprocess this paragraphs usage
                        using (IQEventArgs args =
                            new IQEventArgs(string.Empty, eDocumentObject.Word, eDocumentOperation.RequestReprocessParagraph, null,
                                new List<string>() { innerGroupWordsIq.FirstWord.Sentence.Paragraph.Position.Id }))
                        {
                            innerGroupWordsIq.FirstWord.Sentence.Paragraph.Document.InformationRequest(args);
                        }
                    }

                    GroupWordsIQ innerGroupWordsIqModified = group.Value;
                    if (innerGroupWordsIqModified != null)
                    {
                        string textValue = innerGroupWordsIqModified.Text;
                        if (this._trackDictionaryByText.ContainsKey(textValue))
                        {
                            // reprocess all connected paragraphs
                            foreach (var item in this._trackDictionaryByText[textValue])
                            {
                                GroupWordsIQ modifiedkey = item.Key;
                                if (modifiedkey.Words != null
                                    && modifiedkey.FirstWord != null
                                    && modifiedkey.FirstWord.Sentence != null
                                    && modifiedkey.FirstWord.Sentence.Paragraph != null
                                    && modifiedkey.FirstWord.Sentence.Paragraph.Position != null)
                                {
                                    if (paragraphIqExcluded != modifiedkey.FirstWord.Sentence.Paragraph)
                                    {
                                        using (IQEventArgs args =
                                        new IQEventArgs(
                                            string.Empty,
                                            eDocumentObject.Word,
                                            eDocumentOperation.RequestReprocessParagraph,
                                            null,
                                            new List<string>() { modifiedkey.FirstWord.Sentence.Paragraph.Position.Id }))
                                        {
                                            modifiedkey.FirstWord.Sentence.Paragraph.Document.InformationRequest(args);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Forces the results groups that are connected to GroupWordsIq to be recreated.
        /// </summary>
        /// <param name="groupWordsIq">The group words iq.</param>
        /// <param name="groupWordsIqStored">The group words iq stored.</param>
        /// <param name="returnValue">The return values.</param>
        private static void ForceConnectedGroupsToReprocess(GroupWordsIQ groupWordsIq, GroupWordsIQ groupWordsIqStored, Dictionary<GroupWordsIQ, bool> returnValue)
        {
            // Groups that were disposed (Words is null) and the group that made the request are
            // left out of the result.
            if (groupWordsIqStored.Words != null && groupWordsIq != groupWordsIqStored)
            {
                if (!returnValue.ContainsKey(groupWordsIqStored))
                {
                    returnValue.Add(groupWordsIqStored, true);
                }
            }
        }

        /// <summary>
        /// Removes the first word of the group and adds result group to the tracking collection.
        /// </summary>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <param name="groupWordsIq">The group words iq.</param>
        /// <param name="reprocessedGroupWordsIqs">The resulting GroupWordsIQs</param>
        /// <param name="singleInstance">if set to <c>true</c> [single instance].</param>
        /// <param name="actLogic">if set to <c>true</c> [act logic].</param>
        /// <returns>New modified GroupWordsIQ</returns>
        private GroupWordsIQ RemoveFirstWordAddResultGroupToTheTrackingCollection(
            Hashtable hashtableInstances, GroupWordsIQ groupWordsIq, List<GroupWordsIQ> reprocessedGroupWordsIqs, bool singleInstance, bool actLogic)
        {
            GroupWordsIQ returnValue = groupWordsIq.CreateCopy();
            returnValue.Words.RemoveAt(0);
            TrimUnwantedWords_ResetHashCode(returnValue);

            List<GroupWordsIQ> potentialCandidates = this.ProcessCandidateForInstances(hashtableInstances, returnValue, singleInstance, actLogic);

            TrimUnwantedWords_ResetHashCode(returnValue);
            if (returnValue.Words.Count > 0)
            {
                this.Add(returnValue, groupWordsIq);
            }

            foreach (GroupWordsIQ potentialCandidate in potentialCandidates)
            {
                TrimUnwantedWords_ResetHashCode(potentialCandidate);
                if (potentialCandidate.Words.Count > 0)
                {
                    this.Add(potentialCandidate, groupWordsIq);
                }
            }

            reprocessedGroupWordsIqs.AddRange(potentialCandidates);
            return returnValue;
        }

        /// <summary>
        /// Checks if group contains instances.
        /// </summary>
        /// <param name="groupWordsIq">The group words iq.</param>
        /// <param name="hashtableInstances">The hashtable instances.</param>
        /// <returns>ResultsContains Instance record</returns>
        private static ResultContainsInstances CheckIfContainsInstances(GroupWordsIQ groupWordsIq, Hashtable hashtableInstances)
        {
            int namedWords = 0;
            int instances = 0;
            bool boolContainsInstances = false;
            bool boolOneInstance = true;
            bool boolOnlyInstances = false;
            bool boolLowercaseWords = false;
            bool boolPunctuationInsideGroup = false;
            bool boolPureInstanceGroups = true;
            bool boolInstanceGroup = false;
            bool boolPreviousWordIstanceCapital = false;
            bool boolPreviousWordNotInstanceCapital = false;
            Hashtable hashtableGroupHashUsed = new Hashtable();
            foreach (WordIQ word in groupWordsIq.Words)
            {
                if (word.WordType == eWordType.Word)
                {
                    if (word.Capitalized || word.CapitalizedMixed || word.Uppercase)
                    {
                        int hash = word.GetHashCode();
                        if (hashtableInstances.ContainsKey(hash))
                        {
                            instances++;
                            if (hashtableInstances[hash] != null)
                            {
                                // A non-null value in the instance table is the result group that
                                // owns that word; counting distinct owner groups, not words, is
                                // what decides ContainsOneInstance below.
                                int hashOutsideGroup = ((GroupWordsIQ)hashtableInstances[hash]).GetHashCode();
                                if (!hashtableGroupHashUsed.ContainsKey(hashOutsideGroup))
                                {
                                    hashtableGroupHashUsed[hashOutsideGroup] = true;
                                }
                            }

                            boolPreviousWordIstanceCapital = true;
                        }
                        else
                        {
                            boolPreviousWordNotInstanceCapital = true;
                            namedWords++;
                        }
                    }
                    else
                    {
                        int hash = word.GetHashCode();
                        if (hashtableInstances.ContainsKey(hash))
                        {
                            instances++;
                            if (hashtableInstances[hash] != null)
                            {
                                int hashOutsideGroup = ((GroupWordsIQ)hashtableInstances[hash]).GetHashCode();
                                if (!hashtableGroupHashUsed.ContainsKey(hashOutsideGroup))
                                {
                                    hashtableGroupHashUsed[hashOutsideGroup] = true;
                                }
                            }

                            boolPreviousWordIstanceCapital = true;
                        }
                        else
                        {
                            boolLowercaseWords = true;

                            if (boolPureInstanceGroups)
                            {
                                // A group stays "pure" only while each run of capitalized words
                                // before a lowercase word is entirely instance or entirely
                                // non-instance; a run that mixes both (or has neither, such as two
                                // lowercase words in a row) clears the flag for good.
                                boolPureInstanceGroups = (boolPreviousWordIstanceCapital != boolPreviousWordNotInstanceCapital);
                            }

                            if (boolPreviousWordIstanceCapital != boolPreviousWordNotInstanceCapital)
                            {
                                if (boolPreviousWordIstanceCapital)
                                {
                                    boolInstanceGroup = true;
                                }
                            }

                            boolPreviousWordIstanceCapital = false;
                            boolPreviousWordNotInstanceCapital = false;
                        }
                    }
                }
                else if (word.WordType == eWordType.Punctuation)
                {
                    // commas and other punctuations should be excluded from groups;
                    if (word.FirstCharacter.Character == ',' || word.FirstCharacter.Character == ';'
                        || word.FirstCharacter.Character == ':')
                    {
                        // A comma, semicolon or colon counts only when it is inside the group and
                        // followed by a space; one at either end is trimmed elsewhere and is not
                        // treated as a separator.
                        if (word != groupWordsIq.FirstWord && word != groupWordsIq.LastWord && word.NextWord != null)
                        {
                            if (word.NextWord.WordType == eWordType.Space)
                            {
                                boolPunctuationInsideGroup = true;
                            }
                        }
                    }
                }
            }

            // The last run has no lowercase word after it, so the same purity and instance-group
            // checks are repeated here for the trailing run.
            if (boolPureInstanceGroups)
            {
                boolPureInstanceGroups = (boolPreviousWordIstanceCapital != boolPreviousWordNotInstanceCapital);
            }

            if (boolPreviousWordIstanceCapital != boolPreviousWordNotInstanceCapital)
            {
                if (boolPreviousWordIstanceCapital)
                {
                    boolInstanceGroup = true;
                }
            }

            if (instances > 0)
            {
                boolContainsInstances = true;
            }

            // Two or more distinct owner groups means the words come from different result groups;
            // zero or one owner keeps ContainsOneInstance true, including when no instance has an
            // owner recorded.
            if (hashtableGroupHashUsed.Count > 1)
            {
                boolOneInstance = false;
            }

            // Only capitalized words outside the instance table count as named words, so a group
            // of instances plus lowercase words still reports ContainsOnlyInstances.
            boolOnlyInstances = namedWords == 0;

            return new ResultContainsInstances()
                {
                    ContainsInstances = boolContainsInstances,
                    ContainsOnlyInstances = boolOnlyInstances,
                    ContainsOneInstance = boolOneInstance,
                    ContainsLowercaseWords = boolLowercaseWords,
                    ContainsPunctuation = boolPunctuationInsideGroup,
                    ContainsPureInstanceGroups = boolPureInstanceGroups,
                    ContainsInstanceGroup = boolInstanceGroup
                };
        }

        /// <summary>
        /// Gets possible out of date group for particular words
        /// </summary>
        /// <param name="groupWordsTexts">List of words to process</param>
        /// <returns>Dictionary with result texts group words that contain any of the given words inside wordsvas key; values are result group words</returns>
        public Dictionary<string, List<GroupWordsIQ>> GetPossibleOutOfDateGroup(List<string> groupWordsTexts)
        {
            Dictionary<string, List<GroupWordsIQ>> returnValue = new Dictionary<string, List<GroupWordsIQ>>();
            foreach (string text in groupWordsTexts)
            {
                if (this._trackDictionaryByText.ContainsKey(text))
                {
                    //// get words from used configurations
                    var words = this._trackDictionaryByText[text].Keys;
                    var wordsUsed = words.SelectMany(c => c.Words).ToList();

                    //// get confogurations and check them all for the possibility
                    string textToCompare = text;

                    Dictionary<string, Dictionary<GroupWordsIQ, GroupWordsIQ>> dicForCheck = new Dictionary<string, Dictionary<GroupWordsIQ, GroupWordsIQ>>();
                    foreach (var item in this._trackDictionaryByText)
                    {
                        string key = item.Key;
                        // Entries derived from this text are found by their link value; the text's
                        // own entry is skipped.
                        if (key == textToCompare)
                        {
                            continue;
                        }

                        Dictionary<GroupWordsIQ, GroupWordsIQ> value = item.Value;
                        if (value != null)
                        {
                            int matches = 0;
                            foreach (var groupWordsIq in value.Values)
                            {
                                if (groupWordsIq != null && groupWordsIq.Text == textToCompare)
                                {
                                    matches++;
                                }
                            }

                            if (matches > 0)
                            {
                                dicForCheck.Add(key, value);
                            }
                        }
                    }

                    foreach (var item in dicForCheck)
                    {
                        // A derived set is returned only when its size differs from the source set
                        // and all of its words come from the source occurrences. That marks it as
                        // a possible stale split of the source.
                        if (item.Value.Count != words.Count)
                        {
                            bool sameBase = true;
                            foreach (var groupWordsIq in item.Value)
                            {
                                var sourceWords = groupWordsIq.Key.Words.ToList();
                                foreach (var word in sourceWords)
                                {
                                    if (!wordsUsed.Contains(word))
                                    {
                                        sameBase = false;
                                        break;
                                    }
                                }

                                if (!sameBase)
                                {
                                    break;
                                }
                            }

                            if (sameBase)
                            {
                                if (returnValue.ContainsKey(item.Key))
                                {
                                    returnValue[item.Key].AddRange(item.Value.Keys);
                                }
                                else
                                {
                                    var newlist = new List<GroupWordsIQ>();
                                    newlist.AddRange(item.Value.Keys);
                                    returnValue.Add(item.Key, newlist);
                                }
                            }
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Subclass to hold result looking for instances.
        /// </summary>
        private struct ResultContainsInstances
        {
            /// <summary>
            /// Gets or sets a value indicating whether [contains instances].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [contains instances]; otherwise, <c>false</c>.
            /// </value>
            public bool ContainsInstances { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [contains instance group].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [contains instance group]; otherwise, <c>false</c>.
            /// </value>
            public bool ContainsInstanceGroup { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [contains one instance]. -  instances used only once/in one of the candidates
            /// </summary>
            /// <value>
            ///   <c>true</c> if [contains one instance]; otherwise, <c>false</c>.
            /// </value>
            public bool ContainsOneInstance { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [contains only instances]. - no not instances exist
            /// </summary>
            /// <value>
            ///   <c>true</c> if [contains only instances]; otherwise, <c>false</c>.
            /// </value>
            public bool ContainsOnlyInstances { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [contains pure instance groups]. - instances are grouped (not as parta of other groups)
            /// </summary>
            /// <value>
            ///   <c>true</c> if [contains pure instance groups]; otherwise, <c>false</c>.
            /// </value>
            public bool ContainsPureInstanceGroups { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [contains lowercase words]. - group words contains lowercase words
            /// </summary>
            /// <value>
            ///   <c>true</c> if [contains lowercase words]; otherwise, <c>false</c>.
            /// </value>
            public bool ContainsLowercaseWords { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [contains punctuation]. - group words contains punctuation inside of the words
            /// </summary>
            /// <value>
            ///   <c>true</c> if [contains punctuation]; otherwise, <c>false</c>.
            /// </value>
            public bool ContainsPunctuation { get; set; }
        }
    }
}
