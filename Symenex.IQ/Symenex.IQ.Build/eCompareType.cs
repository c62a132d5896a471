/*
 * Names twelve comparison options, numbered implicitly in declaration order from CaseSensitive (0,
 * the default) to eCharacters_Including_FormattingAndSpaces (11).
 */
namespace Symenex.IQ.Build
{
    public enum eCompareType
    {
        CaseSensitive,
        CompareExact,
        CompletePhrase,
        DefaultKeyWordsMatch,
        Equal,
        IdSearch,
        IsCapitalized,
        MacthCase,
        Normal,
        Text,
        TextCaseDiacriticBasedOnDocumentProperties,
        eCharacters_Including_FormattingAndSpaces,
    }
}
