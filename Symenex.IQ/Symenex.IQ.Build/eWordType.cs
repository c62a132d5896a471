namespace Symenex.IQ.Build
{
    /// <summary>
    /// The type of a word. A word gets one of the first values; the others are names the filters
    /// use for the same types (for example ASpace, SPACE and WordTypeEmptySpace all mean Space, and
    /// Content, Alpha and WordTypeTexto all mean Word). NoContentNoNumbers is a space (counted in
    /// the text of a run of words) and NoContent a punctuation mark (left out of it).
    /// </summary>
    public enum eWordType
    {
        /// <summary>No type.</summary>
        None = 0,
        /// <summary>Letters, possibly with digits or inner dots: "Seller", "U.S", "5A".</summary>
        Word = 1,
        /// <summary>Digits, possibly with inner separators: "12", "1.2", "12/2019", "12345-6789".</summary>
        Number = 2,
        /// <summary>A run of spaces (non-breaking ones included).</summary>
        Space = 3,
        /// <summary>One punctuation mark: . , ; : ! ? quotes, brackets, slash...</summary>
        Punctuation = 4,
        /// <summary>A hyphen or dash.</summary>
        Hyphen = 5,
        /// <summary>A symbol: currency, math and other signs.</summary>
        Symbol = 6,
        /// <summary>A tab.</summary>
        Tab = 7,
        /// <summary>A paragraph end, a line break or another control character.</summary>
        LineBreak = 8,
        /// <summary>Ideographic (double byte) text.</summary>
        DoubleByteWord = 9,
        /// <summary>Not given to words by the document; kept for the filters that test it.</summary>
        ExcludeAlphaNumeric = 10,
        /// <summary>Not given to words by the document; kept for the filters that test it.</summary>
        Keyword = 11,
        /// <summary>Not given to words by the document; kept for the filters that test it.</summary>
        Text = 12,

        WORD = Word,
        Alpha = Word,
        Alphabetical = Word,
        AlphaNumeric = Word,
        WordTypeTexto = Word,
        Content = Word,
        AContent = Word,
        ACapitalized = Word,
        Numeral = Number,
        Numeric = Number,
        WordTypeNumber = Number,
        Numbering = Number,
        SPACE = Space,
        ASpace = Space,
        SPACE_MINIMUM = Space,
        WordTypeEmptySpace = Space,
        WordTypeEmptySpaceAdditional = Space,
        NoContentNoNumbers = Space,
        APunctuation = Punctuation,
        WordTypePunctuation = Punctuation,
        Parenthesis = Punctuation,
        Limiter = Punctuation,
        NoContent = Punctuation,
        WordTypeOtherSymbol = Symbol,
        Control = LineBreak,
    }
}
