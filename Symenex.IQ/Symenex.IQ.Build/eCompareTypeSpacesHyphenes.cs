/*
 * Eight options numbered implicitly 0 (CompareFullInstance, the default) to 7 (SPACE_HYPHEN_BOTH).
 */
namespace Symenex.IQ.Build
{
    public enum eCompareTypeSpacesHyphenes
    {
        CompareFullInstance,
        Default,
        Disable,
        IgnoreSpacesHyphenations,
        None,
        Normal,
        PreserveAll,
        SPACE_HYPHEN_BOTH,
    }
}
