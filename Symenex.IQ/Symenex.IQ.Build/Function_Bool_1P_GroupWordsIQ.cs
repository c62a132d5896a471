/*
 * Declares a delegate type for a true-or-false test on one group of words.
 */
namespace Symenex.IQ.Build
{
    public delegate bool Function_Bool_1P_GroupWordsIQ(GroupWordsIQ groupWordsIQ);
}
