/*
 * Fifteen scopes numbered implicitly 0 to 14 in declaration order; BLOCK is 0 and so the default,
 * and Text is 14.
 */
namespace Symenex.IQ.Build
{
    public enum eSideFilterRegexProcessingScope
    {
        BLOCK,
        DocumentRootScopeParagraph,
        EndOfPhraseIncludesCaps,
        EndOfPhraseNoCaps,
        EntirePhraseNoCaps,
        EntirePhraseNoCaps_NoWhite,
        EntirePhraseWithCaps,
        EntirePhraseWithCaps_NoWhite,
        FirstWord,
        LastWord,
        PreviousWords5,
        RightSurround,
        StartOfPhraseIncludesCaps,
        StartOfPhraseNOCaps,
        Text,
    }
}
