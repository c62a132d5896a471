namespace Symenex.IQ.Build
{
    /// <summary>
    /// What a description marks. The callers name one kind by several names: those that share a
    /// value below are synonyms (the descriptions of defined terms, the descriptions of a
    /// definitions section, the descriptions of definitions written in lower case).
    /// </summary>
    public enum eDescriptionType
    {
        /// <summary>A defined term (a quoted term before "means", a bold term, a table row...).</summary>
        DefinedTerm = 0,
        DefinedTerms = DefinedTerm,
        ClientProvided = DefinedTerm,
        Definition = DefinedTerm,
        Global = DefinedTerm,
        MainDefinition = DefinedTerm,
        Markers = DefinedTerm,
        TOC = DefinedTerm,
        Term = DefinedTerm,
        Terms = DefinedTerm,
        TermsDefined = DefinedTerm,

        /// <summary>A definitions section, found by its heading.</summary>
        DefinitionTerm = 1,

        /// <summary>A defined term written in lower case.</summary>
        TermDefinitions = 2,
        TERMS_DEFINITIONS_UNCAPITALIZED = TermDefinitions,

        /// <summary>Kinds of linked documents' descriptions; the product data has none.</summary>
        AcronimDefinition = 3,
        Property = 4,
        Table = 5,
        TermType = 6,
        Text = 7,

        /// <summary>Words the user marked as incomplete items; the product data has none.</summary>
        IgnoredWords = 8,
    }
}
