namespace Symenex.IQ.Build
{
    public partial class LegislationRulePattern
    {
    }
}
