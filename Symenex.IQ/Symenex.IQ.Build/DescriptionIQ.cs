namespace Symenex.IQ.Build
{
    public partial class DescriptionIQ
    {
        public partial class DefinitionDescription
        {
        }
    }
}
