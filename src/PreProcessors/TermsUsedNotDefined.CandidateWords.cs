using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Symenex.Helpers;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;
using Symenex.Logging;

namespace Symenex.Filters.PreProcessors
{
    public partial class TermsUsedNotDefined : IPreProcessor
    {
        /// <summary>
        /// Scans backwards and returns the last content or punctuation character, skipping spaces
        /// and other types; returns null for a null sentence, a null character list, or a sentence
        /// with neither kind.
        /// </summary>
        private static CharacterIQ GetFirstContentOrPunctuationFromTheEnd(SentenceIQ sentence)
        {
            if (sentence != null && sentence.CharactersList != null)
            {
                for (int counterWords = sentence.CharactersList.Count - 1; counterWords >= 0; counterWords--)
                {
                    CharacterIQ character = sentence.CharactersList[counterWords];
                    if (character.CharacterType == eCharacterType.Content
                         ||
                        character.CharacterType == eCharacterType.Punctuation)
                    {
                        return character;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Lookup is by the word's hash code, so the table must have been filled with GetHashCode
        /// values of the same words.
        /// </summary>
        private static bool WordsIsInstance(WordIQ candidateWordIq, Hashtable hashtableInstances)
        {
            if (hashtableInstances.ContainsKey(candidateWordIq.GetHashCode()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private static List<List<WordIQ>> SplitWordsByCharacter(List<WordIQ> possibleCandidates, char splitByChar)
        {
            List<List<WordIQ>> splitedList = new List<List<WordIQ>>();

            List<WordIQ> splitedSentence = new List<WordIQ>();
            foreach (WordIQ word in possibleCandidates)
            {
                // Only a punctuation word made of exactly the split character counts as a
                // separator; a word that merely contains it stays in the current group.
                if (word.WordType == eWordType.Punctuation && word.CharactersList.Count == 1 && word.CharactersList[0].Character == splitByChar)
                {
                    // Adjacent separators, or a separator at either end, add an empty group, so
                    // callers must cope with empty lists. An input without the character gives a
                    // single group holding every word.
                    splitedList.Add(splitedSentence);
                    splitedSentence = new List<WordIQ>();
                }
                else
                {
                    splitedSentence.Add(word);
                }
            }
            // The trailing group is always added, so the result is never empty, even for an empty
            // input.
            splitedList.Add(splitedSentence);
            return splitedList;
        }

        private static bool ThereAreValidCandidates(string rootFunction, int level, List<WordIQ> possibleCandidates, string filter, string callingFunction)
        {
            int newLevel = level + 1;

            //Precondition of function: EITHER first word of last sentence is not a word (like a begin table character) OR last word of word list is not a word (like an end table character)
            bool valid = true;

            // Candidates directly preceded by a TC code, or by a TC code and one space, are
            // rejected before any other test; the order of the else-if chain matters because each
            // test only runs when all earlier ones failed.
            if (WordIQ.PreviousWordInSentenceExists(rootFunction, newLevel, possibleCandidates[0], filter, "ThereAreValidCandidates")
                && WordIQ.PreviousWordInSentenceATcCode(rootFunction, newLevel, possibleCandidates[0], filter, "ThereAreValidCandidates"))
            {
                valid = false;
            }
            else if (WordIQ.PreviousWordInSentenceExists(rootFunction, newLevel, possibleCandidates[0], filter, "ThereAreValidCandidates")
                     && WordIQ.PreviousWordInSentenceASpace(rootFunction, newLevel, possibleCandidates[0], filter, "ThereAreValidCandidates")
                     && WordIQ.PreviousPreviousWordInSentenceExists(rootFunction, newLevel, possibleCandidates[0], filter, "ThereAreValidCandidates")
                     && WordIQ.PreviousPreviousWordInSentenceATcCode(rootFunction, newLevel, possibleCandidates[0], filter, "ThereAreValidCandidates"))
            {
                valid = false;
            }
            else if (WordIQ.PreviousWordInSentenceExists(rootFunction, newLevel, possibleCandidates[possibleCandidates.Count - 1], filter, "ThereAreValidCandidates")
                     && LastCharacterInPreviousWordADoubleQuote(rootFunction, newLevel, possibleCandidates, filter, "ThereAreValidCandidates")

                     && WordIQ.NextWordInParagraphExists(rootFunction, newLevel, possibleCandidates[0], filter, "ThereAreValidCandidates")
                     && FirstCharacterInNextWordInParagraphADoubleQuote(rootFunction, newLevel, possibleCandidates[0], filter, "ThereAreValidCandidates"))
            {
                valid = false;
            }
            else if (ThereIsOnlyOnePossibleCandidate(rootFunction, newLevel, possibleCandidates, filter, "ThereAreValidCandidates")
                && WordIQ.LengthLessThan4(rootFunction, newLevel, possibleCandidates[0], filter, "ThereAreValidCandidates"))
            {
                valid = false;
            }
            else if (WordIQ.SentenceCapitalized(rootFunction, newLevel, possibleCandidates[0], filter, "ThereAreValidCandidates"))
            {
                valid = false;
            }
            else if (IsSentenceCapitalizedBeforeColon(rootFunction, newLevel, possibleCandidates, filter, "ThereAreValidCandidates"))
            {
                valid = false;
            }
            else if (IsInPartOfSentenceCapitalizedBeforeColon(possibleCandidates))
            {
                valid = false;
            }

            // Logged at the caller's level, while the nested checks above log at level + 1, so the
            // trace shows them indented under this decision.
            WordIQ.LogStatus(rootFunction, level, possibleCandidates[0], "ThereAreValidCandidates", valid, filter, callingFunction);

            return valid;
        }

        private static bool FirstWordOfTheSentenceIsASpace(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {
            // Assumes the sentence has at least one word; an empty Words list throws.
            bool test = word.Sentence.Words[0].WordType == eWordType.Space;
            WordIQ.LogStatus(rootFunction, level, word.Sentence.Words[0], "FirstWordOfTheSentenceIsASpace", test, filter, callingFunction);
            return test;
        }

        private static bool SecondWordInASentence(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {
            // WordIndex is zero-based here, so 1 means the second word.
            bool test = word.Position.WordIndex == 1;
            WordIQ.LogStatus(rootFunction, level, word, "SecondWordInASentence", test, filter, callingFunction);
            return test;
        }

        /// <summary>
        /// In the sentence :- "Polyurethane resins are isocyanates.   " , the word is_a is defined in this sentence but is not present in possibleCandidates.
        /// Hence, if possibleCandidates has one count, the word is not defined here.  Thus, if there is only one possibleCandidate, then it must not be defined.
        /// Contrast this with a sentence that begins with a "CL".  If we delete the second word (like the word is_a), "CL" will be the first word in the sentence.
        /// That sentence is eliminated by other functions and no candidate will appear for the sentence "CL  a prescription stimulant".  If possibleCandidate has only
        /// one count, it would be a sentence with just the word 'CL'.  But "CL" must be defined in this sentence as it is not possible for an instance of CL to
        /// exist without this definition in the same sentence.
        /// </summary>
        /// <param name="rootFunction"></param>
        /// <param name="level"></param>
        /// <param name="possibleCandidates"></param>
        /// <param name="filter"></param>
        /// <param name="callingFunction"></param>
        /// <returns></returns>
        private static bool ThereIsOnlyOnePossibleCandidate(string rootFunction, int level, List<WordIQ> possibleCandidates, string filter, string callingFunction)
        {
            bool test = possibleCandidates.Count == 1;
            WordIQ.LogStatus(rootFunction, level, "ThereIsOnlyOnePossibleCandidate", test, filter, callingFunction);
            return test;
        }

        private static bool FirstCharacterInNextWordInParagraphADoubleQuote(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {
            // Assumes a next paragraph word exists with at least one character; callers check
            // NextWordInParagraphExists first.
            bool test = word.NextParagraphWord.CharactersList[0].Character == '"';
            WordIQ.LogStatus(rootFunction, level, word.NextParagraphWord, "FirstCharacterInNextWordInParagraphADoubleQuote", test, filter, callingFunction);
            return test;
        }

        private static bool LastCharacterInPreviousWordADoubleQuote(string rootFunction, int level, List<WordIQ> possibleCandidates, string filter, string callingFunction)
        {
            // Reads the last character of the word before the last candidate; assumes that
            // previous word exists and has at least one character, which the caller checks with
            // PreviousWordInSentenceExists first.
            bool test = possibleCandidates[possibleCandidates.Count - 1].PreviousWord.CharactersList[possibleCandidates[possibleCandidates.Count - 1].PreviousWord.CharactersList.Count - 1].Character == '"';
            WordIQ.LogStatus(rootFunction, level, possibleCandidates[possibleCandidates.Count - 1].PreviousWord, "LastCharacterInPreviousWordADoubleQuote", test, filter, callingFunction);
            return test;
        }

        /// <summary>
        /// This is a loop from the back of the possibleCandidates removing words until a word that is capitalized, capitalized mixed, uppercase or a quote is found
        /// </summary>
        /// <param name="possibleCandidates"></param>
        private static void RemoveWordsFromRearTillWordIsCapitalizedOrCapitalizedMixedOrUppercaseOrQuote(List<WordIQ> possibleCandidates)
        {
            // Trims from the end until the last word is a capitalised, mixed-capital, upper-case
            // or hyphen-pattern content word, or a quote mark. A list with no such word ends up
            // empty.
            while (possibleCandidates.Count > 0)
            {
                int counterPossible = possibleCandidates.Count - 1;
                if (possibleCandidates[counterPossible].WordType == eWordType.Content
                        && (possibleCandidates[counterPossible].Capitalized
                        || possibleCandidates[counterPossible].CapitalizedMixed
                        || possibleCandidates[counterPossible].Uppercase
                        || LegislationRulePattern.IsWordPartOfHyphenPattern(possibleCandidates[counterPossible])))
                {
                    break;
                }
                else if (possibleCandidates[counterPossible].WordType == eWordType.Punctuation
                         && (string.Compare(possibleCandidates[counterPossible].Text, DocumentIQ.QUOTE.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase) == 0
                              || string.Compare(possibleCandidates[counterPossible].Text, DocumentIQ.QUOTE_H.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase) == 0))
                {
                    break;
                    //for sentence : "his name (fig. 1)  " removal of Candiates will result into only a single ")" saved for further processing and then a ")" does not have an uppercase.
                    //so need to check for blanket brackets in the sentence.
                }
                else if (possibleCandidates[counterPossible].WordType == eWordType.Punctuation &&
                         possibleCandidates[counterPossible].PreviousSentenceWord != null &&
                         possibleCandidates[counterPossible].PreviousSentenceWord.WordType == eWordType.Content &&
                         possibleCandidates[counterPossible].PreviousSentenceWord.PreviousSentenceWord != null)
                {
                    if (possibleCandidates[counterPossible].PreviousSentenceWord.PreviousSentenceWord.WordType == eWordType.Punctuation ||
                        possibleCandidates[counterPossible].Text[0] == ']' && ListContainsWordWithString(possibleCandidates, "[") ||
                        possibleCandidates[counterPossible].Text[0] == ')' && ListContainsWordWithString(possibleCandidates, "("))
                    {
                            break;
                    }
                    else if (possibleCandidates[counterPossible].Text[0] == '}' && ListContainsWordWithString(possibleCandidates, "{"))
                    {
                        // A closing '}' with a matching '{' ends the trim here without removing
                        // it, like the breaks above.
                        return;
                    }
                }
                possibleCandidates.RemoveAt(counterPossible);
            }
        }

        private static bool ListContainsWordWithString(List<WordIQ> listToSearch, string stringToSearch)
        {
            bool returnValue = false;
            int stringToSearchLength = stringToSearch.Length;

            if (listToSearch != null && listToSearch.Count > 0)
            {
                for (int counter = listToSearch.Count - 1; counter >= 0; counter--)
                {
                    // Checking the character count first is a cheap filter before the string
                    // comparison; only whole-word matches count, so "(" inside a longer word is
                    // not found.
                    if (listToSearch[counter].CharactersList.Count == stringToSearchLength && listToSearch[counter].Text == stringToSearch)
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// This is a loop from the front of the possibleCandidates acting as quasi safety net, removing words until the earliest (from front) word that is a candidate is found
        /// </summary>
        /// <param name="possibleCandidates"></param>
        private static void RemoveWordsFromFrontTillWordIsCapitalizedOrCapitalizedMixedOrUppercase(List<WordIQ> possibleCandidates)
        {
            // Unlike the rear trim, quotes and brackets are not kept here: everything before the
            // first capitalised, mixed-capital or upper-case content word is dropped.
            while (possibleCandidates.Count > 0)
            {
                if (possibleCandidates[0].WordType == eWordType.Content)
                {
                    if (possibleCandidates[0].Capitalized || possibleCandidates[0].CapitalizedMixed)
                    {
                        break;
                    }
                    else if (possibleCandidates[0].Uppercase)
                    {
                        break;
                    }
                }
                possibleCandidates.RemoveAt(0);
            }
        }

        /// <summary>
        /// The logic presumes that a definition is before and usually adjacent to the word that is being shortened.  Hence, the previous two words in the sentence and paragraph are looked at. However, if the second word
        /// before?  is a roman numeral if the word with the synonym is listed with a roman numeral ("its name" may be defined in (i) "this name  is" and "thing its name")
        /// </summary>
        private static void AddPreviousTwoWordsToPossibleCandidates(string rootFunction, int level, Hashtable hashtableProcessed, List<WordIQ> possibleCandidates, string filter)
        {
            int newLevel = level + 1;

            // Both previous words are prepended only when the whole pattern holds: a space
            // directly before the first candidate and an upper-case content word before that.
            if (PreviousTwoWordsInSentencesAreContentInUppercaseAndSpaceAndNotRomanNumber(rootFunction, newLevel, hashtableProcessed, possibleCandidates, filter, "AddPreviousTwoWordsToPossibleCandidates"))
            {
                // Each inserted word is also recorded in hashtableProcessed, so later calls do not
                // take it up again. Hashtable.Add throws on a duplicate key, which the ContainsKey
                // checks in the test guard against.
                possibleCandidates.Insert(0, possibleCandidates[0].PreviousSentenceWord);
                hashtableProcessed.Add(possibleCandidates[0].GetHashCode(), possibleCandidates[0].GetHashCode());
                LogAddingToHashtableProcessed(rootFunction, newLevel, "GetCandidatesForTermsFiltered", "AddPreviousTwoWordsToPossibleCandidates", possibleCandidates[0]);

                // After the first insert, possibleCandidates[0] is the space, so its
                // PreviousSentenceWord is the upper-case word two places back.
                possibleCandidates.Insert(0, possibleCandidates[0].PreviousSentenceWord);
                hashtableProcessed.Add(possibleCandidates[0].GetHashCode(), possibleCandidates[0].GetHashCode());
                LogAddingToHashtableProcessed(rootFunction, newLevel, "GetCandidatesForTermsFiltered", "AddPreviousTwoWordsToPossibleCandidates", possibleCandidates[0]);
            }
        }

        /// <summary>
        /// The logic presumes that a definition is before and usually adjacent to the word that is being shortened.  Hence, the previous two words in the sentence and paragraph are looked at.
        /// </summary>
        /// <param name="rootFunction"></param>
        /// <param name="level"></param>
        /// <param name="hashtableProcessed"></param>
        /// <param name="possibleCandidates"></param>
        /// <param name="filter"></param>
        /// <param name="callingFunction"></param>
        /// <returns></returns>
        private static bool PreviousTwoWordsInSentencesAreContentInUppercaseAndSpaceAndNotRomanNumber(string rootFunction, int level, Hashtable hashtableProcessed, List<WordIQ> possibleCandidates, string filter, string callingFunction)
        {
            int newLevel = level + 1;

            bool test =
                    WordIQ.PreviousWordInSentenceExists(rootFunction, newLevel, possibleCandidates[0], filter, "PreviousTwoWordsInSentencesAreContentInUppercaseAndSpace")
                    && WordIQ.PreviousWordInSentenceASpace(rootFunction, newLevel, possibleCandidates[0], filter, "PreviousTwoWordsInSentencesAreContentInUppercaseAndSpace")
                    && !hashtableProcessed.ContainsKey(possibleCandidates[0].PreviousSentenceWord.GetHashCode())

                    && WordIQ.PreviousPreviousWordInSentenceExists(rootFunction, newLevel, possibleCandidates[0], filter, "PreviousTwoWordsInSentencesAreContentInUppercaseAndSpace")
                    && WordIQ.PreviousPreviousWordInSentenceAContent(rootFunction, newLevel, possibleCandidates[0], filter, "PreviousTwoWordsInSentencesAreContentInUppercaseAndSpace")
                    && !hashtableProcessed.ContainsKey(possibleCandidates[0].PreviousSentenceWord.PreviousSentenceWord.GetHashCode())
                    && WordIQ.PreviousPreviousWordInSentenceAnUppercase(rootFunction, newLevel, possibleCandidates[0], filter, "PreviousTwoWordsInSentencesAreContentInUppercaseAndSpace")
                    && WordIQ.PreviousPreviousWordInSentenceLengthGreaterThanOne(rootFunction, newLevel, possibleCandidates[0], filter, "PreviousTwoWordsInSentencesAreContentInUppercaseAndSpace")
                    && !WordIQ.PreviousPreviousWordNumeric(rootFunction, newLevel, possibleCandidates[0], filter, "PreviousTwoWordsInSentencesAreContentInUppercaseAndSpace")
                    && (!NumberingEngine.CheckIfRomanCandidate(possibleCandidates[0].PreviousWord.PreviousWord.Text)
                                || !LegislationRulePattern.IsItRule(possibleCandidates[0].Text));

            WordIQ.LogStatus(rootFunction, level, possibleCandidates[0], "PreviousTwoWordsInSentencesAreContentInUppercaseAndSpace", test, filter, callingFunction);

            return test;
        }

        /// <summary>
        /// This is a loop from the back of the possibleCandidates removing spaces and words that are not in capitalized format as those can't be candidates for shortened forms
        /// </summary>
        /// <param name="possibleCandidates"></param>
        private static void RemoveSpacesOrWordsNotCapitalized_MixedCapAndNotUppercaseFromRear(List<WordIQ> possibleCandidates)
        {
            // Spaces and words that are neither capitalised, mixed-capital, upper-case nor part of
            // a hyphen pattern are removed from the end; an all-lowercase list ends empty.
            while (possibleCandidates.Count > 0
              && (possibleCandidates[possibleCandidates.Count - 1].WordType == eWordType.Space
                    || (possibleCandidates[possibleCandidates.Count - 1].Capitalized == false
                         && possibleCandidates[possibleCandidates.Count - 1].CapitalizedMixed == false
                         && possibleCandidates[possibleCandidates.Count - 1].Uppercase == false
                         && LegislationRulePattern.IsWordPartOfHyphenPattern(possibleCandidates[possibleCandidates.Count - 1]) == false)))
            {
                possibleCandidates.RemoveAt(possibleCandidates.Count - 1);
            }
        }

        /// <summary>
        /// This is a loop from the back of the groupWords removing spaces and words that are not in capitalized format as those can't be candidates for shortened forms
        /// </summary>
        /// <param name="groupWords"></param>
        public static void RemoveSpacesOrWordsNotCapitalized_MixedCapAndNotUppercaseFromRear(GroupWordsIQ groupWords)
        {
            // Numeric words stop the trim, so a trailing number stays in the group; unlike the
            // list overload, hyphen patterns get no special treatment here.
            while (groupWords.Words.Count > 0
              && (!groupWords.Words[groupWords.Words.Count - 1].Numeric
                    && (groupWords.Words[groupWords.Words.Count - 1].WordType == eWordType.Space
                         || (groupWords.Words[groupWords.Words.Count - 1].Capitalized == false
                              && groupWords.Words[groupWords.Words.Count - 1].CapitalizedMixed == false
                              && groupWords.Words[groupWords.Words.Count - 1].Uppercase == false))))
            {
                groupWords.Words.RemoveAt(groupWords.Words.Count - 1);
            }
        }

        /// <summary>
        /// This is a loop from the front of the groupWords removing spaces and words that are not in capitalized format as those can't be candidates for shortened forms
        /// </summary>
        /// <param name="groupWords"></param>
        public static void RemoveSpacesOrWordsNotCapitalized_MixedCapAndNotUppercaseFromFront(GroupWordsIQ groupWords)
        {
            // Mirrors the rear trim from the front: a leading numeric word is kept and stops the
            // loop.
            while (groupWords.Words.Count > 0
              && (!groupWords.Words[0].Numeric
                    && (groupWords.Words[0].WordType == eWordType.Space
                         || (groupWords.Words[0].Capitalized == false
                              && groupWords.Words[0].CapitalizedMixed == false
                              && groupWords.Words[0].Uppercase == false))))
            {
                groupWords.Words.RemoveAt(0);
            }
        }

        private static void LogPossibleCandidates(string rootFunction, int level, IEnumerable<WordIQ> possibleCandidates, string reason)
        {
            // The message is built only when logging is on, so the string work costs nothing
            // otherwise.
            if (DataObjectIQ.LoggingEnabled == true)
            {
                StringBuilder sbTemp = new StringBuilder();
                foreach (WordIQ wiq in possibleCandidates)
                {
                    sbTemp.Append(Environment.NewLine);
                    sbTemp.Append(wiq.Text);
                    sbTemp.Append(" ");
                    sbTemp.Append("(");
                    sbTemp.Append(wiq.GetHashCode());
                    sbTemp.Append(")");
                    sbTemp.Append(" ");
                    // Appends the static WordIQ.Info, not a value taken from wiq, so every line in
                    // one message gets the same text.
                    sbTemp.Append(WordIQ.Info);
                }
                string tempLogger = string.Format("{0} Lvl: {1} {2} Reason: {3} : Possible candidate words are : {4}", rootFunction, level.ToString(), WordIQ.Info, reason, sbTemp);
                Logger.Write(tempLogger);
            }
        }
    }
}
