using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Symenex.IQ.Build.Numbering;
using WordDocument = Microsoft.Office.Interop.Word.Document;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// The document model: the paragraphs of a Word document split into sentences, words and
    /// characters, with the dictionaries and the numbering engine the filters work with.
    /// </summary>
    public partial class DocumentIQ
    {
        public const char SPACE = ' ';
        public const char SPACE_NONBREAKING = '\u00A0';
        public const char HYPHEN = '-';
        /// <summary>The non-breaking hyphen.</summary>
        public const char HYPHEN_H = '\u2011';
        public const char PARAGRAPH_END = '\r';
        /// <summary>The manual line break, as Word keeps it in text.</summary>
        public const char LINE_BRAKE = '\v';
        public const char TAB = '\t';
        public const char LEFT_TO_RIGHT_MARK = '\u200E';
        public const char COMA = ',';
        public const char OPEN_PARENTHESIS = '(';
        public const char CLOSE_PARENTHESIS = ')';
        /// <summary>The straight double quote.</summary>
        public const char QUOTE = '"';
        /// <summary>The right single quote (typographic apostrophe), closing a left single quote.</summary>
        public const char QUOTE_H = '\u2019';
        public const char QUOTE_DBL_OPEN = '\u201C';
        public const char QUOTE_DBL_CLOSE = '\u201D';
        /// <summary>The opening guillemet.</summary>
        public const char QUOTE_DBL_Q_OPEN = '\u00AB';
        /// <summary>The closing guillemet.</summary>
        public const char QUOTE_DBL_Q_CLOSE = '\u00BB';
        public const char CENT = '\u00A2';
        public const char EURO = '\u20AC';
        public const char PUND = '\u00A3';
        public const char USDOLLAR = '$';
        public const char YEN = '\u00A5';

        /// <summary>
        /// Company abbreviations as they are written ("Acme, Inc."), without the final full stop.
        /// </summary>
        public static readonly Dictionary<string, string> AbbreviationsCompany = new[]
        {
            "Inc", "INC", "Incorporated", "Corp", "CORP", "Corporation", "Co", "CO", "Ltd", "LTD", "Limited", "LIMITED",
            "LLC", "L.L.C", "LLP", "L.L.P", "LP", "L.P", "PLC", "plc", "Plc", "GmbH", "AG", "SA", "S.A", "SAS", "SARL",
            "BV", "B.V", "NV", "N.V", "Pty", "PTY", "SpA", "S.p.A", "KG", "AB", "Oy", "ULC"
        }.ToDictionary(a => a, a => a);

        private NumberingEngine _numberingEngine;

        /// <summary>
        /// Reads every paragraph of the Word document.
        /// </summary>
        public DocumentIQ(WordDocument wordDocument)
        {
            WordDocument = wordDocument;
            StoriesParagraphsAll = new List<ParagraphIQ>();
            DictionaryWords = new Dictionary<string, Dictionary<WordIQ, WordIQ>>();
            DictionaryWordsNormalized = new Dictionary<string, Dictionary<WordIQ, WordIQ>>();
            DictionaryParagraphId = new Dictionary<string, ParagraphIQ>();
            var builder = new DocumentBuilder(this);
            foreach (Microsoft.Office.Interop.Word.Paragraph paragraph in wordDocument.Paragraphs)
            {
                builder.Add(paragraph);
            }
            StoriesParagraphs = new Dictionary<StoryType, List<ParagraphIQ>>
            {
                { StoryType.MainStory, StoriesParagraphsAll },
                { StoryType.Paragraphs, StoriesParagraphsAll },
                { StoryType.FootNoteStory, new List<ParagraphIQ>() },
                { StoryType.EndNoteStory, new List<ParagraphIQ>() }
            };
        }

        /// <summary>
        /// All paragraphs of all stories, in order.
        /// </summary>
        public List<ParagraphIQ> StoriesParagraphsAll { get; private set; }

        /// <summary>
        /// The paragraphs of each story; StoryType.Paragraphs holds them all.
        /// </summary>
        public Dictionary<StoryType, List<ParagraphIQ>> StoriesParagraphs { get; private set; }

        /// <summary>
        /// Every word of the document by its text.
        /// </summary>
        public Dictionary<string, Dictionary<WordIQ, WordIQ>> DictionaryWords { get; private set; }

        /// <summary>
        /// Every word of the document by its text in lower case.
        /// </summary>
        public Dictionary<string, Dictionary<WordIQ, WordIQ>> DictionaryWordsNormalized { get; private set; }

        /// <summary>
        /// The paragraphs by their Id.
        /// </summary>
        public Dictionary<string, ParagraphIQ> DictionaryParagraphId { get; private set; }

        public NumberingEngine NumberingEngine
        {
            get { return _numberingEngine ?? (_numberingEngine = new NumberingEngine(this)); }
        }

        /// <summary>
        /// Raised by InformationRequest: a request to the host, such as reprocessing paragraphs.
        /// </summary>
        public event EventHandler<IQEventArgs> InformationRequested;

        /// <summary>
        /// Sends a request to the host (the paragraphs to reprocess are in e.AdditionalData).
        /// </summary>
        public void InformationRequest(IQEventArgs e)
        {
            var handler = InformationRequested;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public static void ClearDictionary(Dictionary<string, Dictionary<WordIQ, WordIQ>> dictionary)
        {
            foreach (Dictionary<WordIQ, WordIQ> words in dictionary.Values)
            {
                words.Clear();
            }
            dictionary.Clear();
        }

        /// <summary>
        /// A short hash of text that stays the same from run to run (FNV-1a).
        /// </summary>
        internal static string Hash(string text)
        {
            uint hash = 2166136261;
            foreach (char c in text)
            {
                hash = (hash ^ c) * 16777619;
            }
            return hash.ToString("x8", CultureInfo.InvariantCulture);
        }

        internal static void Index(Dictionary<string, Dictionary<WordIQ, WordIQ>> dictionary, string key, WordIQ word)
        {
            Dictionary<WordIQ, WordIQ> words;
            if (!dictionary.TryGetValue(key, out words))
            {
                words = new Dictionary<WordIQ, WordIQ>();
                dictionary.Add(key, words);
            }
            words[word] = word;
        }
    }
}
