/*
 * Anywhere is 0, so an unset position reads as Anywhere; CheckAll is 1.
 */
namespace Symenex.IQ.Build
{
    public enum eWordSentencePosition
    {
        Anywhere,
        CheckAll,
    }
}
