/*
 * Extends IRecommendedSettings with a settable list of descriptions and a Save operation that
 * takes term definition rows.
 */
using System.Collections.Generic;
using Symenex.IQ.Build;
using Symenex.IQ.Build.SettingsAssistant;
using static Symenex.IQ.Build.TermDefinitionStorage;

namespace Symenex.Filters.SettingsAssistant
{
    public interface IDefinedTermsRecommendedSettings : IRecommendedSettings
    {
        void Save(List<TermDefinitionRow> items);

        List<DescriptionIQ> Descriptions { get; set; }
    }
}
