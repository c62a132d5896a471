using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// The table cell a paragraph sits in.
    /// </summary>
    public class TableCellIQ
    {
        /// <summary>
        /// Tells the tables of the document apart.
        /// </summary>
        public string TableId { get; set; }

        public int Row { get; set; }

        public int Column { get; set; }

        /// <summary>
        /// The row repeats as the table's header row.
        /// </summary>
        public bool HeaderRow { get; set; }

        /// <summary>
        /// The paragraph is only the end mark of a cell or row, not text of its own.
        /// </summary>
        public bool ControlCharacter { get; set; }
    }

    /// <summary>
    /// A paragraph of the document: its sentences and words, its style, its table cell and its
    /// numbering.
    /// </summary>
    public partial class ParagraphIQ : IDisposable
    {
        internal ParagraphIQ(DocumentIQ document, string id, StoryType storyType, int paragraphIndex)
        {
            Document = document;
            Sentences = new List<SentenceIQ>();
            WordsAll = new List<WordIQ>();
            Position = new ParagraphIdIQ { Id = id, StoryType = storyType, ParagraphIndex = paragraphIndex };
            Position.ParagraphPosition = Position;
        }

        /// <summary>
        /// Raised when the paragraph is disposed.
        /// </summary>
        public event EventHandler<IQEventArgsPosition> OnDispose;

        /// <summary>
        /// Raised when the paragraph is to be processed again.
        /// </summary>
        public event EventHandler<IQEventArgsPosition> Restarted;

        public DocumentIQ Document { get; private set; }

        public ParagraphIdIQ Position { get; private set; }

        /// <summary>
        /// The paragraph's id: its Position.
        /// </summary>
        public ParagraphIdIQ ParagraphId
        {
            get { return Position; }
        }

        /// <summary>
        /// The text without the paragraph end.
        /// </summary>
        public string Text { get; internal set; }

        public string StyleName { get; internal set; }

        public List<SentenceIQ> Sentences { get; private set; }

        public SentenceIQ FirstSentence
        {
            get { return Sentences.FirstOrDefault(); }
        }

        /// <summary>
        /// All words of the paragraph, the paragraph end last.
        /// </summary>
        public List<WordIQ> WordsAll { get; private set; }

        public ParagraphIQ NextParagraph { get; internal set; }

        public ParagraphIQ PreviousParagraph { get; internal set; }

        public bool InsideTable
        {
            get { return TableCell != null; }
        }

        public TableCellIQ TableCell { get; internal set; }

        /// <summary>
        /// Word list numbering: the numbering instance and level, null without list numbering.
        /// </summary>
        public int? NumId { get; internal set; }

        public int? Ilvl { get; internal set; }

        /// <summary>
        /// The list label Word shows before the paragraph; empty without list numbering.
        /// </summary>
        public string ListString { get; internal set; }

        /// <summary>
        /// The left indent in twips.
        /// </summary>
        public int Indent { get; internal set; }

        /// <summary>
        /// The paragraph starts with a numbering label typed in its text.
        /// </summary>
        public bool NumberingPattern
        {
            get
            {
                WordIQ first = WordsAll.FirstOrDefault(w => w.WordType != eWordType.Space && w.WordType != eWordType.Tab);
                return first != null && first.NumberingPattern;
            }
        }

        /// <summary>
        /// The number of words and numbers.
        /// </summary>
        public int WordCountContent
        {
            get { return WordsAll.Count(w => w.WeightContent > 0); }
        }

        public float WeightContent
        {
            get { return WordsAll.Sum(w => w.WeightContent); }
        }

        /// <summary>
        /// Every word of two letters or more is upper case, as in a heading.
        /// </summary>
        public bool Uppercase
        {
            get
            {
                List<WordIQ> words = WordsAll.Where(w => w.WordType == eWordType.Word && w.Text.Count(char.IsLetter) > 1).ToList();
                return words.Count > 0 && words.All(w => w.Uppercase);
            }
        }

        public void RaiseRestarted()
        {
            var handler = Restarted;
            if (handler != null)
            {
                handler(this, new IQEventArgsPosition());
            }
        }

        public void Dispose()
        {
            var handler = OnDispose;
            if (handler != null)
            {
                handler(this, new IQEventArgsPosition());
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
