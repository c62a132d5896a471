using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// A word of a sentence: a run of letters or digits, a run of spaces, or one punctuation mark,
    /// symbol, tab or control character. Words are chained through the whole document (NextWord,
    /// PreviousWord), through their paragraph (NextParagraphWord...) and through their sentence
    /// (NextSentenceWord...).
    /// </summary>
    public partial class WordIQ
    {
        internal static readonly Regex RomanNumeral = new Regex("^(x{0,3})(ix|iv|v?i{0,3})$|^(X{0,3})(IX|IV|V?I{0,3})$", RegexOptions.Compiled);
        private static readonly Regex NumberingLabel = new Regex("^([0-9]+|[A-Za-z])$", RegexOptions.Compiled);
        private static readonly Regex ReferenceLabel = new Regex("^(A?N+(\\.N+)+\\.?|N+A{1,2}|A{1,2}N+(\\.N+)*)$", RegexOptions.Compiled);

        /// <summary>
        /// Abbreviations that a full stop may follow without ending the sentence.
        /// </summary>
        internal static readonly HashSet<string> KnownAbbreviations = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Mr", "Mrs", "Ms", "Dr", "Prof", "Messrs", "St", "No", "Nos", "Art", "Arts", "Sec", "Secs", "Cl", "Para", "Paras",
            "Sch", "Reg", "Regs", "Pt", "vs", "cf", "approx", "Inc", "Corp", "Co", "Ltd", "Jr", "Sr"
        };

        internal WordIQ(SentenceIQ sentence, string text, eWordType wordType, int wordIndex, int order)
        {
            Sentence = sentence;
            Text = text;
            TextNormalized = text.ToLowerInvariant();
            WordType = wordType;
            Order = order;
            Position = sentence.Position.CopyForPart();
            Position.WordIndex = wordIndex;
            Position.WordPosition = Position;
            CharactersList = new List<CharacterIQ>();
            for (int i = 0; i < text.Length; i++)
            {
                CharactersList.Add(new CharacterIQ(this, text[i], i));
            }
            Pattern = GetPattern(false);
            PatternCapitalized = GetPattern(true);
            SetCase();
        }

        /// <summary>
        /// Raised by RunReleaseFromResultsTermsInstance: the word is no longer an instance of a
        /// term, so the groups holding it as one let it go.
        /// </summary>
        public event EventHandler ReleasedFromResultsTermsInstance;

        public string Text { get; private set; }

        /// <summary>
        /// The text in lower case.
        /// </summary>
        public string TextNormalized { get; private set; }

        public eWordType WordType { get; private set; }

        public ParagraphIdIQ Position { get; private set; }

        public SentenceIQ Sentence { get; private set; }

        public ParagraphIQ Paragraph
        {
            get { return Sentence.Paragraph; }
        }

        /// <summary>
        /// The place of the word among all words of the document, from 0.
        /// </summary>
        internal int Order { get; private set; }

        public WordIQ NextWord { get; internal set; }

        public WordIQ PreviousWord { get; internal set; }

        public WordIQ NextSentenceWord { get; internal set; }

        public WordIQ PreviousSentenceWord { get; internal set; }

        public WordIQ NextParagraphWord { get; internal set; }

        public WordIQ PreviousParagraphWord { get; internal set; }

        public List<CharacterIQ> CharactersList { get; private set; }

        public CharacterIQ FirstCharacter
        {
            get { return CharactersList[0]; }
        }

        public CharacterIQ LastCharacter
        {
            get { return CharactersList[CharactersList.Count - 1]; }
        }

        public int Length
        {
            get { return Text.Length; }
        }

        /// <summary>
        /// An upper case first letter and no other upper case letter: "Seller", "A".
        /// </summary>
        public bool Capitalized { get; private set; }

        /// <summary>
        /// An upper case first letter, other upper case letters, and lower case ones: "McDonald".
        /// </summary>
        public bool CapitalizedMixed { get; private set; }

        /// <summary>
        /// Two letters or more, all upper case: "LLC", "5AB".
        /// </summary>
        public bool Uppercase { get; private set; }

        /// <summary>
        /// Digits only, with their inner separators: "12", "1.2", "12/2019".
        /// </summary>
        public bool Numeric
        {
            get { return WordType == eWordType.Number; }
        }

        /// <summary>
        /// Starts with an upper case letter and has inner full stops ("U.S", "P.O") or is a known
        /// abbreviation ("Mr", "Ltd").
        /// </summary>
        public bool Abbreviation
        {
            get { return WordType == eWordType.Word && char.IsUpper(Text[0]) && (Text.IndexOf('.') > 0 || KnownAbbreviations.Contains(Text)); }
        }

        /// <summary>
        /// The shape of the text: N for a digit, A for a letter, other characters as they are.
        /// </summary>
        public string Pattern { get; private set; }

        /// <summary>
        /// The shape of the text with case: N for a digit, A for an upper case letter, a for a
        /// lower case one, other characters as they are ("NNNNN-NNNN", "NAA").
        /// </summary>
        public string PatternCapitalized { get; private set; }

        /// <summary>
        /// Part of a numbering label typed in the text, such as "1.", "(a)" or "iv)".
        /// </summary>
        public bool NumberingPattern { get; internal set; }

        /// <summary>
        /// Could be a numbering label: a number, a single letter or a roman numeral.
        /// </summary>
        public bool NumberingCandidate
        {
            get { return WordType != eWordType.Space && (NumberingLabel.IsMatch(Text) || RomanNumeral.IsMatch(Text)); }
        }

        /// <summary>
        /// Has the shape of a clause reference: "5.1", "12.3.4", "5A", "S12".
        /// </summary>
        public bool ReferencePattern
        {
            get { return ReferenceLabel.IsMatch(Pattern); }
        }

        public bool Bold
        {
            get { return CharactersList.All(c => c.Bold); }
        }

        public bool Italic
        {
            get { return CharactersList.All(c => c.Italic); }
        }

        public bool Underline
        {
            get { return CharactersList.All(c => c.Underline); }
        }

        public bool Hidden
        {
            get { return CharactersList.All(c => c.Hidden); }
        }

        public string FontColor
        {
            get { return CharactersList[0].FontColor; }
        }

        public string FontHighlight
        {
            get { return CharactersList[0].FontHighlight; }
        }

        /// <summary>
        /// The style name of the word's paragraph.
        /// </summary>
        public string StyleName
        {
            get { return Paragraph.StyleName; }
        }

        /// <summary>
        /// Set while definitions are located, on the words of a definition.
        /// </summary>
        public bool PartOfDefinition { get; set; }

        /// <summary>
        /// The hash of the term pattern whose definition holds the word.
        /// </summary>
        public int DefinitionHash { get; set; }

        /// <summary>
        /// The weight of the word in a phrase: its length for words and numbers, 0 otherwise.
        /// </summary>
        public float WeightContent
        {
            get { return WordType == eWordType.Word || WordType == eWordType.Number || WordType == eWordType.DoubleByteWord ? Length : 0; }
        }

        /// <summary>
        /// The word as WordML runs: one run per change of formatting.
        /// </summary>
        public string RunsWordML
        {
            get
            {
                var builder = new StringBuilder();
                int start = 0;
                for (int i = 1; i <= CharactersList.Count; i++)
                {
                    if (i == CharactersList.Count || !SameFormatting(CharactersList[i], CharactersList[start]))
                    {
                        builder.Append(TextExtendedIQ.GetRunWordML(Text.Substring(start, i - start), CharactersList[start].Bold, CharactersList[start].Italic, CharactersList[start].Underline));
                        start = i;
                    }
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// The word is part of a term instance in the results; set by the group that holds it as
        /// one.
        /// </summary>
        public bool Instance { get; set; }

        public bool IsFirstCharUpper
        {
            get { return char.IsUpper(Text[0]); }
        }

        /// <summary>
        /// Tells the groups that hold the word as a term instance to let it go.
        /// </summary>
        public void RunReleaseFromResultsTermsInstance()
        {
            var handler = ReleasedFromResultsTermsInstance;
            Instance = false;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Forgets the groups that asked to be told when the word is released.
        /// </summary>
        public void Unsubscribe_ReleaseFromResultsTerm()
        {
            ReleasedFromResultsTermsInstance = null;
            Instance = false;
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// The filters key words by hash code; the place of the word in the document gives each
        /// word of a document its own.
        /// </summary>
        public override int GetHashCode()
        {
            return Order;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        private static bool SameFormatting(CharacterIQ a, CharacterIQ b)
        {
            return a.Bold == b.Bold && a.Italic == b.Italic && a.Underline == b.Underline;
        }

        private string GetPattern(bool withCase)
        {
            var builder = new StringBuilder(Text.Length);
            foreach (char c in Text)
            {
                if (char.IsDigit(c))
                {
                    builder.Append('N');
                }
                else if (char.IsLetter(c))
                {
                    builder.Append(!withCase || char.IsUpper(c) ? 'A' : 'a');
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        private void SetCase()
        {
            List<char> letters = Text.Where(char.IsLetter).ToList();
            if (letters.Count == 0 || WordType != eWordType.Word)
            {
                return;
            }
            bool firstUpper = char.IsUpper(Text[0]);
            int upper = letters.Count(char.IsUpper);
            Uppercase = letters.Count > 1 && upper == letters.Count;
            Capitalized = firstUpper && upper == 1;
            CapitalizedMixed = firstUpper && upper > 1 && !Uppercase;
        }
    }
}
