using System.Collections.Generic;
using System.Linq;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// A sentence of a paragraph. It ends after its closing full stop, question or exclamation
    /// mark (and the quotes or brackets right after it); the spaces that follow start the next
    /// sentence. The last sentence of a paragraph holds the paragraph end.
    /// </summary>
    public partial class SentenceIQ
    {
        private List<CharacterIQ> _charactersList;

        internal SentenceIQ(ParagraphIQ paragraph, int sentenceIndex)
        {
            Paragraph = paragraph;
            Words = new List<WordIQ>();
            Position = paragraph.Position.CopyForPart();
            Position.SentenceIndex = sentenceIndex;
            Position.SentencePosition = Position;
        }

        public ParagraphIQ Paragraph { get; private set; }

        public List<WordIQ> Words { get; private set; }

        public ParagraphIdIQ Position { get; private set; }

        /// <summary>
        /// The characters of the words, taken once the sentence is complete.
        /// </summary>
        public List<CharacterIQ> CharactersList
        {
            get { return _charactersList ?? (_charactersList = Words.SelectMany(w => w.CharactersList).ToList()); }
        }

        public string Text
        {
            get { return string.Concat(Words.Select(w => w.Text)); }
        }

        /// <summary>
        /// The sentence is written as a title: its first word and its words of more than three
        /// letters are capitalized, mixed or upper case.
        /// </summary>
        public bool CapitalizedOrCapitalizedMixedOrUppercase
        {
            get
            {
                List<WordIQ> words = Words.Where(w => w.WordType == eWordType.Word && !w.NumberingPattern).ToList();
                return words.Count > 0
                       && words.Where((w, i) => i == 0 || w.Length > 3).All(w => w.Capitalized || w.CapitalizedMixed || w.Uppercase);
            }
        }

        /// <summary>
        /// Every word of two letters or more is upper case.
        /// </summary>
        public bool Uppercase
        {
            get
            {
                List<WordIQ> words = Words.Where(w => w.WordType == eWordType.Word && w.Text.Count(char.IsLetter) > 1).ToList();
                return words.Count > 0 && words.All(w => w.Uppercase);
            }
        }

        /// <summary>
        /// The number of words and numbers that are not part of a numbering label.
        /// </summary>
        public int WordCountContentNotNumbering()
        {
            return Words.Count(w => (w.WordType == eWordType.Word || w.WordType == eWordType.Number || w.WordType == eWordType.DoubleByteWord) && !w.NumberingPattern);
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
