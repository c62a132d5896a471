namespace Symenex.IQ.Build
{
    public partial class DocumentIQ
    {
    }
}
