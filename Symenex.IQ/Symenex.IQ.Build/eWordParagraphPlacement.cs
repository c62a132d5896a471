/*
 * Anywhere is 0, so an unset placement reads as Anywhere; CheckAll is 1.
 */
namespace Symenex.IQ.Build
{
    public enum eWordParagraphPlacement
    {
        Anywhere,
        CheckAll,
    }
}
