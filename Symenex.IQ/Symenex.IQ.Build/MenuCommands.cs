namespace Symenex.IQ.Build
{
    /// <summary>
    /// Keys of DataResult.DataDelegates: the tree level whose items offer the commands.
    /// </summary>
    public enum MenuCommands
    {
        GroupCommands = 0,
    }
}
