namespace Symenex.Helpers.Events.Arguments
{
    public partial class DocumentBeforeCloseArgs
    {
    }
}
