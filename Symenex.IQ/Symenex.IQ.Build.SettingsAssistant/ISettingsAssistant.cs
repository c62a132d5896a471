namespace Symenex.IQ.Build.SettingsAssistant
{
    public partial interface ISettingsAssistant
    {
    }
}
