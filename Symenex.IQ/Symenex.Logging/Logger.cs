namespace Symenex.Logging
{
    public partial class Logger
    {
    }
}
