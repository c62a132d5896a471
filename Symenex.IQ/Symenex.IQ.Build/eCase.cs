/*
 * Declares three case options: All (0), UpperCase (1) and Uppercase (2), distinct values.
 */
namespace Symenex.IQ.Build
{
    public enum eCase
    {
        All,
        UpperCase,
        Uppercase,
    }
}
