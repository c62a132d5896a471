namespace Symenex.IQ.Build
{
    /// <summary>
    /// Where a description finds its terms: in running text (by prefix and suffix) or in a
    /// table column. Values shared below are synonyms used by different callers.
    /// </summary>
    public enum eDescriptionSubType
    {
        Terms = 0,
        Term = Terms,
        DescriptionSubTypeWordsLocatedInSentence = Terms,

        Table = 1,
        Tables = Table,
        TO = Table,
        DescriptionSubTypeWordsLocatedInTable = Table,

        None = 2,
    }
}
