using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Symenex.Filters.PreProcessors;
using Symenex.Helpers.Events;
using Symenex.Helpers.Events.Arguments;
using Symenex.IQ.Build;
using Symenex.IQ.Build.SettingsAssistant;

namespace Symenex.Filters.SettingsAssistant
{
    /// <summary>
    /// Suggests defined-term formatting at most once per open document path. The path is forgotten
    /// when that document closes.
    /// </summary>
    public class DefinedTermsSettingsAssistant : ISettingsAssistant, IHandle<DocumentBeforeCloseArgs>
    {
        private readonly IDefinedTermsDescriptionsProvider _descriptionsProvider;
        private readonly List<string> _processedDocuments = new List<string>();

        public DefinedTermsSettingsAssistant(IDefinedTermsDescriptionsProvider descriptionsGenerator)
        {
            _descriptionsProvider = descriptionsGenerator;
        }

        public bool IsRun(DataObjectIQ dataObjectIQ)
        {
            // Throws if the run data has no document name.
            var documentFullPath = dataObjectIQ.GetRunData("rd_documentfullname").ToString();
            return dataObjectIQ.SettingsAssistantEnabled && !_processedDocuments.Contains(documentFullPath);
        }

        public IRecommendedSettings Run(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ)
        {
            System.Collections.Hashtable currencyList, dateList;
            List<string> extendedCurrencyList;

            InitializeCurrencyAndDatesIndicators(out currencyList, out dateList, out extendedCurrencyList);

            var documentFullPath = dataObjectIQ.GetRunData("rd_documentfullname").ToString();
            if (!_processedDocuments.Contains(documentFullPath))
            {
                // Recorded before the work runs, so a run that throws still counts as done for
                // this document.
                _processedDocuments.Add(documentFullPath);
            }

            // Load the defined terms, we need to determine the best compare type and so on.
            // Get all terms defined descriptions.
            var descriptions = _descriptionsProvider.GetAllEnclosingDescriptionsWithFormatting(dataObjectIQ);

            // Load all the saved definitions. Remove dups.
            var savedDescriptions = dataObjectIQ.GetRunDescriptions(eDescriptionType.DefinedTerms);
            foreach (var savedDescription in savedDescriptions)
            {
                // Adds saved descriptions that are not already found. The comparer only matches
                // DefinedTerms descriptions, so a saved description of any other type is always
                // added.
                if (!descriptions.Contains(savedDescription, new DefinedTermsDescriptionsComparer()))
                {
                    descriptions.Add(savedDescription);
                }
            }

            // Fills Definitions and Instances for every description before they are split below.
            LocateDefinitions(documentIQ, descriptions); 

            
            #region descriptions which are saved

            var liteDescriptions = new List<DescriptionIQ>();
            var fullDescriptions = new List<DescriptionIQ>();

            // Separate descriptions into the ones which need to be included in the report and the ones which are saved descriptions.
            foreach (var description in descriptions)
            {
                // Descriptions equal to a saved one are not reported. Their definitions are used
                // only to drop instances from the others.
                if (savedDescriptions.Contains(description, new DefinedTermsDescriptionsComparer()))
                {
                    liteDescriptions.Add(description);
                }
                else
                {
                    fullDescriptions.Add(description);
                }
            }

            var terms = liteDescriptions.SelectMany(d => d.Definitions).ToList();

            // Go through the full descriptions, remove any instances from any that are in the instances of the lite descriptions
            foreach (var description in fullDescriptions)
            {
                // Backwards with ElementAt(i), so removing the current key does not shift the keys
                // still to be visited.
                for (int i = description.Instances.Count - 1; i >= 0; i--)
                {
                    var instance = description.Instances.Keys.ElementAt(i);
                    if (terms.Contains(instance) || 
                        CheckIfSimilarToCurrencyOrDate(instance, currencyList, dateList, extendedCurrencyList))
                    {
                        description.Instances.Remove(instance);
                    }
                }
            }

            // Remove any instances from full descriptions that have a better definition elsewhere.
            foreach (var description in fullDescriptions)
            {
                if (description.Instances.Count == 0)
                    continue;
                // Compares every pair, including a description with itself (rank 0, so nothing
                // happens). The lower-ranked side loses instances that the other side defines.
                foreach (var d in fullDescriptions)
                {
                    if (d.Instances.Count == 0)
                        continue;
                    var rank = DefinedTermsDescriptionsComparer.CompareRanks(description, d);
                    if (rank == -1)
                    {
                        RemoveInstancesFrom(description, d);
                    } else if (rank == 1)
                    {
                        RemoveInstancesFrom(d, description);
                    }
                }
            }

            #endregion

            // Clears the flags set by LocateDefinitions so that the later filters start clean.
            foreach (var item in documentIQ.DictionaryWords.Values.SelectMany(x => x.Values))
            {
                item.PartOfDefinition = false;
                item.Unsubscribe_ReleaseFromResultsTerm();
            }

            descriptions = fullDescriptions.Where(d => d.Instances.Count > 0).ToList();

            // Returns null, not an empty result, when there is nothing to suggest.
            if (descriptions.Count == 0)
                return null;

            return new DefinedTermsRecommendedSettings
            {
                Descriptions = descriptions
            };
        }

        /// <summary>
        /// True when a word is a known date indicator, or when the pattern holds a number and a
        /// currency symbol or known currency word is present.
        /// </summary>
        private bool CheckIfSimilarToCurrencyOrDate(GroupWordsIQ instance, 
            Hashtable currencyList, Hashtable dateList, List<string> extendedCurrencyList)
        {
            // If the pattern contains a number we give the instance an opportunity to be considered as a possible part of a currency or date.
            bool instanceHasPatternNumm = instance.PatternContent.Contains("N");
            // Consider it as a currency if its string contains one of those five characters: CENT, EURO, PUND, YEN or US$
            bool isExtendedCurrencyMast = false;
            foreach (var extCurrency in extendedCurrencyList)
            {
                isExtendedCurrencyMast = instance.TextFromWords.Contains(extCurrency);
                if (isExtendedCurrencyMast)
                    break;
            }
            var commaSpaceWordsWords = instance.Words.Where(w => w.WordType == eWordType.Word);
            foreach (var word in commaSpaceWordsWords)
            {
                // && binds tighter than ||, so a date word matches even when the pattern has no
                // number.
                if (instanceHasPatternNumm && (isExtendedCurrencyMast || currencyList.ContainsKey(word.Text)) || dateList.ContainsKey(word.Text))
                    return true;
            }
            return false;
        }

        private static void InitializeCurrencyAndDatesIndicators(out Hashtable currencyList, out Hashtable dateList, out List<string> extendedCurrencyList)
        {
            // A missing table falls back to an empty Hashtable, but a missing category key still
            // throws.
            currencyList = DataObjectIQ.SideFilters[eSideFilterType.Terms_Used_Not_Defined]["Currency"][eSideFilterTriggersCollectionType.Is_Side_Trigger] as Hashtable ?? new Hashtable();
            dateList = DataObjectIQ.SideFilters[eSideFilterType.Terms_Used_Not_Defined]["Dates"][eSideFilterTriggersCollectionType.Is_Side_Trigger] as Hashtable ?? new Hashtable();
            extendedCurrencyList = new List<string>()
            {
                DocumentIQ.CENT.ToString(System.Globalization.CultureInfo.InvariantCulture),
                DocumentIQ.EURO.ToString(System.Globalization.CultureInfo.InvariantCulture),
                DocumentIQ.PUND.ToString(System.Globalization.CultureInfo.InvariantCulture),
                DocumentIQ.YEN.ToString(System.Globalization.CultureInfo.InvariantCulture),
                DocumentIQ.USDOLLAR.ToString(System.Globalization.CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Removes from source every instance that needNotRemove's definitions contain.
        /// </summary>
        private void RemoveInstancesFrom(DescriptionIQ source, DescriptionIQ needToRemove)
        {
            for (var i = source.Instances.Count - 1; i >= 0; i--)
            {
                var instance = source.Instances.Keys.ElementAt(i);
                if (needToRemove.Definitions.Contains(instance))
                    source.Instances.Remove(instance);
            }
        }

        private void LocateDefinitions(DocumentIQ documentIQ, List<DescriptionIQ> descriptions)
        {
            var termsDefinitions = new LocateTermsDefinitions();
            var pairedPunctuation = DataObjectIQ.GetMirroredDataDictionary_StringString("pd_symenex_pairedpunctuation");

            for (int i = 0; i < descriptions.Count; i++)
            {
                // We could use this for processing and iterating the descriptions in some method in future, but LocateTermsDefintions is creting 
                // new DescriptionIQ objects we don't want on the period when executing the deep dive at the end the plugin execution. 
                // Also this would be a big refactoring into this plugin process and a refactoring in the OO arquitecture, 
                // what we decided not to do in this time.
                termsDefinitions.LocateTermsDefinitionsByPrefix(documentIQ.StoriesParagraphsAll, descriptions[i], new Hashtable(),
                    new Hashtable(), new Hashtable(), eCompareType.MacthCase, new Dictionary<string, Hashtable>(),
                    pairedPunctuation, System.Windows.Threading.Dispatcher.CurrentDispatcher);
            }
        }

        public void Handle(DocumentBeforeCloseArgs args)
        {
            _processedDocuments.Remove(args.DocumentFullPath);
        }
    }
}
