namespace Symenex.IQ.Build
{
    public enum eDescriptionSubType
    {
        DescriptionSubTypeWordsLocatedInSentence,
        DescriptionSubTypeWordsLocatedInTable,
        None,
        TO,
        Table,
        Tables,
        Term,
        Terms,
    }
}
