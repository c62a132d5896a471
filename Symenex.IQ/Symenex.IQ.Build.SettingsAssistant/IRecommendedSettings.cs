namespace Symenex.IQ.Build.SettingsAssistant
{
    /// <summary>
    /// What a settings assistant recommends; Finish closes it.
    /// </summary>
    public interface IRecommendedSettings
    {
        void Finish(bool doNotShowMeAgain);
    }
}
