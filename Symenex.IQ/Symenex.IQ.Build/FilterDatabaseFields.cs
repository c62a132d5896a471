namespace Symenex.IQ.Build
{
    /// <summary>
    /// Tags of the user's custom lists in the user data file.
    /// </summary>
    public partial class FilterDatabaseFields
    {
        public const string IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST = "IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST";
        public const string IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST = "IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST";
    }
}
