namespace Symenex.IQ.Build
{
    /// <summary>
    /// What a processing rule is applied to.
    /// </summary>
    public enum FilterProcess
    {
        Words,
    }
}
