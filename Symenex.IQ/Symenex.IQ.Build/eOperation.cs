/*
 * Two members: DISPOSE is 0 and so the default; Disposed is 1.
 */
namespace Symenex.IQ.Build
{
    public enum eOperation
    {
        DISPOSE,
        Disposed,
    }
}
