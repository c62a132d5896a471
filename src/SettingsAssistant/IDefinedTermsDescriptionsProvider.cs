/*
 * Contract that takes a DataObjectIQ and returns a list of DescriptionIQ objects for it.
 */
using System.Collections.Generic;
using Symenex.IQ.Build;

namespace Symenex.Filters.SettingsAssistant
{
    public interface IDefinedTermsDescriptionsProvider
    {
        List<DescriptionIQ> GetAllEnclosingDescriptionsWithFormatting(DataObjectIQ dataObjectIQ);
    }
}
