/*
 * Holds the recommended defined-term descriptions and persists the user's choices through
 * TermDefinitionStorage, loading it from disk, changing it and saving it back on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.IQ.Build;
using Symenex.IQ.Build.SettingsAssistant;

namespace Symenex.Filters.SettingsAssistant
{
    public class DefinedTermsRecommendedSettings : IDefinedTermsRecommendedSettings, IRecommendedSettings
    {
        public List<DescriptionIQ> Descriptions { get; set; }

        public void Finish(bool doNotShowMeAgain)
        {
            SaveNotShowMeAgain(doNotShowMeAgain);
        }

        public void Save(List<TermDefinitionStorage.TermDefinitionRow> items)
        {
            // A null or empty list returns before storage is loaded, so nothing is written.
            if (items == null || !items.Any())
                return;

            var xmlStorage = TermDefinitionStorage.LoadFromDisk();
            var dataTable = xmlStorage.TermDefinition;

            foreach (var item in items)
            {
                // Each item becomes a new row under a fresh Guid, so saving the same settings
                // twice adds a second row.
                dataTable.AddTermDefinitionRow(Guid.NewGuid(), item.FullCapitalization, item.Bold, item.Italic, item.Underlined, item.EnclosingBrackets, item.EnclosingQuotes);
            }
            dataTable.AcceptChanges();
            xmlStorage.Save();
        }

        private void SaveNotShowMeAgain(bool doNotShowMeAgain)
        {
            var xmlStorage = TermDefinitionStorage.LoadFromDisk();
            // The stored flag is the inverse of the argument: passing true stores "False" and
            // turns the assistant off.
            xmlStorage.SetProperty("SettingsAssistantEnabled", (!doNotShowMeAgain).ToString());
            xmlStorage.Save();
        }
    }
}
