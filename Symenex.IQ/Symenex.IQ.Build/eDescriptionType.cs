namespace Symenex.IQ.Build
{
    public enum eDescriptionType
    {
        AcronimDefinition,
        ClientProvided,
        DefinedTerm,
        DefinedTerms,
        Definition,
        DefinitionTerm,
        Global,
        IgnoredWords,
        MainDefinition,
        Markers,
        Property,
        TERMS_DEFINITIONS_UNCAPITALIZED,
        TOC,
        Table,
        Term,
        TermDefinitions,
        TermType,
        Terms,
        TermsDefined,
        Text,
    }
}
