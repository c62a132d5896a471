namespace Symenex.IQ.Build.SettingsAssistant
{
    /// <summary>
    /// Recommends settings from what it finds in a document.
    /// </summary>
    public interface ISettingsAssistant
    {
        bool IsRun(DataObjectIQ dataObjectIQ);
        IRecommendedSettings Run(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ);
    }
}
