using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// A place in the document: the paragraph (its Id and index), and below it the sentence, word
    /// and character when the place is one of those. Paragraphs, sentences, words and characters
    /// each carry one as their Position. Positioned copies (CopyWithDetail, PositionInParagraph)
    /// mark one occurrence of a text in a paragraph and are kept with ignored items.
    /// </summary>
    public partial class ParagraphIdIQ
    {
        private const char ENTRY_SEPARATOR = ';';
        private const char FIELD_SEPARATOR = ',';

        /// <summary>
        /// How saved positioned ids are matched with live ones.
        /// </summary>
        public enum eMatchOption
        {
            /// <summary>Same paragraph Id and same position in the paragraph.</summary>
            ParagraphIdToListOfParagraphIds,
            /// <summary>Same paragraph Id, same position in the paragraph and same text.</summary>
            MatchOnAllDetails,
        }

        public ParagraphIdIQ()
        {
            SentenceIndex = -1;
            WordIndex = -1;
            CharacterIndex = -1;
            Detail = string.Empty;
        }

        /// <summary>
        /// The Id of the paragraph; every place in the paragraph has the paragraph's Id.
        /// </summary>
        public string Id { get; set; }

        public StoryType StoryType { get; set; }

        /// <summary>
        /// The index of the paragraph among all paragraphs of the document, from 0.
        /// </summary>
        public int ParagraphIndex { get; set; }

        /// <summary>
        /// The index of the sentence in its paragraph, from 0; -1 for a paragraph.
        /// </summary>
        public int SentenceIndex { get; set; }

        /// <summary>
        /// The index of the word in its sentence, from 0; -1 above word level.
        /// </summary>
        public int WordIndex { get; set; }

        /// <summary>
        /// The index of the character in its word, from 0; -1 above character level.
        /// </summary>
        public int CharacterIndex { get; set; }

        /// <summary>
        /// The key of the paragraph in the paragraph dictionaries (exclusions, definitions...).
        /// </summary>
        public int ParagraphPositionHash
        {
            get { return ParagraphIndex; }
        }

        /// <summary>
        /// The position of the paragraph a floating paragraph is anchored to; null for paragraphs
        /// in the flow of their story.
        /// </summary>
        public ParagraphIdIQ AnchorPosition { get; set; }

        public ParagraphIdIQ ParagraphPosition { get; set; }

        public ParagraphIdIQ SentencePosition { get; set; }

        public ParagraphIdIQ WordPosition { get; set; }

        /// <summary>
        /// For a positioned copy: which occurrence in the paragraph it is, from 0.
        /// </summary>
        public int PositionInParagraph { get; set; }

        /// <summary>
        /// For a positioned copy: a hash of the text of the occurrence.
        /// </summary>
        public string Detail { get; set; }

        /// <summary>
        /// A copy of this position, for a part inside it (a sentence, word or character) to set its
        /// own index on.
        /// </summary>
        internal ParagraphIdIQ CopyForPart()
        {
            return (ParagraphIdIQ)MemberwiseClone();
        }

        /// <summary>
        /// A copy of this paragraph id that carries the text of group as detail.
        /// </summary>
        public ParagraphIdIQ CopyWithDetail(GroupWordsIQ group)
        {
            var copy = (ParagraphIdIQ)MemberwiseClone();
            copy.Detail = DocumentIQ.Hash(string.Concat(group.Words.Select(w => w.Text)).Trim());
            copy.PositionInParagraph = 0;
            return copy;
        }

        /// <summary>
        /// Serializes the positioned id of termToIgnore: its paragraph, its text and how many of
        /// instances (sorted by position) come before it in that paragraph.
        /// </summary>
        public static string GetParagraphIdIQPositionedSerialized(List<GroupWordsIQ> instances, GroupWordsIQ termToIgnore)
        {
            WordIQ first = termToIgnore.FirstWord;
            ParagraphIQ paragraph = first.Sentence.Paragraph;
            int position = instances.Count(i => i != termToIgnore && i.FirstWord != null && i.FirstWord.Sentence.Paragraph == paragraph
                                                && i.FirstWord.Order < first.Order);
            ParagraphIdIQ id = paragraph.ParagraphId.CopyWithDetail(termToIgnore);
            id.PositionInParagraph = position;
            return Serialize(new List<ParagraphIdIQ> { id });
        }

        /// <summary>
        /// Reads back what GetParagraphIdIQPositionedSerialized wrote.
        /// </summary>
        public static List<ParagraphIdIQ> GetParagraphIdIQPositioned(string serialized)
        {
            var result = new List<ParagraphIdIQ>();
            foreach (string entry in (serialized ?? string.Empty).Split(new[] { ENTRY_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split(FIELD_SEPARATOR);
                if (fields.Length < 5)
                {
                    continue;
                }
                result.Add(new ParagraphIdIQ
                {
                    Id = fields[0],
                    StoryType = (StoryType)Enum.Parse(typeof(StoryType), fields[1]),
                    ParagraphIndex = int.Parse(fields[2], CultureInfo.InvariantCulture),
                    PositionInParagraph = int.Parse(fields[3], CultureInfo.InvariantCulture),
                    Detail = fields[4]
                });
            }
            return result;
        }

        private static string Serialize(IEnumerable<ParagraphIdIQ> ids)
        {
            var builder = new StringBuilder();
            foreach (ParagraphIdIQ id in ids)
            {
                builder.Append(string.Join(FIELD_SEPARATOR.ToString(), id.Id, id.StoryType, id.ParagraphIndex.ToString(CultureInfo.InvariantCulture),
                                           id.PositionInParagraph.ToString(CultureInfo.InvariantCulture), id.Detail));
                builder.Append(ENTRY_SEPARATOR);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Looks for a saved id among the live ids; position is the index of the first live id
        /// that matches, -1 when none does.
        /// </summary>
        public static bool ValidateObject(List<ParagraphIdIQ> live, List<ParagraphIdIQ> saved, eMatchOption matchOption, out int position)
        {
            foreach (ParagraphIdIQ savedId in saved)
            {
                for (int i = 0; i < live.Count; i++)
                {
                    if (live[i].Id == savedId.Id && live[i].PositionInParagraph == savedId.PositionInParagraph
                        && (matchOption != eMatchOption.MatchOnAllDetails || live[i].Detail == savedId.Detail))
                    {
                        position = i;
                        return true;
                    }
                }
            }
            position = -1;
            return false;
        }

        /// <summary>
        /// Orders places in the document: by paragraph, then sentence, word and character.
        /// </summary>
        public static int Compare(ParagraphIdIQ a, ParagraphIdIQ b)
        {
            int result = a.ParagraphIndex.CompareTo(b.ParagraphIndex);
            if (result == 0)
            {
                result = a.SentenceIndex.CompareTo(b.SentenceIndex);
            }
            if (result == 0)
            {
                result = a.WordIndex.CompareTo(b.WordIndex);
            }
            return result != 0 ? result : a.CharacterIndex.CompareTo(b.CharacterIndex);
        }

        public static bool operator <(ParagraphIdIQ a, ParagraphIdIQ b)
        {
            return Compare(a, b) < 0;
        }

        public static bool operator >(ParagraphIdIQ a, ParagraphIdIQ b)
        {
            return Compare(a, b) > 0;
        }

        public override string ToString()
        {
            var builder = new StringBuilder("P" + ParagraphIndex);
            if (SentenceIndex >= 0)
            {
                builder.Append(" S" + SentenceIndex);
            }
            if (WordIndex >= 0)
            {
                builder.Append(" W" + WordIndex);
            }
            if (CharacterIndex >= 0)
            {
                builder.Append(" C" + CharacterIndex);
            }
            return builder.ToString();
        }
    }
}
