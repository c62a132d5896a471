/*
 * If_Does_Not_Match is 0 and so the default; If_Matches is 1.
 */
namespace Symenex.IQ.Build
{
    public enum eSideFilterRegexesCondition
    {
        If_Does_Not_Match,
        If_Matches,
    }
}
