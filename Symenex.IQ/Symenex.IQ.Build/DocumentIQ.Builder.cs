/*
 * Turns Word paragraphs into the document's model of paragraphs, sentences, words and characters.
 * SplitIntoWordStrings cuts a paragraph's text into tokens, and GetWordType types each one.
 * DocumentBuilder.Add takes one source paragraph at a time: it links the paragraph to the one
 * before it, appends a paragraph-end token, groups the tokens into sentences, marks typed
 * numbering labels and copies run formatting onto each character. The builder keeps the last word,
 * the last character, a running word order and per-text id counts across calls, so one builder
 * serves one document and paragraphs must be added in document order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using WordParagraph = Microsoft.Office.Interop.Word.Paragraph;

namespace Symenex.IQ.Build
{
    public partial class DocumentIQ
    {
        /// <summary>
        /// Splits text into word strings as the document splits paragraphs into words: runs of
        /// letters and digits (a full stop between letters or digits, and a comma, slash, hyphen
        /// or colon between digits, stay inside: "U.S", "1.2", "12/2019", "12345-6789"), runs of
        /// spaces, and single other characters.
        /// </summary>
        public static List<string> SplitIntoWordStrings(string text)
        {
            var result = new List<string>();
            int i = 0;
            // Each pass takes one token starting at i and moves i past it, so the tokens cover the
            // text with no gaps and none is empty; an empty text gives an empty list.
            while (i < text.Length)
            {
                int start = i;
                char c = text[i];
                if (IsSpace(c))
                {
                    while (i < text.Length && IsSpace(text[i]))
                    {
                        i++;
                    }
                }
                else if (char.IsLetterOrDigit(c))
                {
                    // IsJoiner reads text[i - 1], which exists here because the first character is
                    // already taken. Example: "U.S." gives "U.S" (the first full stop sits between
                    // two letters) and then "." (the last one has nothing after it).
                    i++;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || IsJoiner(text, i)))
                    {
                        i++;
                    }
                }
                else
                {
                    // Punctuation, symbols and control characters are one token each, so "(("
                    // gives two tokens.
                    i++;
                }
                result.Add(text.Substring(start, i - start));
            }
            return result;
        }

        private static bool IsSpace(char c)
        {
            // char.IsSeparator covers the Unicode space, line and paragraph separator categories;
            // LEFT_TO_RIGHT_MARK is kept out of them.
            return c == SPACE || c == SPACE_NONBREAKING || (char.IsSeparator(c) && c != LEFT_TO_RIGHT_MARK);
        }

        /// <summary>
        /// A separator that stays inside a word: between two letters or digits for a full stop,
        /// between two digits for a comma, slash, hyphen or colon.
        /// </summary>
        private static bool IsJoiner(string text, int i)
        {
            // Both neighbours must be letters or digits, so a separator at the end of the text or
            // next to a space never joins. Example: in "12/2019" the slash has digits on both
            // sides and joins; in "a/b" it does not, while "a.b" joins because a full stop needs
            // only letters or digits.
            if (i + 1 >= text.Length || !char.IsLetterOrDigit(text[i - 1]) || !char.IsLetterOrDigit(text[i + 1]))
            {
                return false;
            }
            char c = text[i];
            if (c == '.')
            {
                return true;
            }
            return (c == ',' || c == '/' || c == HYPHEN || c == ':') && char.IsDigit(text[i - 1]) && char.IsDigit(text[i + 1]);
        }

        /// <summary>
        /// The type of a word string made by SplitIntoWordStrings.
        /// </summary>
        public static eWordType GetWordType(string word)
        {
            // word[0] needs a non-empty string, which SplitIntoWordStrings always gives. Any
            // letter anywhere makes the token a word, so "1a" is a Word, not a Number; one
            // character in the IsIdeographic ranges makes it a DoubleByteWord.
            char c = word[0];
            if (word.Any(char.IsLetter))
            {
                return word.Any(IsIdeographic) ? eWordType.DoubleByteWord : eWordType.Word;
            }
            if (char.IsDigit(c))
            {
                return eWordType.Number;
            }
            // The order of the checks settles overlaps: spaces are tested before tabs, and dashes
            // before the wider punctuation test, so a dash is never typed Punctuation.
            if (IsSpace(c))
            {
                return eWordType.Space;
            }
            if (c == TAB)
            {
                return eWordType.Tab;
            }
            if (c == HYPHEN_H || CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.DashPunctuation)
            {
                return eWordType.Hyphen;
            }
            if (char.IsPunctuation(c))
            {
                return eWordType.Punctuation;
            }
            if (char.IsSymbol(c))
            {
                return eWordType.Symbol;
            }
            // Whatever passes none of the tests is typed LineBreak.
            return eWordType.LineBreak;
        }

        private static bool IsIdeographic(char c)
        {
            // The ranges cover CJK radicals through unified ideographs, Hangul syllables, CJK
            // compatibility ideographs, and halfwidth and fullwidth forms.
            return (c >= '\u2E80' && c <= '\u9FFF') || (c >= '\uAC00' && c <= '\uD7AF') || (c >= '\uF900' && c <= '\uFAFF') || (c >= '\uFF00' && c <= '\uFFEF');
        }

        /// <summary>
        /// Builds the paragraphs of a document one after the other, chaining their words and
        /// characters.
        /// </summary>
        private class DocumentBuilder
        {
            private static readonly HashSet<char> SentenceEnds = new HashSet<char> { '.', '?', '!', '\u2026' };
            /// <summary>
            /// After a sentence end, tokens starting with one of these characters still join that
            /// sentence, and EndsSentence skips them when looking for the next word.
            /// </summary>
            private static readonly HashSet<char> Closers = new HashSet<char> { QUOTE, '\'', QUOTE_H, QUOTE_DBL_CLOSE, QUOTE_DBL_Q_CLOSE, CLOSE_PARENTHESIS, ']', '}' };

            private readonly DocumentIQ _document;
            /// <summary>
            /// Counts, per Hash of paragraph text, the paragraphs seen so far, so that repeated
            /// texts still get distinct ids.
            /// </summary>
            private readonly Dictionary<string, int> _idCounts = new Dictionary<string, int>();
            /// <summary>
            /// _lastWord and _lastCharacter carry the document-wide chains across paragraph
            /// boundaries; _order numbers every word of the document in sequence.
            /// </summary>
            private WordIQ _lastWord;
            private CharacterIQ _lastCharacter;
            private int _order;

            internal DocumentBuilder(DocumentIQ document)
            {
                _document = document;
            }

            internal void Add(WordParagraph source)
            {
                string text = source.Text;
                string id = Hash(text);
                int count;
                _idCounts.TryGetValue(id, out count);
                // count is the number of earlier paragraphs with the same hash, 0 when none
                // because TryGetValue leaves it at its default. Example: three identical
                // paragraphs get hash_0, hash_1 and hash_2.
                _idCounts[id] = count + 1;
                // The last argument is the number of paragraphs already held, read before this one
                // is added further down.
                var paragraph = new ParagraphIQ(_document, id + "_" + count, StoryType.MainStory, _document.StoriesParagraphsAll.Count)
                {
                    Text = text,
                    StyleName = source.StyleName,
                    NumId = source.NumId,
                    Ilvl = source.Ilvl,
                    ListString = source.ListString ?? string.Empty,
                    Indent = source.LeftIndent
                };
                if (source.InTable)
                {
                    paragraph.TableCell = new TableCellIQ
                    {
                        TableId = "T" + source.TableIndex.ToString(CultureInfo.InvariantCulture),
                        Row = source.RowIndex,
                        Column = source.ColumnIndex,
                        HeaderRow = source.HeaderRow
                    };
                }
                // The previous paragraph is read before this one is appended; done afterwards,
                // LastOrDefault would return the paragraph itself and link it to itself.
                ParagraphIQ previous = _document.StoriesParagraphsAll.LastOrDefault();
                if (previous != null)
                {
                    previous.NextParagraph = paragraph;
                    paragraph.PreviousParagraph = previous;
                }
                _document.StoriesParagraphsAll.Add(paragraph);
                _document.DictionaryParagraphId[paragraph.Position.Id] = paragraph;

                List<string> strings = SplitIntoWordStrings(text);
                // The paragraph-end token closes every paragraph's word list, so each paragraph
                // has at least one word and one character for SetFormatting.
                strings.Add(PARAGRAPH_END.ToString());
                AddSentences(paragraph, strings);
                MarkNumberingLabels(paragraph.WordsAll);
                SetFormatting(paragraph, source);
            }

            private void AddSentences(ParagraphIQ paragraph, List<string> strings)
            {
                // firstContent is the index of the first word or number token, or -1 when there is
                // none; EndsSentence uses it to spot an opening label.
                List<eWordType> types = strings.Select(GetWordType).ToList();
                SentenceIQ sentence = null;
                int firstContent = types.FindIndex(t => t == eWordType.Word || t == eWordType.Number || t == eWordType.DoubleByteWord);
                for (int i = 0; i < strings.Count; i++)
                {
                    if (sentence == null)
                    {
                        sentence = new SentenceIQ(paragraph, paragraph.Sentences.Count);
                        paragraph.Sentences.Add(sentence);
                    }
                    AddWord(paragraph, sentence, strings[i], types[i]);
                    if (EndsSentence(strings, types, i, firstContent))
                    {
                        while (i + 1 < strings.Count && Closers.Contains(strings[i + 1][0]))
                        {
                            // strings[++i] is evaluated before types[i], so both read the same,
                            // incremented index.
                            AddWord(paragraph, sentence, strings[++i], types[i]);
                        }
                        // Only when something other than spaces and the paragraph end follows does
                        // the next token open a new sentence. Example: "Why? Next" gives two
                        // sentences, while in "Why?  " the trailing spaces and paragraph end stay
                        // with the one sentence.
                        if (strings.Skip(i + 1).Any(s => GetWordType(s) != eWordType.Space && s[0] != PARAGRAPH_END))
                        {
                            sentence = null;
                        }
                    }
                }
            }

            /// <summary>
            /// A full stop, question or exclamation mark ends its sentence unless a lower case
            /// word follows it, or, for a full stop, it follows an abbreviation, an initial, or
            /// the label that opens the paragraph ("1.", "iv."), which stays with its heading.
            /// </summary>
            private static bool EndsSentence(List<string> strings, List<eWordType> types, int i, int firstContent)
            {
                // Only a one-character token can end a sentence, so a joined token like "U.S"
                // never does.
                if (strings[i].Length != 1 || !SentenceEnds.Contains(strings[i][0]))
                {
                    return false;
                }
                if (strings[i][0] == '.' && i > 0 && types[i - 1] == eWordType.Word)
                {
                    string previous = strings[i - 1];
                    // A full stop after a known abbreviation, after a word with an inner full
                    // stop, or after a single capital such as the "J" of "J. Smith" does not end
                    // the sentence.
                    if (WordIQ.KnownAbbreviations.Contains(previous) || previous.IndexOf('.') > 0 || (previous.Length == 1 && char.IsUpper(previous[0])))
                    {
                        return false;
                    }
                }
                // The label case: the full stop directly follows the paragraph's first word or
                // number, and that token is a number, at most two characters, or matches
                // WordIQ.RomanNumeral. Example: in "1. Definitions" firstContent is 0 and i is 1,
                // so the sentence goes on.
                if (strings[i][0] == '.' && i - 1 == firstContent && (types[i - 1] == eWordType.Number || strings[i - 1].Length <= 2 || WordIQ.RomanNumeral.IsMatch(strings[i - 1])))
                {
                    return false;
                }
                // Otherwise the next token that is neither a space nor a closer decides: "ended.
                // and" goes on, "ended. And" ends; if only spaces and closers follow, the mark
                // ends the sentence.
                for (int j = i + 1; j < strings.Count; j++)
                {
                    if (types[j] != eWordType.Space && !Closers.Contains(strings[j][0]))
                    {
                        return !char.IsLower(strings[j][0]);
                    }
                }
                return true;
            }

            private void AddWord(ParagraphIQ paragraph, SentenceIQ sentence, string text, eWordType type)
            {
                // The word's index in its sentence is the sentence's word count before it is
                // added; _order gives its place in the whole document.
                var word = new WordIQ(sentence, text, type, sentence.Words.Count, _order++);
                // Links are set before the word joins the lists below, because each LastOrDefault
                // must still return the word before it. Four chains are kept: document words,
                // paragraph words, sentence words and document characters.
                if (_lastWord != null)
                {
                    _lastWord.NextWord = word;
                    word.PreviousWord = _lastWord;
                }
                WordIQ previousInParagraph = paragraph.WordsAll.LastOrDefault();
                if (previousInParagraph != null)
                {
                    previousInParagraph.NextParagraphWord = word;
                    word.PreviousParagraphWord = previousInParagraph;
                }
                WordIQ previousInSentence = sentence.Words.LastOrDefault();
                if (previousInSentence != null)
                {
                    previousInSentence.NextSentenceWord = word;
                    word.PreviousSentenceWord = previousInSentence;
                }
                foreach (CharacterIQ character in word.CharactersList)
                {
                    if (_lastCharacter != null)
                    {
                        _lastCharacter.NextCharacter = character;
                        character.PreviousCharacter = _lastCharacter;
                    }
                    _lastCharacter = character;
                }
                _lastWord = word;
                sentence.Words.Add(word);
                paragraph.WordsAll.Add(word);
                // The word is filed twice, once under its text and once under its normalised text.
                Index(_document.DictionaryWords, word.Text, word);
                Index(_document.DictionaryWordsNormalized, word.TextNormalized, word);
            }

            /// <summary>
            /// Marks the words of numbering labels typed in the text: at the start of the paragraph
            /// "1.", "1.2", "(a)", "a)", "IV." or a number before a tab; anywhere "(a)", "(iv)",
            /// "(1)", and "a)" or "1)" after a space.
            /// </summary>
            private static void MarkNumberingLabels(List<WordIQ> words)
            {
                // start is the first token that is neither a space nor a tab, or -1 when there is
                // none, in which case atStart never holds.
                int start = words.FindIndex(w => w.WordType != eWordType.Space && w.WordType != eWordType.Tab);
                for (int i = 0; i < words.Count; i++)
                {
                    WordIQ word = words[i];
                    WordIQ next = i + 1 < words.Count ? words[i + 1] : null;
                    WordIQ afterNext = i + 2 < words.Count ? words[i + 2] : null;
                    bool atStart = i == start;
                    bool afterBreak = i == 0 || words[i - 1].WordType == eWordType.Space || words[i - 1].WordType == eWordType.Tab;
                    // Pattern "(a)": an opening parenthesis at the start or after a space or tab,
                    // a label, then ")"; all three are marked. atStart refers to the parenthesis,
                    // so "(12345)" inside a line fails IsLabel.
                    if (word.Text == "(" && afterBreak && next != null && IsLabel(next, atStart) && afterNext != null && afterNext.Text == ")")
                    {
                        Mark(word, next, afterNext);
                    }
                    else if ((atStart || afterBreak) && IsLabel(word, atStart) && next != null && next.Text == ")")
                    {
                        Mark(word, next);
                    }
                    else if (atStart && IsLabel(word, true) && next != null && next.Text == "." && (afterNext == null || afterNext.WordType == eWordType.Space || afterNext.WordType == eWordType.Tab || afterNext.WordType == eWordType.LineBreak))
                    {
                        Mark(word, next);
                    }
                    else if (atStart && word.WordType == eWordType.Number && (word.Text.Contains(".") || (next != null && next.WordType == eWordType.Tab)))
                    {
                        Mark(word);
                    }
                }
            }

            /// <summary>
            /// A label: a number, one or two letters, or a roman numeral; in the text only short
            /// numbers, single letters and roman numerals.
            /// </summary>
            private static bool IsLabel(WordIQ word, bool atStart)
            {
                if (word.WordType == eWordType.Number)
                {
                    return atStart || word.Length <= 2;
                }
                // && binds tighter than ||: NumberingCandidate counts anywhere, while a doubled
                // letter pair such as "aa" counts only at the start. A number counts at the start
                // at any length, elsewhere up to two characters.
                return word.WordType == eWordType.Word && word.NumberingCandidate || (atStart && word.Length == 2 && word.Text.All(char.IsLetter) && word.Text[0] == word.Text[1]);
            }

            private static void Mark(params WordIQ[] words)
            {
                foreach (WordIQ word in words)
                {
                    word.NumberingPattern = true;
                }
            }

            /// <summary>
            /// Gives each character the formatting of the run it comes from; the paragraph end
            /// takes that of the last run.
            /// </summary>
            private static void SetFormatting(ParagraphIQ paragraph, WordParagraph source)
            {
                var runs = new List<Microsoft.Office.Interop.Word.Run>();
                foreach (var run in source.Runs)
                {
                    // One entry per character of each run's text, so entry n is the run covering
                    // position n of the run texts. Example: runs "Ab" and "cd" give [r1, r1, r2,
                    // r2].
                    runs.AddRange(Enumerable.Repeat(run, run.Text.Length));
                }
                int offset = 0;
                foreach (WordIQ word in paragraph.WordsAll)
                {
                    foreach (CharacterIQ character in word.CharactersList)
                    {
                        // With no runs nothing is set, but offset still advances.
                        if (runs.Count > 0)
                        {
                            // The index is clamped to the last entry, so characters past the runs'
                            // text, such as the paragraph end at offset 4 in the example, take the
                            // last run's formatting.
                            var run = runs[System.Math.Min(offset, runs.Count - 1)];
                            character.Bold = run.Bold;
                            character.Italic = run.Italic;
                            character.Underline = run.Underline;
                            character.Hidden = run.Hidden;
                            character.FontColor = run.Color;
                            character.FontHighlight = run.Highlight;
                        }
                        offset++;
                    }
                }
            }
        }
    }
}
