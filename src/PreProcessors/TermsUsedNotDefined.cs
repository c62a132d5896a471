/*
 * Finds date phrases among candidate terms and files each as a group under the "Dates" category.
 * The static constructor builds five shared side-filter groups once. ApplySidedFiltersDates walks
 * the sorted terms from last to first and starts a group at each trigger word that is not in a
 * title. It grows the group rightward and then leftward with ValidateDateCandidate and shapes it
 * with the trim helpers. It keeps the group only when none of its words is already claimed or
 * overlaps a definition. The IPreProcessor members report the type name, five preprocessor names
 * and a synchronous run scope.
 */
using Symenex.IQ.Build;
using Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Symenex.Filters.PreProcessors
{
    public partial class TermsUsedNotDefined : IPreProcessor
    {
        private Symenex.IQ.Build.DataObjectIQ _dataObjectIQ;
        private Dispatcher _dispatcher;
        /// <summary>
        /// Filled once by the static constructor, one list per group key, and shared by every
        /// instance.
        /// </summary>
        private static List<Tuple<string, bool, bool>> GROUP_G1;
        private static List<Tuple<string, bool, bool>> GROUP_G2;
        private static List<Tuple<string, bool, bool>> GROUP_G3;
        private static List<Tuple<string, bool, bool>> GROUP_G4;
        private static List<Tuple<string, bool, bool>> GROUP_GLegislation;
        private static readonly HashSet<string> DefinitionExclusions = new HashSet<string>() { "Page" };

        public static int MAX_ADDRESS_WIDTH = 45;

        private static string _UK_Country_Address = "UK Country";
        private static Hashtable hashtableOutward0;
        private static Hashtable hashtableOutward1;
        private static Hashtable hashtableOutward2;
        private static Hashtable hashtableInward0;
        private const string WordsIgnored = "Words Ignored";
        
        /// <summary>
        /// Composite format with seven placeholders, 0 to 6, so any caller must supply seven
        /// arguments.
        /// </summary>
        private const string Message = "{0} Lvl: {1} ({2}) ({3}) {4} ## {5} ## Sts: {6}";

        private const int WordsInPageNumberFormat = 3;
        /// <summary>
        /// Connectives, matched on TextNormalized, that ValidateDateCandidate lets inside a date
        /// span but the trim helpers strip from either end.
        /// </summary>
        private static readonly List<string> PossibleDatesParts = new List<string> { "of", "to", "on", "or", "and" };
        /// <summary>
        /// Matched on raw Text; these end a span even though brackets are punctuation that would
        /// otherwise pass.
        /// </summary>
        private static readonly List<string> PossibleBracketsParts = new List<string> { "{", "}", "[", "]", "(", ")" };

        /// <summary>
        /// Runs once before the first use of the type, so all groups read the same side-filter
        /// snapshot.
        /// </summary>
        static TermsUsedNotDefined()
        {
            var sideFilters = DataObjectIQ.SideFilters;

            GROUP_G1 = Common.GetDynamicGroup("G1", sideFilters, DataObjectIQ.SideFiltersRegexes);
            GROUP_G2 = Common.GetDynamicGroup("G2", sideFilters, DataObjectIQ.SideFiltersRegexes);
            GROUP_G3 = Common.GetDynamicGroup("G3", sideFilters, DataObjectIQ.SideFiltersRegexes);
            GROUP_G4 = Common.GetDynamicGroup("G4", sideFilters, DataObjectIQ.SideFiltersRegexes);
            GROUP_GLegislation = Common.GetDynamicGroup("GLegislation", sideFilters, DataObjectIQ.SideFiltersRegexes);
        }

        /// <summary>
        /// Extends each date trigger in terms into a word group, adds accepted groups to
        /// termsByCategory and removes their words from terms.
        /// </summary>
        private static void ApplySidedFiltersDates(List<WordIQ> terms, SortedList<string, List<GroupWordsIQ>> termsByCategory, Dictionary<eSideFilterTriggersCollectionType, object> dictionaryTriggers, Dispatcher dispatcher, Hashtable hashtableProcessed, Hashtable hashtableDefinitions)
        {
            // The Dates key must exist because the Dictionary indexer throws on a missing key. A
            // value that is not a Hashtable becomes null and is replaced by an empty table, so
            // nothing triggers.
            Hashtable hashtableTrigger = dictionaryTriggers[eSideFilterTriggersCollectionType.Dates] as Hashtable;

            if (hashtableTrigger == null)
                hashtableTrigger = new Hashtable();

            // Position order lets the backward loop visit terms from the last in the document to
            // the first.
            terms.Sort(Symenex.IQ.Build.DocumentIQ.GetComparisonWordPosition());

            List<WordIQ> processedWords = new List<WordIQ>();

            // Words already owned by a group in any category count as processed, so a date can
            // never reuse them.
            processedWords.AddRange(termsByCategory.SelectMany((gws) => { return gws.Value.SelectMany(gw => { return gw.Words; }); }));

            // Runs backwards because accepted groups remove entries from terms, and i is passed by
            // ref below.
            for (int i = terms.Count - 1; i >= 0; i--)
            {
                if (!hashtableTrigger.ContainsKey(terms[i].Text) || !WordIQ.WordIsNotInTitle("ApplySidedFiltersDates", 1, terms[i], "TermsUsedNotDefined", "Process"))
                    continue;

                GroupWordsIQ groupWordDateCandidate = new GroupWordsIQ(terms[i], eGroupWordsIQType.DateArea, dispatcher);
                bool diposeGroupWordDateCandidate = true;
                string category = "Dates";

                #region Valid candidates after i
                for (WordIQ preConditionWord = groupWordDateCandidate.LastWord.NextSentenceWord;
                                                                preConditionWord != null;
                                                                preConditionWord = preConditionWord.NextSentenceWord)
                {
                    if (ValidateDateCandidate(preConditionWord, hashtableTrigger)
                        && !processedWords.Contains(preConditionWord))
                        groupWordDateCandidate.AddWord(preConditionWord);
                    else
                        break;
                }

                // Drops trailing connectives and non-content words, keeping any word whose pattern
                // starts with N.
                TrimRightNoContentOrLowerWords(groupWordDateCandidate);
                #endregion

                #region Valid candidates before i
                // Counts short numbers in the group up to the first four-digit number. For March 5
                // 2020, March is skipped as a trigger, 5 gives 1, and 2020 stops the scan. A
                // preceding 12 is then refused, which avoids 12 March 5.
                int lblDates = 0;

                foreach (var groups in groupWordDateCandidate.Words)
                {
                    // A trigger counts as a date word only when a non-hyphen word precedes it.
                    if ((hashtableTrigger.ContainsKey(groups.Text))
                        && groups.PreviousSentenceWord != null
                        && !CharacterIQ.IsHyphen(groups.PreviousSentenceWord.CharactersList[0].Character))
                    {
                        continue;
                    }
                    else
                    {
                        if (groups.Numeric && groups.Length == 4)
                        {
                            break;
                        }

                        if (IsOneOrTwoDigitsNumber(groups))
                        {
                            lblDates += 1;
                        }
                    }
                }

                // Extends leftward under the same rules, plus the short-number guard based on
                // lblDates.
                for (WordIQ preConditionWord = groupWordDateCandidate.FirstWord.PreviousSentenceWord;
                                                                preConditionWord != null;
                                                                preConditionWord = preConditionWord.PreviousSentenceWord)
                {
                    if (ValidateDateCandidate(preConditionWord, hashtableTrigger)
                        && !processedWords.Contains(preConditionWord) && !(lblDates != 0 && IsOneOrTwoDigitsNumber(preConditionWord)))
                        groupWordDateCandidate.InsertWord(preConditionWord, 0);
                    else
                        break;
                }

                // Trims, drops a leading number and comma pair, then trims again, since that
                // removal can expose a connective.
                TrimLeftNoContentOrLowerWords(groupWordDateCandidate);
                TrimLeftUnnecessaryPart(groupWordDateCandidate);
                TrimLeftNoContentOrLowerWords(groupWordDateCandidate);
                
                // A short number at both ends, as in 5 March 6, means the trailing one belongs
                // elsewhere, so it is removed and the right edge is trimmed again.
                if (IsOneOrTwoDigitsNumber(groupWordDateCandidate.LastWord) && IsOneOrTwoDigitsNumber(groupWordDateCandidate.FirstWord))
                {
                    groupWordDateCandidate.Words.RemoveAt(groupWordDateCandidate.Words.Count - 1);
                    TrimRightNoContentOrLowerWords(groupWordDateCandidate);
                }
                #endregion

                // The group is kept only if it is still disjoint from processed words and from
                // definition text.
                if (groupWordDateCandidate.Words.All((w) => { return !processedWords.Contains(w); }) && !IsOverlapWithDefinitions(groupWordDateCandidate.Words, hashtableDefinitions))
                {
                    AddToTermsByCategory(termsByCategory, category, groupWordDateCandidate);

                    processedWords.AddRange(groupWordDateCandidate.Words);

                    RemoveTermsThatArePartOfTheGroup("rootFunction", 0, terms, i, groupWordDateCandidate);

                    // Takes i by ref so the loop index follows the removals from terms.
                    RemoveCategoryCandidateWordsFromTermsAndAddToProcessed("rootFunction", "ApplySidedFiltersAddressUK", 0, terms, hashtableProcessed, ref i, groupWordDateCandidate, "ApplySidedFiltersAddressUK");

                    diposeGroupWordDateCandidate = false;
                }

                // A rejected group is disposed. An accepted one lives on in termsByCategory.
                if (diposeGroupWordDateCandidate)
                    groupWordDateCandidate.Dispose();
            }
        }

        /// <summary>
        /// &amp;&amp; binds before ||, so either a numeric word of at most two characters
        /// qualifies, or a pattern that starts with N and holds at most two N characters.
        /// </summary>
        private static bool IsOneOrTwoDigitsNumber(WordIQ word)
        {
            return word.Numeric && word.Length <= 2 || 
                   word.PatternCapitalized.StartsWith("N") && 
                   word.PatternCapitalized.Count(c => c == 'N') <= 2;
        }

        /// <summary>
        /// Turns 12, March 2021 into March 2021 by removing the number and the comma after it.
        /// </summary>
        private static void TrimLeftUnnecessaryPart(GroupWordsIQ groupWordDateCandidate)
        {
            if (groupWordDateCandidate.FirstWord.Numeric && groupWordDateCandidate.FirstWord.NextSentenceWord.WordType == eWordType.Punctuation && groupWordDateCandidate.FirstWord.NextSentenceWord.FirstCharacter.Character == DocumentIQ.COMA)
            {
                groupWordDateCandidate.Words.RemoveAt(0);
                groupWordDateCandidate.Words.RemoveAt(0);
            }
        }

        #region Validation Words

        /// <summary>
        /// A word passes if its pattern starts with N, or it is a symbol, punctuation, a trigger or
        /// a connective. It then must clear the rejections below.
        /// </summary>
        private static bool ValidateDateCandidate(WordIQ word, Hashtable dateList)
        {
            if (!word.PatternCapitalized.StartsWith("N")
                && word.WordType != eWordType.Symbol
                && word.WordType != eWordType.Punctuation
                && !dateList.ContainsKey(word.Text)
                && !PossibleDatesParts.Contains(word.TextNormalized))
            {
                return false;
            }

            // A lone left-to-right mark or line break ends the span instead of joining it.
            if (word.CharactersList.Count == 1
                && (word.CharactersList[0].Character == DocumentIQ.LEFT_TO_RIGHT_MARK
                || word.CharactersList[0].Character == DocumentIQ.LINE_BRAKE))
            {
                return false;
            }

            // Numbers longer than four digits, such as 12345, are rejected, so years of up to four
            // digits still pass.
            if (word.WordType == eWordType.Number
                && word.Numeric
                && word.Length > 4) return false;

            if (PossibleBracketsParts.Contains(word.Text)) return false;

            return true;
        }

        /// <summary>
        /// Stops on an empty group or at the first word whose pattern starts with N, so numbers are
        /// never trimmed.
        /// </summary>
        private static void TrimLeftNoContentOrLowerWords(GroupWordsIQ groupWord)
        {
            while (groupWord.Words.Count > 0 &&
                    (
                        !WordIsCapitalizedLikeContentWord(groupWord.Words[0])
                        || PossibleDatesParts.Contains(groupWord.Words[0].TextNormalized)
                    )
                    && !groupWord.Words[0].PatternCapitalized.StartsWith("N"))
            {
                groupWord.Words.RemoveAt(0);
            }
        }

        /// <summary>
        /// Mirror of the left trim, working from the last word.
        /// </summary>
        private static void TrimRightNoContentOrLowerWords(GroupWordsIQ groupWord)
        {
            while (groupWord.Words.Count > 0 &&
                    (
                        !WordIsCapitalizedLikeContentWord(groupWord.Words[groupWord.Words.Count - 1])
                        || PossibleDatesParts.Contains(groupWord.Words[groupWord.Words.Count - 1].TextNormalized)
                    )
                    && !groupWord.Words[groupWord.Words.Count - 1].PatternCapitalized.StartsWith("N"))
            {
                groupWord.Words.RemoveAt(groupWord.Words.Count - 1);
            }
        }
        #endregion

        public object Document { get; set; }

        #region IPreProcessor
        public string Id
        {
            // Uses the runtime type name, so a subclass would report its own name.
            get { return this.GetType().Name; }
        }

        public string[] PreProcessors
        {
            get
            {
                // Builds a new array on each call, so callers cannot change a shared list.
                return new string[] { "LocateTermsDefinitions",
                                      "LocateSection",
                                      "LocateTermsInstances",
                                      "LoadDefinitionParagraphsPP",                                     
                                      "LocateTermsDefintionsUncapitalized"};
            }
        }

        public eRunScope RunScope
        {
            // Always synchronous.
            get { return eRunScope.Sync; }
        }
        #endregion
    }
}
