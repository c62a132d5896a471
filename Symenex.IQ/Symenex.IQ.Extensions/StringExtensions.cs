namespace Symenex.IQ.Extensions
{
    public partial class StringExtensions
    {
    }
}
