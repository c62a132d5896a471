namespace Symenex.IQ.Build
{
    public enum eCharacterType
    {
        Content,
        Punctuation,
    }
}
