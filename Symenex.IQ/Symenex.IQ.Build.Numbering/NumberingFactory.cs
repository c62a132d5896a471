namespace Symenex.IQ.Build.Numbering
{
    public partial class NumberingFactory
    {
    }
}
