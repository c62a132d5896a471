namespace Symenex.IQ.Build
{
    public partial class CharacterIQ
    {
    }
}
