/*
 * Collects, for one starting word, the run of following words in the same sentence that may
 * together form a multi-word term. GetPossibleCandidates walks forward along NextSentenceWord and
 * tests each word against an ordered chain of rules. Each rule either adds the word and keeps
 * scanning, adds it and stops, skips it, or stops without adding it. hashtableProcessed is shared
 * with the caller and keyed by GetHashCode; it records the words added and some words the scan
 * stops on, so a word is not claimed twice. Every Add is guarded by WordHasNotBeenProcessed or
 * ContainsKey because Hashtable.Add throws on a duplicate key. hashtableInstances is only read, to
 * see whether nearby words are already known instances, and all logging helpers write only when
 * DataObjectIQ.LoggingEnabled is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions;
using Symenex.Logging;

namespace Symenex.Filters.PreProcessors
{
    public partial class TermsUsedNotDefined : IPreProcessor
    {
        /// <summary>
        /// Returns the start word followed by the sentence words that extend it, in document order.
        /// The start word is always at index 0, and several rules below read possibleCandidates[0]
        /// or Count to decide. The method both reads and writes hashtableProcessed, so afterwards
        /// the caller can see which words were claimed.
        /// </summary>
        private static List<WordIQ> GetPossibleCandidates(string rootFunction, int level, WordIQ word, Hashtable hashtableInstances,
            Hashtable hashtableProcessed, string filter)
        {
            List<WordIQ> possibleCandidates = new List<WordIQ>();
            // Both hashtables identify words by GetHashCode, so two distinct words with equal hash
            // codes are treated as the same word.
            int wordHashCodeRoot = word.GetHashCode();
            // nextLevel only feeds the logging calls, marking one nesting level deeper than the
            // caller.
            int nextLevel = level + 1;

            LogPossibleCandidate(rootFunction, nextLevel, word, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
            possibleCandidates.Add(word);
            // Hashtable.Add throws ArgumentException if the key is already present, so the caller
            // must pass a start word that has not been processed yet.
            hashtableProcessed.Add(wordHashCodeRoot, wordHashCodeRoot);
            LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                "GetPossibleCandidates", word);

            // With no following sentence word the loop is skipped, and the result is just the
            // start word.
            if (WordIQ.NextWordInSentenceExists(rootFunction, nextLevel, word, filter, "GetPossibleCandidates"))
            {
                // Each iteration handles one word: a break ends the term at that point, while
                // reaching the end of the body extends the term to the next word.
                for (WordIQ wordTmp = word.NextSentenceWord; wordTmp != null; wordTmp = wordTmp.NextSentenceWord)
                {
                    // A reference-pattern word ends the term before it, unless the text built so
                    // far plus this word is a listed auto-processed reference.
                    if (IsAReferencePatternAndNotALegislationTrigger(wordTmp, possibleCandidates))
                    {
                        break;
                    }

                    int wordTmpHashCode = wordTmp.GetHashCode();

                    // A company abbreviation is always the last word of a term: it is added if
                    // unclaimed, and the scan stops either way.
                    if (WordIQ.AnAbbreviationCompany(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))
                    {
                        if (!WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            break;
                        }

                        hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                        LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                            "GetPossibleCandidates", wordTmp);
                        possibleCandidates.Add(wordTmp);
                        LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                        break;
                    }

                    // By operator precedence this reads (content and capitalized or
                    // mixed-capitalized) or any space, so the spaces between capitalized words are
                    // collected here as well.
                    if ((WordIQ.TypeAContent(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        (WordIQ.IsCapitalized(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") ||
                        WordIQ.IsCapitalizedMixed(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates")) ||
                        WordIQ.TypeASpace(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates")))
                    {
                        // A numbering keyword followed by a space and a numbering candidate is
                        // marked processed but not added. The term ends before it, and the keyword
                        // cannot be picked up later as a new start.
                        if (WordIQ.APredefinedNumberingKeyword(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                            WordIQ.NextWordInSentenceExists(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                            WordIQ.NextWordInSentenceASpace(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                            WordIQ.NextNextWordInSentenceExists(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                            WordIQ.NextNextWordInSentenceANumberingCandidate(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            // Checked first because the Add below would throw on an existing key.
                            if (hashtableProcessed.ContainsKey(wordTmpHashCode))
                            {
                                break;
                            }
                            hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                            LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                                "GetPossibleCandidates", wordTmp);
                            break;
                        }

                        // Here an already claimed word ends the term instead of being skipped.
                        if (!WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            break;
                        }
                        possibleCandidates.Add(wordTmp);
                        LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                        hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                        LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                            "GetPossibleCandidates", wordTmp);
                    }
                    else if (WordIQ.TypeAContent(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.WordIsOr(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))
                    {
                        if (!WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            break;
                        }

                        possibleCandidates.Add(wordTmp);
                        LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                        hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                        LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                            "GetPossibleCandidates", wordTmp);
                        break;
                    }
                    else if (WordIQ.TypeAContent(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.LengthLessThan5(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.IsNotCapitalized(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.NextWordInSentenceExists(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.NextWordInSentenceASpace(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.NextNextWordInSentenceExists(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        (WordIQ.NextNextWordInSentenceCapitalized(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") ||
                        WordIQ.NextNextWordInSentenceCapitalizedMixed(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") ||
                        WordIQ.WordIsOf(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates")))
                    {
                        if (!WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            break;
                        }
                        possibleCandidates.Add(wordTmp);
                        LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                        hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                        LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                            "GetPossibleCandidates", wordTmp);
                    }
                    else  if (WordIQ.TypeAContent(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        possibleCandidates.Count > 1 && 
                        WordIQ.IsUppercase(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.IsNotANumberingCandidate(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))
                    {
                        if (WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            possibleCandidates.Add(wordTmp);
                            LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                            hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                            LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                                "GetPossibleCandidates", wordTmp);
                        }

                        // Added or not, the word ends the term when it is not an abbreviation and
                        // a space follows it. An abbreviation, or a word followed by anything
                        // else, lets the scan continue.
                        if (WordIQ.IsNotAnAbbreviation(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                            WordIQ.NextWordTypeASpace(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            break;
                        }
                    }
                    else if (WordIsACommaFollowedByCapitalizedLikeWord(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        (!hashtableInstances.ContainsKey(wordTmp.PreviousWord.GetHashCode()) ||
                        hashtableInstances.ContainsKey(wordTmp.GetHashCode())) ||
                        WordIsASlashFollowedByCapitalizedLikeWordWhichIsNotDefined(rootFunction, nextLevel, wordTmp, new Hashtable(),
                            filter, "GetPossibleCandidates"))
                    {
                        // An already claimed comma or slash is not added, but unlike most branches
                        // the scan continues.
                        if (WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            possibleCandidates.Add(wordTmp);
                            LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                            hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                            LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                                "GetPossibleCandidates", wordTmp);
                        }
                    }
                    else if (WordIQ.TypeAContent(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.IsAnAbbreviation(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.IsNotANumberingPattern(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))
                    {
                        if (WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            possibleCandidates.Add(wordTmp);
                            LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                            hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                            LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                                "GetPossibleCandidates", wordTmp);
                        }
                    }
                    else if (WordIQ.PreviousWordInSentenceExists(rootFunction, nextLevel, possibleCandidates[0], filter, "GetPossibleCandidates") &&
                        (WordIQ.PreviousWordInSentenceNotAQuote(rootFunction, nextLevel, possibleCandidates[0], filter, "GetPossibleCandidates") ||
                            WordIQ.PreviousWordInSentenceNotAQuote_H(rootFunction, nextLevel, possibleCandidates[0], filter, "GetPossibleCandidates")) &&
                        (WordIQ.WordAQuote(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") ||
                        WordIQ.WordAQuote_H(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates")))
                    {
                        if (!WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            // Unlike the other branches, an already claimed quote is skipped, and
                            // the scan moves on to the next word.
                            continue;
                        }
                        possibleCandidates.Add(wordTmp);
                        LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                        hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                        LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                            "GetPossibleCandidates", wordTmp);
                    }
                    else if (possibleCandidates.Count > 1 &&
                        WordIQ.IsFromParenthesesFamily(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.IsNotANumberingCandidate(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.NextWordInSentenceExists(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        (WordIQ.NextWordInSentenceAContent(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") ||
                        WordIQ.NextWordInSentenceAControl(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") ||
                        (WordIQ.NextWordInSentenceASpace(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.NextNextWordInSentenceExists(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        !WordIQ.NextNextWordInSentenceCapitalized(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        !WordIQ.NextNextWordInSentenceCapitalizedMixed(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))))
                    {
                        if (WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            // An opening bracket that is not itself a known instance stops the
                            // term when the last candidate, or the candidate before a trailing
                            // space, is in hashtableInstances. Count is at least two here, so
                            // Count - 2 is a valid index. Example: candidates [X, space] with X an
                            // instance and an unknown open bracket next give a break, and the
                            // bracket is left out.
                            if (!hashtableInstances.ContainsKey(wordTmp.GetHashCode()) &&
                                WordIQ.IsFromParenthesesOpenFamily(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                                (hashtableInstances.ContainsKey(possibleCandidates[possibleCandidates.Count - 1].GetHashCode()) ||
                                (possibleCandidates[possibleCandidates.Count - 1].WordType == eWordType.Space &&
                                hashtableInstances.ContainsKey(possibleCandidates[possibleCandidates.Count - 2].GetHashCode()))))
                            {
                                break;
                            }
                            possibleCandidates.Add(wordTmp);
                            LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                            hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                            LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                                "GetPossibleCandidates", wordTmp);
                        }

                        // Added or already claimed, the term ends after a non-abbreviation that is
                        // followed by a space.
                        if (WordIQ.IsNotAnAbbreviation(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                            WordIQ.NextWordTypeASpace(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            break;
                        }
                    }
                    else if (possibleCandidates.Count > 1 &&
                        WordIQ.TypeAPunctuation(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.IsNotANumberingCandidate(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        wordTmp.Text == DocumentIQ.CLOSE_PARENTHESIS.ToString() &&
                        FindInWords(possibleCandidates, DocumentIQ.OPEN_PARENTHESIS.ToString()) > 0)
                    {
                        if (WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            possibleCandidates.Add(wordTmp);
                            LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                            hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                            LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                                "GetPossibleCandidates", wordTmp);
                        }

                        // Same stopping test as for other punctuation: a non-abbreviation followed
                        // by a space ends the term.
                        if (WordIQ.IsNotAnAbbreviation(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                            WordIQ.NextWordTypeASpace(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            break;
                        }
                    }
                    else if (possibleCandidates.Count > 1 &&
                        WordIQ.TypeAContent(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.NextWordInSentenceExists(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.NextWordTypeAPunctuation(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.PreviousAndNextWordTypeAreSame(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                        WordIQ.IsNotANumberingCandidate(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))
                    {
                        if (WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            possibleCandidates.Add(wordTmp);
                            LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                            hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                            LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                                "GetPossibleCandidates", wordTmp);
                        }

                        // The scan continues only if this word is an abbreviation or is not
                        // followed by a space.
                        if (WordIQ.IsNotAnAbbreviation(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates") &&
                            WordIQ.NextWordTypeASpace(rootFunction, nextLevel, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            break;
                        }
                    }
                    else if (Symenex.IQ.Build.LegislationRulePattern.IsWordPartOfHyphenPattern(wordTmp))
                    {
                        if (!WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            break;
                        }

                        possibleCandidates.Add(wordTmp);
                        LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                        hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                        LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                            "GetPossibleCandidates", wordTmp);
                        break;
                    }
                    
                    else if (Regex.IsMatch(wordTmp.Pattern, @"^N+/NNNN$"))
                    {
                        if (!WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, "GetPossibleCandidates"))
                        {
                            break;
                        }

                        possibleCandidates.Add(wordTmp);
                        LogPossibleCandidate(rootFunction, nextLevel, wordTmp, "GetPossibleCandidates", "GetCandidatesForTermsFiltered");
                        hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                        LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                            "GetPossibleCandidates", wordTmp);
                    }
                    else
                    {
                        // Any word that no rule accepts ends the term. The Pub check is made on
                        // the start word and needs Count == 1, so it only fires when nothing but
                        // the start word has been collected.
                        int additionalWordsCount;
                        if (IsPubL(word, possibleCandidates, out additionalWordsCount))
                        {
                            // Appends the rest of the sequence, starting at wordTmp, together with
                            // any trailing number, and then stops.
                            ProcessPubL(additionalWordsCount, rootFunction, nextLevel, hashtableProcessed, wordTmp, filter, possibleCandidates);
                            break;
                        }
                        // Otherwise the stopping word is marked processed without being added. The
                        // ContainsKey test keeps Hashtable.Add from throwing when the word was
                        // already marked.
                        if (hashtableProcessed.ContainsKey(wordTmpHashCode))
                        {
                            break;
                        }
                        hashtableProcessed.Add(wordTmpHashCode, wordTmpHashCode);
                        LogAddingToHashtableProcessed(rootFunction, nextLevel, "GetCandidatesForTermsFiltered",
                            "GetPossibleCandidates", wordTmp);
                        break;
                    }
                }
            }

            return possibleCandidates;
        }

        /// <summary>
        /// Adds additionalWordsCount words starting at word, but only when none of them is
        /// processed. If those words are followed by a space and a number-pattern word, both of
        /// these are added too. Example: with a count of 4, four words are added, and a following
        /// space plus a word with Pattern NNN adds two more, so the list grows from 1 to 7.
        /// </summary>
        private static void ProcessPubL(int additionalWordsCount, string rootFunction, int nextLevel, Hashtable hashtableProcessed,
            WordIQ word, string filter, List<WordIQ> possibleCandidates)
        {
            if (NextWordsAreNotProcessed(additionalWordsCount, word, rootFunction,
                nextLevel, hashtableProcessed, filter))
            {
                // word now refers to the last word added, so the checks below look just past the
                // sequence.
                word = AddWordsToPossibleCandidates(additionalWordsCount,
                    word, possibleCandidates, hashtableProcessed);


                // The word after the sequence must be a Space, and the one after that must have
                // Pattern N+ or N+-N+, for example NNN or NN-NNNN. Both must also be unprocessed
                // before they are added.
                if (word.NextWord != null && word.NextWord.WordType == eWordType.Space && word.NextWord.NextWord != null &&
                    Regex.IsMatch(word.NextWord.NextWord.Pattern, @"^(N+|N+-N+)$") &&
                    NextWordsAreNotProcessed(2, word.NextWord, rootFunction, nextLevel, hashtableProcessed, filter))
                {
                    AddWordsToPossibleCandidates(2, word.NextWord, possibleCandidates, hashtableProcessed);
                }
            }
        }

        /// <summary>
        /// Adds wordsCount words by following NextWord links, marking each one processed, and
        /// returns the last word added, or null when wordsCount is 0. The callers must already know
        /// that the words exist and are unclaimed, because a null word or an existing key would
        /// throw here.
        /// </summary>
        private static WordIQ AddWordsToPossibleCandidates(int wordsCount, WordIQ word,
            List<WordIQ> possibleCandidates, Hashtable hashtableProcessed)
        {
            WordIQ tmpWord = null;
            for (var i = 0; i < wordsCount; i++)
            {
                possibleCandidates.Add(word);
                int wordHashCode = word.GetHashCode();
                hashtableProcessed.Add(wordHashCode, wordHashCode);
                tmpWord = word;
                word = word.NextWord;
            }
            return tmpWord;
        }

        /// <summary>
        /// Returns true only if each of the next wordsCount words, counting word itself, is absent
        /// from hashtableProcessed, and stops at the first claimed word. It follows NextWord rather
        /// than NextSentenceWord, matching AddWordsToPossibleCandidates.
        /// </summary>
        private static bool NextWordsAreNotProcessed(int wordsCount, WordIQ word, string rootFunction,
            int nextLevel, Hashtable hashtableProcessed, string filter)
        {
            for (var i = 0; i < wordsCount; i++)
            {
                if (!WordHasNotBeenProcessed(rootFunction, nextLevel, hashtableProcessed, word, filter, "GetPossibleCandidates"))
                {
                    return false;
                }
                word = word.NextWord;
            }
            return true;
        }

        /// <summary>
        /// Recognises two spellings after a start word with Text Pub, and only while it is the sole
        /// candidate. Pub, '.', space, L, '.' reports 4 extra words; Pub, '.', space, 'L.' reports
        /// 3. Every other case reports 0 and returns false.
        /// </summary>
        private static bool IsPubL(WordIQ word, List<WordIQ> possibleCandidates, out int additionalWordsCount)
        {
            if (possibleCandidates.Count == 1 && word.Text == "Pub" && word.NextWord != null && word.NextWord.Text == "." &&
                word.NextWord.NextWord != null && word.NextWord.NextWord.WordType == eWordType.Space && word.NextWord.NextWord.NextWord != null &&
                word.NextWord.NextWord.NextWord.Text == "L" && word.NextWord.NextWord.NextWord.NextWord != null &&
                word.NextWord.NextWord.NextWord.NextWord.Text == ".")
            {
                additionalWordsCount = 4;
                return true;
            }
            if (possibleCandidates.Count == 1 && word.Text == "Pub" && word.NextWord != null && word.NextWord.Text == "." &&
                word.NextWord.NextWord != null && word.NextWord.NextWord.WordType == eWordType.Space && word.NextWord.NextWord.NextWord != null &&
                word.NextWord.NextWord.NextWord.Text == "L.")
            {
                additionalWordsCount = 3;
                return true;
            }
            additionalWordsCount = 0;
            return false;
        }

        /// <summary>
        /// Returns true only for a word flagged ReferencePattern whose joined text is not a known
        /// auto-processed reference. That text is the Text of every candidate so far, concatenated
        /// with no separator, followed by the word's own Text. For example, candidates with Text
        /// "Pub" and "." and a word "X" give "Pub.X".
        /// </summary>
        private static bool IsAReferencePatternAndNotALegislationTrigger(WordIQ processedWord, List<WordIQ> candidateWords)
        {
            bool isAReferencePattern = processedWord.ReferencePattern;
            if(!isAReferencePattern)
            {
                return false;
            }

            // Reads the AutoProcessedReferences collection of the Legislation entry in the
            // OutsideLegislationContentTriggers side filter. This lookup runs for every
            // reference-pattern word.
            Hashtable autoProcessedReferences = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.OutsideLegislationContentTriggers]["Legislation"][eSideFilterTriggersCollectionType.AutoProcessedReferences];
            string referencePattern = string.Join(string.Empty, candidateWords.Select(x => x.Text)) + processedWord.Text;
            if(autoProcessedReferences.Contains(referencePattern))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Searches from the end, so it returns the index of the last word whose Text equals text,
        /// or -1 if none does.
        /// </summary>
        private static int FindInWords(IList<WordIQ> wordsIq, string text)
        {
            int index = -1;
            for (int i = wordsIq.Count - 1; i >= 0; i--)
            {
                if (wordsIq[i].Text == text)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns true when the word's hash code is not yet a key, and logs that result. In the
        /// callers, !WordHasNotBeenProcessed therefore means the word is already processed.
        /// </summary>
        private static bool WordHasNotBeenProcessed(string rootFunction, int level, Hashtable hashtableProcessed,
            WordIQ word, string filter, string callingFunction)
        {
            int wordHashCode = word.GetHashCode();
            bool status = !hashtableProcessed.ContainsKey(wordHashCode);

            WordIQ.LogStatus(rootFunction, level, word, "WordHasNotBeenProcessed", status, filter, callingFunction);
            return status;
        }

        /// <summary>
        /// Writes one line, only when logging is enabled, containing the root function, the level,
        /// WordIQ.Info, the filter, the word's text, hash code and position, and finally the
        /// calling function.
        /// </summary>
        private static void LogPossibleCandidate(string rootFunction, int level, WordIQ word, string callingFunction, string filter)
        {
            if (DataObjectIQ.LoggingEnabled)
            {
                string message = string.Format("{0} Lvl: {1} {2} Filter: {3} ({4}) ({5}) {6} : {7}", rootFunction, level,
                    WordIQ.Info, filter, word.Text, word.GetHashCode(), word.Position.ToString(), callingFunction);
                Logger.Write(message);
            }
        }

        /// <summary>
        /// Always logs a true status, because it is called right after the word has been added.
        /// </summary>
        private static void LogAddingToHashtableProcessed(string rootFunction, int level, string filter,
            string callingFunction, WordIQ word)
        {
            if (DataObjectIQ.LoggingEnabled)
            {
                WordIQ.LogStatus(rootFunction, level, word, "AddingToHashtableProcessed", true, filter, callingFunction);
            }
        }

        /// <summary>
        /// callingFunction fills both the filter slot and the calling-function slot of the
        /// formatted message.
        /// </summary>
        private static void LogSkipMessage(string rootFunction, int level, string callingFunction, WordIQ word)
        {
            if (DataObjectIQ.LoggingEnabled)
            {
                string message = WordIQ.GetFormattedMessageWithFilterAndWord(rootFunction, level, word,
                    callingFunction, callingFunction, "SkippingTerm", true);
                Logger.Write(message);
            }
        }

        /// <summary>
        /// True when the word is a comma, the next sentence word is a Space, and the word after
        /// that is content with any capital-like flag. The inner punctuation check logs one level
        /// deeper than this method's own status line.
        /// </summary>
        private static bool WordIsACommaFollowedByCapitalizedLikeWord(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {
            int nextLevel = level + 1;

            bool status = WordIsAPunctuation(rootFunction, nextLevel, word, ',', filter, "WordIsACommaFollowedByCapitalizedLikeWord") &&
                word.NextSentenceWord != null && word.NextSentenceWord.WordType == eWordType.Space &&
                word.NextSentenceWord.NextSentenceWord != null &&
                WordIsCapitalizedLikeContentWord(word.NextSentenceWord.NextSentenceWord);

            WordIQ.LogStatus(rootFunction, level, word, "WordIsACommaFollowedByCapitalizedLikeWord", status, filter, callingFunction);

            return status;
        }

        /// <summary>
        /// True for a slash whose very next sentence word, with no space in between, is a
        /// capital-like content word that is not a key in hashtableInstances.
        /// </summary>
        private static bool WordIsASlashFollowedByCapitalizedLikeWordWhichIsNotDefined(string rootFunction, int level, WordIQ word,
            Hashtable hashtableInstances, string filter, string callingFunction)
        {
            int nextLevel = level + 1;

            bool status = WordIsAPunctuation(rootFunction, nextLevel, word, '/', filter, callingFunction) &&
                word.NextSentenceWord != null && WordIsCapitalizedLikeContentWord(word.NextSentenceWord) &&
                !hashtableInstances.ContainsKey(word.NextSentenceWord.GetHashCode());

            WordIQ.LogStatus(rootFunction, level, word, "WordIsASlashFollowedByCapitalizedLikeWordWhichIsNotDefined", status, filter, callingFunction);

            return status;
        }

        /// <summary>
        /// Only the first character is compared, so a longer punctuation word that starts with
        /// symbol also matches. CharactersList must not be empty.
        /// </summary>
        private static bool WordIsAPunctuation(string rootFunction, int level, WordIQ word, char symbol, string filter, string callingFunction)
        {
            bool status = word.WordType == eWordType.Punctuation &&
                word.CharactersList[0].Character == symbol;

            WordIQ.LogStatus(rootFunction, level, word, "WordIsAPunctuation", status, filter, callingFunction);

            return status;
        }

        private static bool WordIsCapitalizedLikeContentWord(WordIQ word)
        {
            return word.WordType == eWordType.Content && WordIsCapitalizedLike(word);
        }

        /// <summary>
        /// Any one of the four flags is enough, so abbreviations and all-uppercase words count as
        /// capitalized here.
        /// </summary>
        private static bool WordIsCapitalizedLike(WordIQ word)
        {
            return word.Capitalized || word.Uppercase || word.CapitalizedMixed || word.Abbreviation;
        }

        /// <summary>
        /// True when the words in tmpWords start the sentence text, are followed past any
        /// non-content words by a colon, and do not sit in a paragraph inside a table. tmpWords
        /// must not be empty, because First and Last throw on an empty list.
        /// </summary>
        private static bool IsSentenceCapitalizedBeforeColon(string rootFunction, int level,
            List<WordIQ> tmpWords, string filter, string callingFunction)
        {
            bool beforeColon = false;
            WordIQ wordTmp = tmpWords.Last().NextSentenceWord;
            bool atBeginningOfText = false;
            // Scans forward over non-content words only. Reaching a content word or the end before
            // any colon leaves beforeColon false. The check reads FirstCharacter, so any
            // non-content word that starts with ':' counts.
            while (wordTmp != null && wordTmp.WordType != eWordType.Content)
            {
                if (wordTmp.FirstCharacter.Character == ':')
                {
                    beforeColon = true;
                    break;
                }
                wordTmp = wordTmp.NextSentenceWord;
            }
            WordIQ prevWord = tmpWords.First().PreviousSentenceWord;
            // With no sentence word before the first word, the words already stand at the start of
            // the text.
            if (prevWord == null)
            {
                atBeginningOfText = true;
            }
            // Walks back to the nearest content word. That word counts as the start if nothing
            // precedes it, or if its WordIndex is 1 and the word before it is not content. If only
            // non-content words lie before, the loop runs off the end and atBeginningOfText stays
            // false.
            while (prevWord != null)
            {
                if (prevWord.WordType == eWordType.Content)
                {
                    if (prevWord.PreviousSentenceWord == null || (prevWord.Position.WordIndex == 1 && prevWord.PreviousSentenceWord.WordType != eWordType.Content))
                    {
                        atBeginningOfText = true;
                    }
                    break;
                }
                prevWord = prevWord.PreviousSentenceWord;
            }
            bool status = beforeColon && atBeginningOfText && !tmpWords.First().Sentence.Paragraph.InsideTable;
            WordIQ.LogStatus(rootFunction, level, tmpWords.First(),
                "IsSentenceCapitalizedBeforeColon", status, filter, callingFunction);
            return status;
        }
    }
}
