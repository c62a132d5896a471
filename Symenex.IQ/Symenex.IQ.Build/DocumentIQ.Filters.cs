using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    public partial class DocumentIQ
    {
        #region Phrase search

        /// <summary>
        /// The words of every occurrence of phrase in the paragraphs, in document order. The
        /// phrase is split into words as paragraphs are, and matched word by word, so it matches
        /// whole words only. Words compare by compareType: exactly (CompareExact, and
        /// eCharacters_Including_FormattingAndSpaces), with case (CaseSensitive, MacthCase, Equal,
        /// IdSearch, DefaultKeyWordsMatch: reference phrases match as ReferencesMappedKeyWord
        /// matches them), without case (Text, Normal, CompletePhrase; IsCapitalized
        /// also wants a capitalized first word), or without case and accents
        /// (TextCaseDiacriticBasedOnDocumentProperties); but for the exact ones any run of spaces
        /// matches any other, and non-breaking spaces and hyphens match plain ones.
        /// </summary>
        public static List<WordIQ> ApplyFilters(List<ParagraphIQ> paragraphsIQ, string phrase, eCompareType compareType)
        {
            List<string> phraseWords = SplitIntoWordStrings(phrase ?? string.Empty);
            while (phraseWords.Count > 0 && GetWordType(phraseWords[0]) == eWordType.Space)
            {
                phraseWords.RemoveAt(0);
            }
            while (phraseWords.Count > 0 && GetWordType(phraseWords[phraseWords.Count - 1]) == eWordType.Space)
            {
                phraseWords.RemoveAt(phraseWords.Count - 1);
            }
            var result = new List<WordIQ>();
            if (phraseWords.Count == 0 || paragraphsIQ == null)
            {
                return result;
            }
            foreach (ParagraphIQ paragraph in paragraphsIQ)
            {
                List<WordIQ> words = paragraph.WordsAll;
                for (int i = 0; i + phraseWords.Count <= words.Count; )
                {
                    int j = 0;
                    while (j < phraseWords.Count && WordMatches(words[i + j], phraseWords[j], compareType))
                    {
                        j++;
                    }
                    if (j == phraseWords.Count && (compareType != eCompareType.IsCapitalized || words[i].Capitalized || words[i].CapitalizedMixed || words[i].Uppercase))
                    {
                        result.AddRange(words.GetRange(i, j));
                        i += j;
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// As ApplyFilters on a phrase given as its words (spaces included).
        /// </summary>
        public static List<WordIQ> ApplyFilters(List<ParagraphIQ> paragraphsIQ, List<string> phraseWords, eCompareType compareType)
        {
            return ApplyFilters(paragraphsIQ, string.Concat(phraseWords), compareType);
        }

        public static List<WordIQ> ApplyFilters(ParagraphIQ paragraphIQ, string phrase, eCompareType compareType)
        {
            return ApplyFilters(new List<ParagraphIQ> { paragraphIQ }, phrase, compareType);
        }

        /// <summary>
        /// The words of the given case: eCase.UpperCase keeps the capitalized, mixed and upper
        /// case words, eCase.Uppercase the upper case ones, eCase.All every word. Words are taken
        /// wherever they stand in their paragraph and sentence.
        /// </summary>
        public static List<WordIQ> ApplyFilters(List<WordIQ> words, eWordParagraphPlacement paragraphPlacement, eCase wordCase, eWordSentencePosition sentencePosition)
        {
            switch (wordCase)
            {
                case eCase.UpperCase:
                    return words.Where(w => w.Capitalized || w.CapitalizedMixed || w.Uppercase).ToList();
                case eCase.Uppercase:
                    return words.Where(w => w.Uppercase).ToList();
                default:
                    return words.ToList();
            }
        }

        /// <summary>
        /// Drops the words whose hash code is a key of hashtable.
        /// </summary>
        public static List<WordIQ> ApplyFiltersBasedOnWordHash(string rootFunction, int level, string filter, string callingFunction, List<WordIQ> words, Hashtable hashtable)
        {
            return Exclude(rootFunction, level, filter, callingFunction, "ApplyFiltersBasedOnWordHash", words, w => hashtable != null && hashtable.ContainsKey(w.GetHashCode()));
        }

        /// <summary>
        /// Drops the words whose text, as written or in lower case, is a key of hashtable.
        /// </summary>
        public static List<WordIQ> ApplyFiltersBasedOnWords(string rootFunction, int level, string filter, string callingFunction, List<WordIQ> words, Hashtable hashtable)
        {
            return Exclude(rootFunction, level, filter, callingFunction, "ApplyFiltersBasedOnWords", words, w => hashtable != null && (hashtable.ContainsKey(w.Text) || hashtable.ContainsKey(w.TextNormalized)));
        }

        /// <summary>
        /// Drops the words whose paragraph position hash is a key of paragraphs.
        /// </summary>
        public static List<WordIQ> ApplyFiltersBasedOnParagraphPosition(string rootFunction, int level, string filter, string callingFunction, List<WordIQ> words, Dictionary<int, bool> paragraphs)
        {
            return Exclude(rootFunction, level, filter, callingFunction, "ApplyFiltersBasedOnParagraphPosition", words, w => paragraphs != null && paragraphs.ContainsKey(w.Paragraph.Position.ParagraphPositionHash));
        }

        private static List<WordIQ> Exclude(string rootFunction, int level, string filter, string callingFunction, string name, List<WordIQ> words, Func<WordIQ, bool> excluded)
        {
            var result = new List<WordIQ>();
            foreach (WordIQ word in words)
            {
                bool drop = excluded(word);
                if (drop)
                {
                    WordIQ.LogStatus(rootFunction, level, word, name, true, filter, callingFunction);
                }
                else
                {
                    result.Add(word);
                }
            }
            return result;
        }

        /// <summary>
        /// True when a word of words has exactly text.
        /// </summary>
        public static bool CheckIfContains(List<WordIQ> words, string text)
        {
            return words.Any(w => w.Text == text);
        }

        private static bool WordMatches(WordIQ word, string phraseWord, eCompareType compareType)
        {
            bool exact = compareType == eCompareType.CompareExact || compareType == eCompareType.eCharacters_Including_FormattingAndSpaces;
            if (exact)
            {
                return string.CompareOrdinal(word.Text, phraseWord) == 0;
            }
            string text = Plain(word.Text);
            phraseWord = Plain(phraseWord);
            if (GetWordType(phraseWord) == eWordType.Space)
            {
                return word.WordType == eWordType.Space;
            }
            switch (compareType)
            {
                case eCompareType.Text:
                case eCompareType.Normal:
                case eCompareType.CompletePhrase:
                case eCompareType.IsCapitalized:
                    return string.Compare(text, phraseWord, StringComparison.OrdinalIgnoreCase) == 0;
                case eCompareType.TextCaseDiacriticBasedOnDocumentProperties:
                    return string.Compare(RemoveDiacritics(text), RemoveDiacritics(phraseWord), StringComparison.OrdinalIgnoreCase) == 0;
                default:
                    return string.CompareOrdinal(text, phraseWord) == 0;
            }
        }

        /// <summary>
        /// Non-breaking spaces as spaces and non-breaking hyphens as hyphens.
        /// </summary>
        private static string Plain(string text)
        {
            return text.Replace(SPACE_NONBREAKING, SPACE).Replace(HYPHEN_H, HYPHEN);
        }

        private static string RemoveDiacritics(string text)
        {
            var builder = new StringBuilder();
            foreach (char c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    builder.Append(c);
                }
            }
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }

        #endregion

        #region Groups and sliding

        /// <summary>
        /// Groups words that follow each other in the document (each the NextWord of the one
        /// before) into one group each.
        /// </summary>
        public static List<GroupWordsIQ> GetGroupWords(List<WordIQ> words, Dispatcher dispatcher)
        {
            return GetGroupWords(words, false, dispatcher);
        }

        /// <summary>
        /// The words of all groups, group after group.
        /// </summary>
        public static List<WordIQ> GetGroupWords(List<GroupWordsIQ> groups)
        {
            return groups.SelectMany(g => g.Words).ToList();
        }

        /// <summary>
        /// As GetGroupWords; with escaping every word makes a group of its own, even next to
        /// another one, so that repeated marks such as "((" stay apart.
        /// </summary>
        public static List<GroupWordsIQ> GetGroupWords(List<WordIQ> words, bool escaping, Dispatcher dispatcher)
        {
            var groups = new List<GroupWordsIQ>();
            if (words == null)
            {
                return groups;
            }
            var current = new List<WordIQ>();
            for (int i = 0; i < words.Count; i++)
            {
                current.Add(words[i]);
                if (escaping || i + 1 == words.Count || words[i].NextWord != words[i + 1])
                {
                    groups.Add(new GroupWordsIQ(current, eGroupWordsIQType.Default, dispatcher));
                    current = new List<WordIQ>();
                }
            }
            return groups;
        }

        /// <summary>
        /// Moves from word through the document (forwards when following, else backwards) to the
        /// wordCount-th word of type wordType, adding every word it reaches, that one included,
        /// to wordsPassed. Null when the document ends first.
        /// </summary>
        public static WordIQ SlideToWord(WordIQ word, List<WordIQ> wordsPassed, eWordType wordType, int wordCount, bool following)
        {
            return Slide(word, wordsPassed, w => w.WordType == wordType, wordCount, following);
        }

        /// <summary>
        /// As SlideToWord, to the wordCount-th number.
        /// </summary>
        public static WordIQ SlideToNumber(WordIQ word, List<WordIQ> wordsPassed, int wordCount, bool following)
        {
            return Slide(word, wordsPassed, w => w.WordType == eWordType.Number, wordCount, following);
        }

        private static WordIQ Slide(WordIQ word, List<WordIQ> wordsPassed, Func<WordIQ, bool> target, int wordCount, bool following)
        {
            int found = 0;
            for (WordIQ current = word == null ? null : (following ? word.NextWord : word.PreviousWord);
                 current != null;
                 current = following ? current.NextWord : current.PreviousWord)
            {
                wordsPassed.Add(current);
                if (target(current) && ++found == wordCount)
                {
                    return current;
                }
            }
            return null;
        }

        #endregion

        #region Text for processing

        /// <summary>
        /// The words scope takes around word: the word alone (FirstWord, LastWord, Text), from the
        /// word to the end of its sentence (start of phrase scopes, RightSurround), from the start
        /// of its sentence to the word (end of phrase scopes), its whole sentence (entire phrase
        /// scopes), the five words before it and the word (PreviousWords5), the rest of its
        /// paragraph after it (DocumentRootScopeParagraph) or from the word to the end of its
        /// paragraph (BLOCK). No word gives no words.
        /// </summary>
        public static List<WordIQ> GetWordsForProcessing(WordIQ word, eSideFilterRegexProcessingScope scope)
        {
            if (word == null)
            {
                return new List<WordIQ>();
            }
            List<WordIQ> sentence = word.Sentence.Words;
            List<WordIQ> paragraph = word.Paragraph.WordsAll;
            int inSentence = sentence.IndexOf(word);
            int inParagraph = paragraph.IndexOf(word);
            switch (scope)
            {
                case eSideFilterRegexProcessingScope.StartOfPhraseIncludesCaps:
                case eSideFilterRegexProcessingScope.StartOfPhraseNOCaps:
                case eSideFilterRegexProcessingScope.RightSurround:
                    return sentence.Skip(inSentence).ToList();
                case eSideFilterRegexProcessingScope.EndOfPhraseIncludesCaps:
                case eSideFilterRegexProcessingScope.EndOfPhraseNoCaps:
                    return sentence.Take(inSentence + 1).ToList();
                case eSideFilterRegexProcessingScope.EntirePhraseWithCaps:
                case eSideFilterRegexProcessingScope.EntirePhraseNoCaps:
                case eSideFilterRegexProcessingScope.EntirePhraseWithCaps_NoWhite:
                case eSideFilterRegexProcessingScope.EntirePhraseNoCaps_NoWhite:
                    return sentence.ToList();
                case eSideFilterRegexProcessingScope.PreviousWords5:
                    return paragraph.Skip(Math.Max(0, inParagraph - 5)).Take(Math.Min(inParagraph, 5) + 1).ToList();
                case eSideFilterRegexProcessingScope.DocumentRootScopeParagraph:
                    return paragraph.Skip(inParagraph + 1).ToList();
                case eSideFilterRegexProcessingScope.BLOCK:
                    return paragraph.Skip(inParagraph).ToList();
                default:
                    return new List<WordIQ> { word };
            }
        }

        /// <summary>
        /// The text of GetWordsForProcessing without the paragraph end, trimmed; in lower case for
        /// the NoCaps scopes, without spaces for the NoWhite ones.
        /// </summary>
        public static string GetTextForProcessing(WordIQ word, eSideFilterRegexProcessingScope scope)
        {
            List<WordIQ> words = GetWordsForProcessing(word, scope);
            if (scope == eSideFilterRegexProcessingScope.EntirePhraseNoCaps_NoWhite || scope == eSideFilterRegexProcessingScope.EntirePhraseWithCaps_NoWhite)
            {
                words = words.Where(w => w.WordType != eWordType.Space).ToList();
            }
            string text = string.Concat(words.Select(w => w.Text)).Replace(PARAGRAPH_END.ToString(), string.Empty).Trim();
            bool noCaps = scope == eSideFilterRegexProcessingScope.StartOfPhraseNOCaps || scope == eSideFilterRegexProcessingScope.EndOfPhraseNoCaps
                          || scope == eSideFilterRegexProcessingScope.EntirePhraseNoCaps || scope == eSideFilterRegexProcessingScope.EntirePhraseNoCaps_NoWhite;
            return noCaps ? text.ToLowerInvariant() : text;
        }

        #endregion

        #region Comparisons

        /// <summary>
        /// Words in document order.
        /// </summary>
        public static Comparison<WordIQ> GetComparisonWordPosition()
        {
            return (a, b) => a.Order.CompareTo(b.Order);
        }

        /// <summary>
        /// Groups in the order of their first words; groups without words first, by text.
        /// </summary>
        public static Comparison<GroupWordsIQ> GetComparisonGroupPosition()
        {
            return (a, b) =>
            {
                WordIQ first = a.FirstWord;
                WordIQ second = b.FirstWord;
                if (first == null || second == null)
                {
                    return first == second ? string.CompareOrdinal(a.Text, b.Text) : (first == null ? -1 : 1);
                }
                int result = first.Order.CompareTo(second.Order);
                return result != 0 ? result : a.Words.Count.CompareTo(b.Words.Count);
            };
        }

        /// <summary>
        /// Groups by text (case aside, then with case), then by position.
        /// </summary>
        public static Comparison<GroupWordsIQ> GetComparisonGroupTextPosition()
        {
            Comparison<GroupWordsIQ> byPosition = GetComparisonGroupPosition();
            return (a, b) =>
            {
                int result = string.Compare(a.Text, b.Text, StringComparison.OrdinalIgnoreCase);
                if (result == 0)
                {
                    result = string.CompareOrdinal(a.Text, b.Text);
                }
                return result != 0 ? result : byPosition(a, b);
            };
        }

        /// <summary>
        /// Groups by the length of their text, shortest first.
        /// </summary>
        public static Comparison<GroupWordsIQ> GetComparisonGroupTextLength()
        {
            return (a, b) => (a.Text ?? string.Empty).Length.CompareTo((b.Text ?? string.Empty).Length);
        }

        /// <summary>
        /// Groups by content weight, heaviest first.
        /// </summary>
        public static Comparison<GroupWordsIQ> GetComparisonGroupWeightContent()
        {
            return (a, b) => b.WeightContent.CompareTo(a.WeightContent);
        }

        /// <summary>
        /// Paragraphs in document order.
        /// </summary>
        public static Comparison<ParagraphIQ> GetCompareParagraphsPosition()
        {
            return (a, b) => a.Position.ParagraphIndex.CompareTo(b.Position.ParagraphIndex);
        }

        /// <summary>
        /// Definitions by the length of their term's text, shortest first.
        /// </summary>
        public static Comparison<DescriptionIQ.DefinitionDescription> GetComparisonDefinitionDescriptionTermTextLength()
        {
            return (a, b) => (a.Definition.Text ?? string.Empty).Length.CompareTo((b.Definition.Text ?? string.Empty).Length);
        }

        #endregion
    }
}
