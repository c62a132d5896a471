using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// The words of a group: adding, trimming and measuring them.
    /// </summary>
    public partial class GroupWordsIQ
    {
        public void AddWord(WordIQ word)
        {
            _words.Add(word);
            AddedWord = true;
        }

        public void AddWord(WordIQ word, eGroupWordsIQType type)
        {
            AddWord(word);
            Type = type;
        }

        public void AddWords(List<WordIQ> words)
        {
            _words.AddRange(words);
            AddedWord = true;
        }

        public void AddWords(List<WordIQ> words, eGroupWordsIQType type)
        {
            AddWords(words);
            Type = type;
        }

        public void InsertWord(WordIQ word, int index)
        {
            _words.Insert(index, word);
            AddedWord = true;
        }

        public bool Contains(WordIQ word)
        {
            return _words.Contains(word);
        }

        public int GetWordIndex(WordIQ word)
        {
            return _words.IndexOf(word);
        }

        /// <summary>
        /// Drops the blank words (spaces, tabs, breaks) at the start.
        /// </summary>
        public void TrimLeft()
        {
            while (_words.Count > 0 && string.IsNullOrWhiteSpace(_words[0].Text))
            {
                _words.RemoveAt(0);
            }
        }

        /// <summary>
        /// Drops the blank words at the end.
        /// </summary>
        public void TrimRight()
        {
            while (_words.Count > 0 && string.IsNullOrWhiteSpace(_words[_words.Count - 1].Text))
            {
                _words.RemoveAt(_words.Count - 1);
            }
        }

        /// <summary>
        /// Drops the punctuation words at the start.
        /// </summary>
        public void TrimPunctuationLeft()
        {
            while (_words.Count > 0 && IsPunctuation(_words[0]))
            {
                _words.RemoveAt(0);
            }
        }

        /// <summary>
        /// Drops the punctuation words at the end.
        /// </summary>
        public void TrimPunctuationRight()
        {
            while (_words.Count > 0 && IsPunctuation(_words[_words.Count - 1]))
            {
                _words.RemoveAt(_words.Count - 1);
            }
        }

        /// <summary>
        /// The words' text joined as it stands in the document: where the group leaves out the
        /// blanks (spaces, tabs) between two of its words, they are put back (a term collected
        /// without its spaces reads as in the document).
        /// </summary>
        public string TextFromWords
        {
            get
            {
                var text = new StringBuilder();
                for (int i = 0; i < ShownCount; i++)
                {
                    if (i > 0 && _words[i - 1].NextWord != _words[i])
                    {
                        text.Append(GetGap(_words[i - 1], _words[i]));
                    }
                    text.Append(_words[i].Text);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Number of words that the texts show: all but a paragraph end that closes the group (a
        /// group that runs to the end of its paragraph reads as the host shows it, without the mark).
        /// </summary>
        private int ShownCount
        {
            get { return _words.Count > 0 && _words[_words.Count - 1].Text == DocumentIQ.PARAGRAPH_END.ToString() ? _words.Count - 1 : _words.Count; }
        }

        /// <summary>
        /// Number of characters of the words.
        /// </summary>
        public int CharCount
        {
            get { return _words.Sum(word => word.CharactersList.Count); }
        }

        /// <summary>
        /// Number of words proper (no spaces, punctuation or numbers).
        /// </summary>
        public int WordCountContent
        {
            get { return _words.Count(word => word.WordType == eWordType.Word); }
        }

        /// <summary>
        /// The weight of the words in a phrase (the sum of their WeightContent).
        /// </summary>
        public float WeightContent
        {
            get { return _words.Sum(word => word.WeightContent); }
        }

        /// <summary>
        /// The patterns of the non-blank words joined (e.g. "AN" for "Clause 5").
        /// </summary>
        public string PatternContent
        {
            get { return string.Concat(_words.Where(word => !string.IsNullOrWhiteSpace(word.Text)).Select(word => word.Pattern)); }
        }

        /// <summary>
        /// The words by normalized text.
        /// </summary>
        public Dictionary<string, Dictionary<WordIQ, WordIQ>> DictionaryWordsNormalized
        {
            get
            {
                var dictionary = new Dictionary<string, Dictionary<WordIQ, WordIQ>>();
                foreach (WordIQ word in _words)
                {
                    Dictionary<WordIQ, WordIQ> words;
                    if (!dictionary.TryGetValue(word.TextNormalized, out words))
                    {
                        words = new Dictionary<WordIQ, WordIQ>();
                        dictionary.Add(word.TextNormalized, words);
                    }
                    words[word] = word;
                }
                return dictionary;
            }
        }

        /// <summary>
        /// True when a word holds a symbol (a symbol character, or a character of a symbol font,
        /// which comes in the private use area); such groups are shown through TextExtended.
        /// </summary>
        public bool HasSymbols
        {
            get
            {
                return _words.Any(word => word.CharactersList.Any(character => character.CharacterType == eCharacterType.Symbol
                    || (character.Character >= '\uE000' && character.Character <= '\uF8FF')));
            }
        }

        /// <summary>
        /// The words shown as WordML runs, one run per change of formatting in each word.
        /// </summary>
        public string RunsWordML
        {
            get { return string.Concat(_words.Take(ShownCount).Select(word => word.RunsWordML)); }
        }

        /// <summary>
        /// Where the first word stands (null without words).
        /// </summary>
        public ParagraphIdIQ PositionStart
        {
            get { return FirstWord != null ? FirstWord.Position : null; }
        }

        /// <summary>
        /// Where the last word stands (null without words).
        /// </summary>
        public ParagraphIdIQ PositionEnd
        {
            get { return LastWord != null ? LastWord.Position : null; }
        }

        /// <summary>
        /// The paragraph Id of the first word (null without words).
        /// </summary>
        public string Position_Id
        {
            get { return FirstWord != null ? FirstWord.Position.Id : null; }
        }

        /// <summary>
        /// The paragraph Id of the last word (null without words).
        /// </summary>
        public string Position_Last_Id
        {
            get { return LastWord != null ? LastWord.Position.Id : null; }
        }

        /// <summary>
        /// The groups above this one in its result tree, nearest first.
        /// </summary>
        public List<GroupWordsIQ> ParentWords
        {
            get
            {
                var parents = new List<GroupWordsIQ>();
                for (GroupWordsIQ parent = Parent; parent != null; parent = parent.Parent)
                {
                    parents.Add(parent);
                }
                return parents;
            }
        }

        /// <summary>
        /// How the span start..end lies against the span otherStart..otherEnd.
        /// </summary>
        public static eGroupWordIntersection GetGroupWordIntersection(ParagraphIdIQ start, ParagraphIdIQ end, ParagraphIdIQ otherStart, ParagraphIdIQ otherEnd)
        {
            int startToOtherStart = ParagraphIdIQ.Compare(start, otherStart);
            int endToOtherEnd = ParagraphIdIQ.Compare(end, otherEnd);
            if (ParagraphIdIQ.Compare(end, otherStart) < 0 || ParagraphIdIQ.Compare(start, otherEnd) > 0)
            {
                return eGroupWordIntersection.None;
            }
            if (startToOtherStart == 0 && endToOtherEnd == 0)
            {
                return eGroupWordIntersection.Exact;
            }
            if (startToOtherStart >= 0 && endToOtherEnd <= 0)
            {
                return eGroupWordIntersection.Inner;
            }
            if (startToOtherStart < 0 && endToOtherEnd > 0)
            {
                return eGroupWordIntersection.OuterLeftAndRight;
            }
            if (startToOtherStart <= 0 && endToOtherEnd >= 0)
            {
                return eGroupWordIntersection.Outer;
            }
            return startToOtherStart < 0 ? eGroupWordIntersection.OuterLeft : eGroupWordIntersection.OuterRight;
        }

        /// <summary>
        /// True when every word proper matches the italic, bold, underline and style of the description.
        /// </summary>
        public static bool CheckIfMatchItalicBoldUnderlineStyleNameHiddenFontColorFontHighlight(DescriptionIQ descriptionIQ, GroupWordsIQ groupWordsIQ)
        {
            return CheckIfMatchItalicBoldUnderlineStyleNameHiddenFontColorFontHighlight(descriptionIQ, groupWordsIQ.Words);
        }

        public static bool CheckIfMatchItalicBoldUnderlineStyleNameHiddenFontColorFontHighlight(DescriptionIQ descriptionIQ, List<WordIQ> words)
        {
            return words.Count > 0 && words.Where(word => word.WordType == eWordType.Word)
                .All(word => WordIQ.CheckIfMatchItalicBoldUnderlineStyleName(descriptionIQ, word));
        }

        private string TranslatedTextFromWords()
        {
            string text = TextFromWords;
            if (CharacterTranslation == null || CharacterTranslation.Count == 0)
            {
                return text;
            }
            var translated = new StringBuilder();
            foreach (char character in text)
            {
                // A map row is the character (T0) with the rest of its row (T1: the plain text).
                object replacement = CharacterTranslation[character.ToString()];
                var row = replacement as string[];
                translated.Append(row != null ? (row.Length > 0 ? row[0] : string.Empty) : (replacement != null ? replacement.ToString() : character.ToString()));
            }
            return translated.ToString();
        }

        private static string GetGap(WordIQ word, WordIQ nextWord)
        {
            var gap = new StringBuilder();
            for (WordIQ between = word.NextWord; between != nextWord; between = between.NextWord)
            {
                if (between == null || between.Order > nextWord.Order || !string.IsNullOrWhiteSpace(between.Text))
                {
                    return string.Empty;
                }
                gap.Append(between.Text);
            }
            return gap.ToString();
        }

        private static bool IsPunctuation(WordIQ word)
        {
            return !string.IsNullOrEmpty(word.Text) && word.Text.All(char.IsPunctuation);
        }
    }
}
