/*
 * Detects UK addresses for the TermsUsedNotDefined pre-processor: it grows an address candidate
 * backwards from a group of words, judges whether the gathered words form a valid address, tests
 * single words against the outward and inward parts of a UK postcode, and looks up a post city in
 * a supplied table. FindAndUpdateExtendedCandidatesOfAddress drives the backward walk and hands
 * each step to CheckIfAddressDelimiter, which consults NextWordMatchesDelimetersPattern and
 * ParagraphContainsOnlyPunctuation. IsValidAddress_UK then accepts either a postcode candidate or
 * candidates sharing one table cell that include a number-like word. The two postcode checks share
 * four static letter tables filled lazily on first use, and most checks report through
 * WordIQ.LogStatus.
 */
using Symenex.Helpers;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Symenex.Filters.PreProcessors
{
    public partial class TermsUsedNotDefined : IPreProcessor
    {
        /// <summary>
        /// Walks backwards from the word just before the candidate group, appending each accepted
        /// word to listWordIQExtendCandidates and recording its paragraph index in
        /// hashtableParagraphs. Both collections belong to the caller and are only added to here,
        /// apart from dropping the last candidate in the time and "in" cases. The walk ends at the
        /// first word that fails the acceptance test or hits one of the stop rules below.
        /// </summary>
        private static void FindAndUpdateExtendedCandidatesOfAddress(string rootFunction, int level, GroupWordsIQ groupWordAddressCandidate, List<WordIQ> listWordIQExtendCandidates, Hashtable hashtableParagraphs, string filter)
        {
            // Nested checks receive level + 1 so that their log entries sit one level below the
            // caller's.
            int newLevel = level + 1;

            // Collects the run of words immediately before the group, back to but not including
            // the nearest ASpace word. That run serves as the delimiter pattern for
            // CheckIfAddressDelimiter; if the word right before the group is ASpace, the run is
            // empty and no delimiter matching happens.
            var listWordInsertedInOrdinalOrder = new List<WordIQ>();
            var wordMove = groupWordAddressCandidate.FirstWord.PreviousWord;
            while (wordMove != null && wordMove.WordType != eWordType.ASpace)
            {
                // Inserting at the front turns the backward walk into document order, so the last
                // element is the word adjacent to the group.
                listWordInsertedInOrdinalOrder.Insert(0, wordMove);
                wordMove = wordMove.PreviousWord;
            }

            //1st extension fetch subsequent word candidates to appear in address.
            WordIQ wordIQ = groupWordAddressCandidate.FirstWord.PreviousWord;
            if (wordIQ != null)
            {
                // The walk moves back either one word at the bottom of the loop or past a whole
                // matched delimiter run, when CheckIfAddressDelimiter moves wordIQ through its ref
                // parameter.
                while (wordIQ != null)
                {
                    // Because && binds tighter than ||, this reads: any word that is not content
                    // passes; a content word passes only if it is not a company abbreviation and
                    // meets one of the listed shapes, such as capitalized, numeric, short
                    // uppercase, short after a capitalized or numeric word two back, or sitting
                    // between two words of the same non-ASpace type.
                    if (
                        WordIQ.TypeNotAContent(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") ||
                        WordIQ.TypeAContent(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        !DocumentIQ.AbbreviationsCompany.ContainsKey(wordIQ.Text) &&
                        (
                        WordIQ.IsCapitalized(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") ||
                        WordIQ.IsCapitalizedMixed(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") ||
                        WordIQ.IsNumeric(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") ||
                        WordIQ.IsUppercase(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        WordIQ.LengthLessThan4(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") ||
                        WordIQ.LengthLessThan4(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        WordIQ.PreviousWordExists(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        WordIQ.PreviousPreviousWordExists(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        (
                        WordIQ.PreviousPreviousWordCapitalized(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") ||
                        WordIQ.PreviousPreviousWordCapitalizedMixed(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") ||
                        WordIQ.PreviousPreviousWordNumeric(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress")
                        ) ||
                        WordIQ.IsNotNumeric(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        WordIQ.PatternCapitalizedDoesNotContainA(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") ||
                        WordIQ.IsNotNumeric(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        WordIQ.PatternCapitalizedStartsWithN(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") ||
                        WordIQ.IsAnAbbreviation(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") ||
                        (WordIQ.NextWordExists(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        WordIQ.PreviousWordExists(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        WordIQ.PreviousAndNextWordTypeAreSame(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        WordIQ.NextWordTypeNotASpace(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress"))
                        )
                        )
                    {
                        // Set by CheckIfAddressDelimiter when the word before a matched delimiter
                        // run shows the address has ended.
                        bool booleanBreak = false;
                        //check to determine if numeric in a date situation, or time, headers or not.
                        if (WordIQ.IsNumeric(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                            WordIQ.PreviousWordExists(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                            WordIQ.PreviousWordTypeAPunctuation(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                            WordIQ.PreviousWordHasCharacters(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                            WordIQ.LastCharacterOfPreviousWordIsColon(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress")
                            )
                        {
                            // A number whose preceding punctuation ends in a colon ends the walk,
                            // and the candidates gathered so far are kept.
                            break;
                        }
                        // A word that is part of a time ends the walk. If punctuation precedes it,
                        // the most recently added candidate is also dropped.
                        if (IsWordPartOfTime(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress"))
                        {
                            if (WordIQ.PreviousWordExists(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                            WordIQ.PreviousWordTypeAPunctuation(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                            listWordIQExtendCandidates.Count > 0)
                            {
                                // Count is checked first so that RemoveAt never gets -1 on an
                                // empty list.
                                listWordIQExtendCandidates.RemoveAt(listWordIQExtendCandidates.Count - 1);
                            }
                            break;
                        }

                        // special case for "in" - as in inches, but also in "in London".
                        if (wordIQ.TextNormalized == "in" && WordIQ.NextWordExists(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        wordIQ.NextWord.WordType == eWordType.ACapitalized &&
                        WordIQ.NextNextWordExists(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                        wordIQ.NextWord.NextWord.TextNormalized != "the")
                        {
                            // Reached when "in" is followed by a capitalized word and the word
                            // after that is not "the". The walk stops and the latest candidate is
                            // discarded.
                            if (listWordIQExtendCandidates.Count > 0)
                            {
                                listWordIQExtendCandidates.RemoveAt(listWordIQExtendCandidates.Count - 1);
                            }
                            break;
                        }

                        //check to insure that we have built a valid address from the candidate going downwards.
                        if (!CheckIfAddressDelimiter(rootFunction, newLevel, ref wordIQ, listWordInsertedInOrdinalOrder, listWordIQExtendCandidates, ref booleanBreak, filter))
                        {
                            //stop on exit.
                            if (booleanBreak)
                            {
                                // The word before the matched run is a control, a content word
                                // with neither A nor N in its pattern, or qualifying punctuation,
                                // so the address is complete.
                                break;
                            }
                            // A punctuation word that starts with a paragraph end may still belong
                            // to the address. Whether it does depends on how many paragraphs the
                            // candidates already span.
                            bool paragraphIndicatesIsNotInAddress = false;
                            if (wordIQ.WordType == eWordType.APunctuation)
                            {
                                //double check against paragraph type.
                                if (WordIQ.FirstCharacterOfWordAParagraphEnd(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress"))
                                {
                                    // With exactly one paragraph recorded so far, crossing a
                                    // paragraph end stops the walk.
                                    if (hashtableParagraphs.Count == 1)
                                    {
                                        paragraphIndicatesIsNotInAddress = true;
                                    }
                                    //in instances where one paragraph has two segments, it is generally the first that is doing the address, the second is a contant or continuation.
                                    else
                                    {
                                        // With several paragraphs recorded, the walk stops only
                                        // when a control word whose first character is also a
                                        // paragraph end precedes this punctuation, which means two
                                        // paragraph ends appear back to back.
                                        if (
                                            WordIQ.PreviousWordExists(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                                            WordIQ.PreviousWordTypeAControl(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress") &&
                                            WordIQ.FirstCharacterOfPreviousWordAParagraphEnd(rootFunction, newLevel, wordIQ, filter, "FindAndUpdateExtendedCandidatesOfAddress")
                                            )
                                        {
                                            paragraphIndicatesIsNotInAddress = true;
                                        }
                                    }
                                }
                            }
                            if (paragraphIndicatesIsNotInAddress)
                            {
                                break;
                            }
                            else
                            {
                                // Accepted words are appended in backward order, so the list runs
                                // from nearest to farthest from the group.
                                listWordIQExtendCandidates.Add(wordIQ);
                                // Hashtable.Add throws on a duplicate key, so each paragraph index
                                // is added only once.
                                if (!hashtableParagraphs.Contains(wordIQ.Position.ParagraphIndex))
                                {
                                    hashtableParagraphs.Add(wordIQ.Position.ParagraphIndex, null);
                                }
                            }
                            // Single-word step. After a delimiter match, wordIQ has already been
                            // moved, so this line is skipped.
                            wordIQ = wordIQ.PreviousWord;
                        }
                    }
                    else
                    {
                        // The first word that fails the acceptance test ends the walk without
                        // being added.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at once when a postcode word was found. Otherwise the candidates must all
        /// lie in the same table cell, or all lie outside tables, and at least one must look like a
        /// number: typed numbering, numeric, a numbering candidate, an N in its pattern, or a
        /// cardinal or ordinal word. An empty candidate list fails the table-cell test and gives
        /// false.
        /// </summary>
        private static bool IsValidAddress_UK(string rootFunction, int level, List<WordIQ> listWordIQExtendCandidates, WordIQ wordIQPostalCodeCandidate, string filter, string callingFunction)
        {
            int newLevel = level + 1;
            // PostalCodeExists only tests for null, so any non-null postcode candidate counts as
            // valid here.
            if (PostalCodeExists(rootFunction, newLevel, wordIQPostalCodeCandidate, filter, "IsValidAddress_UK"))
            {
                WordIQ.LogStatus(rootFunction, level, wordIQPostalCodeCandidate, "IsValidAddress_UK", true, filter, callingFunction);
                return true;
            }
            else if (IsAddressInOneTableCell(listWordIQExtendCandidates.ToList()))
            {
                // One number-like word is enough, and the loop returns on the first match.
                foreach (WordIQ wordIQ in listWordIQExtendCandidates)
                {
                    if (
                        WordIQ.HasTypedNumbering(rootFunction, newLevel, wordIQ, filter, "IsValidAddress_UK") ||
                        WordIQ.IsNumeric(rootFunction, newLevel, wordIQ, filter, "IsValidAddress_UK") ||
                        WordIQ.IsNumberingCandidate(rootFunction, newLevel, wordIQ, filter, "IsValidAddress_UK") ||
                        PatternCapitalizedContainsN(rootFunction, newLevel, wordIQ, filter, "IsValidAddress_UK") ||
                        IsInCardinalDashed(rootFunction, newLevel, wordIQ, filter, "IsValidAddress_UK") ||
                        IsInCardinalNumeric(rootFunction, newLevel, wordIQ, filter, "IsValidAddress_UK") ||
                        IsInOrdinal(rootFunction, newLevel, wordIQ, filter, "IsValidAddress_UK")
                        )
                    {
                        WordIQ.LogStatus(rootFunction, level, "IsValidAddress_UK", true, filter, callingFunction);
                        return true;
                    }
                }
                WordIQ.LogStatus(rootFunction, level, "IsValidAddress_UK", false, filter, callingFunction);
                return false;
            }
            else
            {
                // This branch returns false without a LogStatus entry, unlike the other outcomes.
                return false;
            }
        }

        /// <summary>
        /// Returns false as soon as a qualifying word is absent from all four name tables. Only
        /// ASpace words that start with an uppercase letter are checked, and single uppercase
        /// letters, or an uppercase letter followed by '.', are let through. Other word types are
        /// ignored, and an empty list gives true.
        /// </summary>
        private static bool IsAllCapitalizedContentWordsFromNames(List<WordIQ> listWordIQCandidates, Hashtable hashtableLastNames, Hashtable hashtableFirstNamesM, Hashtable hashtableFirstNamesF, Hashtable hashtableSalutations)
        {
            string stringI;
            foreach (WordIQ wordIQ in listWordIQCandidates)
            {
                if (wordIQ.WordType == eWordType.ASpace)
                {
                    // Reads the first character directly, so each checked word must have at least
                    // one character.
                    if (char.IsUpper(wordIQ.CharactersList[0].Character))
                    {
                        // Uppercase with length 1, or length 2 with '.' second, skips the lookup.
                        // For example, a two-character uppercase word ending in '.' is never
                        // looked up.
                        if (!(wordIQ.Uppercase && (wordIQ.Length == 1 || wordIQ.Length == 2 && wordIQ.CharactersList[1].Character == '.')))
                        {
                            stringI = wordIQ.TextNormalized;
                            // Lookups use the normalized text, so the tables must be keyed the
                            // same way.
                            if (!hashtableLastNames.ContainsKey(stringI) &&
                                !hashtableFirstNamesM.ContainsKey(stringI) &&
                                !hashtableFirstNamesF.ContainsKey(stringI) &&
                                !hashtableSalutations.ContainsKey(stringI)
                                )
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            // Reached when no checked word failed, which includes an empty list or a list with no
            // ASpace words.
            return true;
        }
        /// <summary>
        /// All words must share one table cell, compared by column, row and table id, or all must
        /// be outside any table. A mix of inside and outside, or two different cells, gives false.
        /// </summary>
        private static bool IsAddressInOneTableCell(List<WordIQ> listWordIQExtendCandidates)
        {
            // An empty list is treated as not being in one cell.
            if (!listWordIQExtendCandidates.Any())
            {
                return false;
            }
            // The first word's cell is the reference. A null cell means the first word is outside
            // any table.
            var tableCell = listWordIQExtendCandidates.First().Sentence.Paragraph.TableCell;
            foreach (var word in listWordIQExtendCandidates)
            {
                var wordTableCell = word.Sentence.Paragraph.TableCell;
                // One side in a table and the other not means the words are split across cell and
                // body text.
                if (tableCell != null && wordTableCell == null || tableCell == null && wordTableCell != null)
                {
                    return false;
                }
                if (tableCell != null && wordTableCell != null)
                {
                    // Cells are compared by value, not by reference, so two cell objects for the
                    // same position still match.
                    if (tableCell.Column != wordTableCell.Column || tableCell.Row != wordTableCell.Row || tableCell.TableId != wordTableCell.TableId)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// The only test here is whether a postcode word was supplied. The result is then logged.
        /// </summary>
        private static bool PostalCodeExists(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {
            bool boolReturnValue = word == null ? false : true;
            WordIQ.LogStatus(rootFunction, level, word, "PostalCodeExists", boolReturnValue, filter, callingFunction);
            return boolReturnValue;
        }
        /// <summary>
        /// Dictionary lookups on the normalized text. This one and the two cardinal checks below
        /// differ only in which NumberingFactory dictionary they use.
        /// </summary>
        private static bool IsInOrdinal(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {
            bool boolReturnValue = NumberingFactory.DictionaryOrdinal.ContainsKey(word.TextNormalized);
            WordIQ.LogStatus(rootFunction, level, word, "IsInOrdinal", boolReturnValue, filter, callingFunction);
            return boolReturnValue;
        }
        private static bool IsInCardinalNumeric(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {

            bool boolReturnValue = NumberingFactory.DictionaryCardinalNumeric.ContainsKey(word.TextNormalized);
            WordIQ.LogStatus(rootFunction, level, word, "IsInCardinalNumeric", boolReturnValue, filter, callingFunction);
            return boolReturnValue;
        }
        private static bool IsInCardinalDashed(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {
            bool boolReturnValue = NumberingFactory.DictionaryCardinalDashed.ContainsKey(word.TextNormalized);
            WordIQ.LogStatus(rootFunction, level, word, "IsInCardinalDashed", boolReturnValue, filter, callingFunction);
            return boolReturnValue;
        }
        /// <summary>
        /// Pattern letter N anywhere in the word's capitalization pattern makes it count as
        /// number-like for IsValidAddress_UK.
        /// </summary>
        private static bool PatternCapitalizedContainsN(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {
            bool boolReturnValue = word.PatternCapitalized.Contains("N");
            WordIQ.LogStatus(rootFunction, level, word, "PatternCapitalizedContainsN", boolReturnValue, filter, callingFunction);
            return boolReturnValue;
        }
        /// <summary>
        /// Accepts an uppercase word of length 2 to 4 whose pattern is AN, ANN, AAN, AANN, ANA or
        /// AANA, provided its A-position characters avoid the forbidden letters for their slot. Any
        /// other length, pattern or a lowercase word gives false.
        /// </summary>
        public static bool ZIP_UK_Outward(string rootFunction, int level, WordIQ wordIQ, string filter, string callingFunction)
        {
            int newLevel = level + 1;
            // These tables are shared statics created lazily. Whichever of Outward and Inward runs
            // first fills them, and both methods fill them with the same letters.
            if (hashtableOutward0 == null)
            {
                hashtableOutward0 = new Hashtable();
                hashtableOutward0.Add('Q', null);
                hashtableOutward0.Add('V', null);
                hashtableOutward0.Add('X', null);
            }
            if (hashtableOutward1 == null)
            {
                hashtableOutward1 = new Hashtable();
                hashtableOutward1.Add('I', null);
                hashtableOutward1.Add('J', null);
                hashtableOutward1.Add('Z', null);
            }
            if (hashtableOutward2 == null)
            {
                hashtableOutward2 = new Hashtable();
                hashtableOutward2.Add('I', null);
                hashtableOutward2.Add('L', null);
                hashtableOutward2.Add('O', null);
                hashtableOutward2.Add('Q', null);
                hashtableOutward2.Add('Z', null);
            }
            if (hashtableInward0 == null)
            {
                hashtableInward0 = new Hashtable();
                hashtableInward0.Add('C', null);
                hashtableInward0.Add('I', null);
                hashtableInward0.Add('K', null);
                hashtableInward0.Add('M', null);
                hashtableInward0.Add('O', null);
                hashtableInward0.Add('V', null);
            }
            // Case is checked before the pattern, so a word with lowercase letters fails here even
            // if its shape fits.
            if (wordIQ.Uppercase)
            {
                if (wordIQ.Length == 2 || wordIQ.Length == 3 || wordIQ.Length == 4)
                {
                    // Unfilled slots keep the default '\0', which is in none of the tables, so a
                    // missing slot always passes its check.
                    char[] carrayOfOutward = new char[3];
                    // Only the A positions are copied into slots: AN and ANN fill slot 0, AAN and
                    // AANN fill slots 0 and 1.
                    if (WordIQ.PatternCapitalizedIsAN(rootFunction, newLevel, wordIQ, filter, "ZIP_UK_Outward") || WordIQ.PatternCapitalizedIsANN(rootFunction, newLevel, wordIQ, filter, "ZIP_UK_Outward"))
                    {
                        carrayOfOutward[0] = wordIQ.CharactersList[0].Character;
                    }
                    else if (WordIQ.PatternCapitalizedIsAAN(rootFunction, newLevel, wordIQ, filter, "ZIP_UK_Outward") || WordIQ.PatternCapitalizedIsAANN(rootFunction, newLevel, wordIQ, filter, "ZIP_UK_Outward"))
                    {
                        carrayOfOutward[0] = wordIQ.CharactersList[0].Character;
                        carrayOfOutward[1] = wordIQ.CharactersList[1].Character;
                    }
                    else if (WordIQ.PatternCapitalizedIsANA(rootFunction, newLevel, wordIQ, filter, "ZIP_UK_Outward"))
                    {
                        // For ANA the second A is at index 2, after the N, and goes into slot 1.
                        carrayOfOutward[0] = wordIQ.CharactersList[0].Character;
                        carrayOfOutward[1] = wordIQ.CharactersList[2].Character;
                    }
                    else if (WordIQ.PatternCapitalizedIsAANA(rootFunction, newLevel, wordIQ, filter, "ZIP_UK_Outward"))
                    {
                        // For AANA slots 0, 1 and 2 take characters 0, 1 and 3. If these are S, W
                        // and A, none is in its table, so the word passes.
                        carrayOfOutward[0] = wordIQ.CharactersList[0].Character;
                        carrayOfOutward[1] = wordIQ.CharactersList[1].Character;
                        carrayOfOutward[2] = wordIQ.CharactersList[3].Character;
                    }
                    else
                    {
                        // Any pattern other than the six listed is rejected before the letter
                        // checks.
                        WordIQ.LogStatus(rootFunction, level, wordIQ, "ZIP_UK_Outward", false, filter, callingFunction);
                        return false;
                    }
                    bool boolReturnValue = true;  // return variables

                    // Each slot is checked only if the earlier ones passed. Slot 0 is tested
                    // against Q, V and X, slot 1 against I, J and Z, and slot 2 against I, L, O, Q
                    // and Z.
                    char charI = carrayOfOutward[0];
                    if (hashtableOutward0.ContainsKey(charI))
                    {
                        boolReturnValue = false;
                    }
                    else
                    {
                        charI = carrayOfOutward[1];
                        if (hashtableOutward1.ContainsKey(charI))
                        {
                            boolReturnValue = false;
                        }
                        else
                        {
                            charI = carrayOfOutward[2];
                            if (hashtableOutward2.ContainsKey(charI))
                            {
                                boolReturnValue = false;
                            }
                        }
                    }
                    WordIQ.LogStatus(rootFunction, level, wordIQ, "ZIP_UK_Outward", boolReturnValue, filter, callingFunction);
                    return boolReturnValue;
                }
            }
            WordIQ.LogStatus(rootFunction, level, wordIQ, "ZIP_UK_Outward", false, filter, callingFunction);
            return false;

        }

        /// <summary>
        /// Accepts only an uppercase three-character word with pattern exactly NAA whose two A
        /// characters are both outside C, I, K, M, O and V.
        /// </summary>
        public static bool ZIP_UK_Inward(string rootFunction, int level, WordIQ wordIQ, string filter, string callingFunction)
        {
            // The same lazy setup as in ZIP_UK_Outward, so either method can run first.
            if (hashtableOutward0 == null)
            {
                hashtableOutward0 = new Hashtable();
                hashtableOutward0.Add('Q', null);
                hashtableOutward0.Add('V', null);
                hashtableOutward0.Add('X', null);
            }
            if (hashtableOutward1 == null)
            {
                hashtableOutward1 = new Hashtable();
                hashtableOutward1.Add('I', null);
                hashtableOutward1.Add('J', null);
                hashtableOutward1.Add('Z', null);
            }
            if (hashtableOutward2 == null)
            {
                hashtableOutward2 = new Hashtable();
                hashtableOutward2.Add('I', null);
                hashtableOutward2.Add('L', null);
                hashtableOutward2.Add('O', null);
                hashtableOutward2.Add('Q', null);
                hashtableOutward2.Add('Z', null);
            }
            if (hashtableInward0 == null)
            {
                hashtableInward0 = new Hashtable();
                hashtableInward0.Add('C', null);
                hashtableInward0.Add('I', null);
                hashtableInward0.Add('K', null);
                hashtableInward0.Add('M', null);
                hashtableInward0.Add('O', null);
                hashtableInward0.Add('V', null);
            }
            // Any length other than 3, or a word that is not uppercase, gives false.
            if (wordIQ.Uppercase && wordIQ.Length == 3)
            {
                string stringI = wordIQ.PatternCapitalized;
                // CompareTo returning 0 is used as a string equality test for the whole pattern.
                if (stringI.CompareTo("NAA") == 0)
                {
                    // Characters 1 and 2 are the A positions of NAA. If they are B and X the word
                    // passes; if either is C, it fails.
                    if (hashtableInward0.ContainsKey(wordIQ.CharactersList[1].Character) || hashtableInward0.ContainsKey(wordIQ.CharactersList[2].Character))
                    {

                        WordIQ.LogStatus(rootFunction, level, wordIQ, "ZIP_UK_Inward", false, filter, callingFunction);
                        return false;
                    }
                    else
                    {
                        WordIQ.LogStatus(rootFunction, level, wordIQ, "ZIP_UK_Inward", true, filter, callingFunction);
                        return true;
                    }
                }
                else
                {
                    WordIQ.LogStatus(rootFunction, level, wordIQ, "ZIP_UK_Inward", false, filter, callingFunction);
                    return false;
                }
            }
            WordIQ.LogStatus(rootFunction, level, wordIQ, "ZIP_UK_Inward", false, filter, callingFunction);
            return false;
        }

        /// <summary>
        /// Matches listDelimiter against the words ending at wordIQ, walking backwards from its
        /// last element. It returns true only when every word matches and the word before the match
        /// does not signal an end. In that case it appends the matched words to listWordIQ and
        /// moves wordIQ to that preceding word. It returns false with boolBreak set when the
        /// preceding word signals an end, and false with nothing changed otherwise.
        /// </summary>
        private static bool CheckIfAddressDelimiter(string rootFunction, int level, ref WordIQ wordIQ, List<WordIQ> listDelimiter, List<WordIQ> listWordIQ, ref bool boolBreak, string filter)
        {
            int newLevel = level + 1;
            // An empty delimiter run means the candidate has no delimiter, so the caller falls
            // back to adding single words.
            if (listDelimiter.Count == 0 || wordIQ == null)
            {
                return false;
            }
            //local variables
            bool boolReturnValue = true;
            // Matched words are held here and copied into listWordIQ only after the whole test
            // succeeds, so a failed match leaves the caller's list untouched.
            List<WordIQ> listWordIQInsert = new List<WordIQ>();

            //parse document in descending order to see if there is an address delimiter found, if there is then there is no need to go on.
            WordIQ wordIQWalk = wordIQ;
            // wordIQWalk may become null once the document start is reached. The match then fails.
            for (int delimiterCollectionCounter = listDelimiter.Count - 1; delimiterCollectionCounter >= 0; delimiterCollectionCounter--)
            {
                // Reaching the start of the document before every delimiter word is matched counts
                // as no match.
                if (wordIQWalk == null)
                {
                    boolReturnValue = false;
                    break;
                }
                // Word types must match at every position. Only punctuation is compared character
                // by character, so any two words of another shared type match.
                if (wordIQWalk.WordType == listDelimiter[delimiterCollectionCounter].WordType)
                {
                    if (wordIQWalk.WordType == eWordType.APunctuation)
                    {
                        // A punctuation word of a different length fails without comparing
                        // characters.
                        if (wordIQWalk.CharactersList.Count == listDelimiter[delimiterCollectionCounter].CharactersList.Count)
                        {
                            for (int charactersCounter = 0; charactersCounter < wordIQWalk.CharactersList.Count; charactersCounter++)
                            {
                                if (wordIQWalk.CharactersList[charactersCounter].Character != listDelimiter[delimiterCollectionCounter].CharactersList[charactersCounter].Character)
                                {
                                    boolReturnValue = false;
                                    break;
                                }
                            }
                            // The empty branch lets a full character match go on to the next
                            // delimiter word.
                            if (boolReturnValue)
                            {
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            boolReturnValue = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A type mismatch at any position ends the match.
                    boolReturnValue = false;
                    break;
                }
                // Stepping back here means that after the loop wordIQWalk sits on the word before
                // the matched run. On the caller's first pass wordIQ is the run's own last word,
                // so the run matches itself.
                listWordIQInsert.Add(wordIQWalk);
                wordIQWalk = wordIQWalk.PreviousWord;
            }
            // The word before the matched run decides whether the address has ended.
            if (boolReturnValue)
            {
                if (WordIQ.TypeAControl(rootFunction, newLevel, wordIQWalk, filter, "CheckIfAddressDelimiter") ||
                    WordIQ.TypeAContent(rootFunction, newLevel, wordIQWalk, filter, "CheckIfAddressDelimiter") &&
                    WordIQ.PatternCapitalizedDoesNotContainA(rootFunction, newLevel, wordIQWalk, filter, "CheckIfAddressDelimiter") &&
                    WordIQ.PatternCapitalizedDoesNotContainN(rootFunction, newLevel, wordIQWalk, filter, "CheckIfAddressDelimiter") ||
                    WordIQ.TypeAPunctuation(rootFunction, newLevel, wordIQWalk, filter, "CheckIfAddressDelimiter") &&
                    NextWordMatchesDelimetersPattern(rootFunction, newLevel, listDelimiter, wordIQWalk, filter, "CheckIfAddressDelimiter")
                    )
                {
                    // boolBreak tells the caller to stop walking, as opposed to a plain mismatch
                    // that only means "not a delimiter here".
                    boolBreak = true;
                    boolReturnValue = false;
                }
            }
            if (boolReturnValue)
            {
                // Matched words are added in backward order, the same order the caller uses for
                // single words.
                listWordIQ.AddRange(listWordIQInsert);
                wordIQ = wordIQWalk;
            }
            return boolReturnValue;
        }

        /// <summary>
        /// Here word is the word before a matched run, so its NextWord is the word matched against
        /// listDelimiter[0]. The result is true when that next word's last character differs from
        /// the first delimiter's first character, or when ParagraphContainsOnlyPunctuation returns
        /// true.
        /// </summary>
        private static bool NextWordMatchesDelimetersPattern(string rootFunction, int level, List<WordIQ> listDelimiter, WordIQ word, string filter, string callingFunction)
        {
            int newLevel = level + 1;
            // The existence and count checks come first so that NextWord, LastCharacter and
            // listDelimiter[0] are safe to read. For a one-character punctuation delimiter the
            // matched word has the same character, so the first clause is always false and the
            // paragraph test decides.
            bool boolReturnValue =
                ((WordIQ.NextWordExists(rootFunction, newLevel, word, filter, "NextWordMatchesDelimetersPattern") &&
                WordIQ.ThereAreCharactersInNextWord(rootFunction, newLevel, word, filter, "NextWordMatchesDelimetersPattern") &&
                ThereAreDelimiters(listDelimiter) &&
                ThereAreCharactersInFirstDelimiter(rootFunction, newLevel, listDelimiter, filter, "NextWordMatchesDelimetersPattern") &&
                word.NextWord.LastCharacter.Character != listDelimiter[0].FirstCharacter.Character) ||
                ParagraphContainsOnlyPunctuation(word));
            WordIQ.LogStatus(rootFunction, level, word, "NextWordMatchesDelimetersPattern", boolReturnValue, filter, callingFunction);
            return boolReturnValue;
        }

        /// <summary>
        /// Returns true when the word's paragraph has at least one word that is not punctuation and
        /// no ASpace word at all. A paragraph made only of punctuation, or with no words, gives
        /// false.
        /// </summary>
        private static bool ParagraphContainsOnlyPunctuation(WordIQ word)
        {
            int countNotPunctuations = word.Sentence.Paragraph.WordsAll.Count(w => w.WordType != eWordType.APunctuation);
            if (countNotPunctuations > 0)
            {
                // All is evaluated only when some word is not punctuation, which is what separates
                // the two outcomes described above.
                return word.Sentence.Paragraph.WordsAll.All(w => w.WordType != eWordType.ASpace);
            }
            else
            {
                return false;
            }
        }

        private static bool ThereAreCharactersInFirstDelimiter(string rootFunction, int level, List<WordIQ> listDelimiter, string filter, string callingFunction)
        {
            int newLevel = level + 1;
            // Reads listDelimiter[0] directly. The only caller checks ThereAreDelimiters first,
            // through && short-circuiting.
            bool boolReturnValue = WordIQ.ThereAreCharactersInWord(rootFunction, newLevel, listDelimiter[0], filter, "ThereAreCharactersInFirstDelimiter");
            WordIQ.LogStatus(rootFunction, level, listDelimiter[0], "ThereAreCharactersInFirstDelimiter", boolReturnValue, filter, callingFunction);
            return boolReturnValue;
        }

        private static bool ThereAreDelimiters(List<WordIQ> listDelimiter)
        {
            return listDelimiter.Count > 0;
        }

        /// <summary>
        /// Starting from the word SlideToWord reaches from slideStartPoint, tests its text, then
        /// longer texts built by prepending an ASpace word and the content word before it, against
        /// the post-city table. On a hit, the extra words this method gathered are inserted at the
        /// front of the group and the group's new first word is returned. It returns null when
        /// nothing is found, when the start point is null, or when the collection key is not
        /// HashtableSingleBigram.
        /// </summary>
        private static WordIQ FindPostCity_UK(string rootFunction, int level, WordIQ slideStartPoint, GroupWordsIQ groupWordAddressCandidate, KeyValuePair<eSideFilterTriggersCollectionType, object> postCitiesCollection, string filter, string callingFunction)
        {
            List<WordIQ> listWordIQ = new List<WordIQ>();
            WordIQ postCity = null;
            int newLevel = level + 1;
            if (slideStartPoint != null)
            {
                // SlideToWord also fills listWordIQ, and those words are inserted into the group
                // on a hit as well.
                WordIQ wordIQ = DocumentIQ.SlideToWord(slideStartPoint, listWordIQ, eWordType.ASpace, 1, false);
                if (wordIQ != null)
                {
                    // The lookup key is built only from normalized texts, including the ASpace
                    // words between them.
                    StringBuilder sbTestPostcity = new StringBuilder(wordIQ.TextNormalized);
                    switch (postCitiesCollection.Key)
                    {
                        case eSideFilterTriggersCollectionType.HashtableSingleBigram:
                            {
                                // A value that is not a Hashtable is replaced by an empty one, so
                                // the lookup simply never hits.
                                Hashtable hashtable = postCitiesCollection.Value as Hashtable ?? new Hashtable();
                                // At most three lookups: one word, then three, then five. If no
                                // word pair can be prepended, the same text is tested again, so
                                // the loop still ends after three tries.
                                for (int bigramCounter = 0; postCity == null && bigramCounter < 3; bigramCounter++)
                                {
                                    if (hashtable.ContainsKey(sbTestPostcity.ToString()))
                                    {
                                        //install wordslists.
                                        for (int wordsCounter = 0; wordsCounter < listWordIQ.Count; wordsCounter++)
                                        {
                                            // Each word goes to index 0, so the word collected
                                            // last, the farthest back, ends up first in the group,
                                            // giving document order for the words gathered by the
                                            // backward steps.
                                            groupWordAddressCandidate.InsertWord(listWordIQ[wordsCounter], 0);
                                        }
                                        postCity = groupWordAddressCandidate.FirstWord;
                                    }
                                    else
                                    {
                                        // Extending requires an ASpace word immediately before and
                                        // a content word before that. Otherwise the key stays as
                                        // it is.
                                        if (
                                            WordIQ.PreviousWordExists(rootFunction, newLevel, wordIQ, filter, "FindPostCity_UK") &&
                                            WordIQ.PreviousWordTypeASpace(rootFunction, newLevel, wordIQ, filter, "FindPostCity_UK") &&
                                            WordIQ.PreviousPreviousWordExists(rootFunction, newLevel, wordIQ, filter, "FindPostCity_UK") &&
                                            WordIQ.PreviousPreviousWordTypeAContent(rootFunction, newLevel, wordIQ, filter, "FindPostCity_UK")
                                            )
                                        {
                                            // Prepending the ASpace word and then the content word
                                            // gives keys such as the content word, the space text
                                            // and the previous key joined in document order.
                                            sbTestPostcity.Insert(0, wordIQ.PreviousWord.TextNormalized);
                                            listWordIQ.Add(wordIQ.PreviousWord);
                                            sbTestPostcity.Insert(0, wordIQ.PreviousWord.PreviousWord.TextNormalized);
                                            listWordIQ.Add(wordIQ.PreviousWord.PreviousWord);
                                            wordIQ = wordIQ.PreviousWord.PreviousWord;
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }
            }
            // The logged outcome is whether a city was found. The caller receives the city word
            // itself, or null.
            bool boolReturnValue = postCity != null;
            WordIQ.LogStatus(rootFunction, level, groupWordAddressCandidate, postCity, "FindPostCity_UK", boolReturnValue, filter, callingFunction);
            return postCity;
        }
    }
}
