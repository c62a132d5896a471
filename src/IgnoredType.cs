/*
 * Lists four kinds of ignoring; DocumentIgnored has value zero, so it is the default.
 */
namespace Symenex.Filters
{
    public enum IgnoredType
    {
        DocumentIgnored,
        UserIgnored,
        ExcludeIgnored,
        IncludeAll
    }   
}
