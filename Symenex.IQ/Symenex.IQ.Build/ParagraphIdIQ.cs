namespace Symenex.IQ.Build
{
    public partial class ParagraphIdIQ
    {
    }
}
