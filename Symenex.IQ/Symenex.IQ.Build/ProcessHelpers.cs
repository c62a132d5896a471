using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;
using Symenex.IQ.Build.Numbering;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// Helpers shared by the filters and preprocessors: paragraph exclusions, the defined terms
    /// tree, and finding references and mapping them to the document's numbering.
    /// </summary>
    public static partial class ProcessHelpers
    {
        /// <summary>Set by the host to stop a running pass; long loops check it and return.</summary>
        public static bool Abort { get; set; }

        public static void LoadExclusions(Dictionary<int, bool> dictionaryExclusions, Dictionary<int, bool> dictionaryToAdd)
        {
            throw new NotImplementedException();
        }

        public static void LoadResultsTermsDefinedCatalogInstances(
            DataResult dataResult,
            Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> dictionaryCatalogInstancesGroups,
            Dictionary<string, List<GroupWordsIQ>> dictionaryLinkedDefinitionsByText,
            Hashtable listDefinitionTypesToProcess,
            Comparison<GroupWordsIQ> comparisonGroups,
            Dictionary<int, bool> dictionaryParagraphsExclusions,
            int intMaxLengthDescription,
            bool boolMultipleDocuments,
            Dispatcher dispatcher)
        {
            throw new NotImplementedException();
        }

        public static void FindDefinitionsForDefinedTerms(List<GroupWordsIQ> definitions)
        {
            throw new NotImplementedException();
        }

        public static bool CheckIfCharactersContainSymbol(List<CharacterIQ> characters)
        {
            throw new NotImplementedException();
        }

        public static List<NumberingElement> FilterByParagraphExclusions(List<NumberingElement> numberingElements, NumberingEngine numberingEngine, Dictionary<int, bool> dictionaryParagraphsExclusions)
        {
            throw new NotImplementedException();
        }
    }
}
