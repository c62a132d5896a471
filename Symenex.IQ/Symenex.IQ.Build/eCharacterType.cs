namespace Symenex.IQ.Build
{
    /// <summary>
    /// The type of a character: letters and digits are content.
    /// </summary>
    public enum eCharacterType
    {
        Content,
        Punctuation,
        Space,
        Symbol,
        Control,
    }
}
