using System;
using System.Collections;
using System.Collections.Generic;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// All that a run knows: the product data (side filters, regexes, dictionaries,
    /// descriptions), the user's own lists and the run data that preprocessors and filters share.
    /// </summary>
    public partial class DataObjectIQ
    {
        public const string EM_GROUP_INCORRECT_SPACING_AFTER_SENTENCE = "Incorrect spacing after sentence";
        public const string EM_GROUP_INCORRECT_SPACING_AFTER_PARAGRAPH = "Incorrect spacing after paragraph";

        public static Dictionary<string, string> DataDescriptions { get; } = new Dictionary<string, string>();
        public static Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>> SideFilters { get { throw new NotImplementedException(); } }
        public static Dictionary<string, string> SideFiltersRegexes { get { throw new NotImplementedException(); } }
        public static bool LoggingEnabled { get; set; }
        public static Hashtable UsedNotDefinedSingleInstanceExceptionTriggers { get { throw new NotImplementedException(); } }

        public Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>> SideFiltersRun { get; private set; }
        public Dictionary<string, string> SideFiltersRunRegexes { get; private set; }
        public bool RefreshViewDueToIgnoreOrReview { get; set; }
        public bool SettingsAssistantEnabled { get; set; }
        public ProcessingRules Processing { get; private set; }

        public static string GetTitleDescription(Dictionary<string, string> dataDescriptions, string id, string defaultTitle = "") { throw new NotImplementedException(); }
        public static object GetData(string key) { throw new NotImplementedException(); }
        public static Dictionary<string, string> GetDataDictionary_StringString(string key) { throw new NotImplementedException(); }
        public static Dictionary<string, string> GetMirroredDataDictionary_StringString(string key) { throw new NotImplementedException(); }
        public static List<string> PluralizeTerm(GroupWordsIQ term, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts) { throw new NotImplementedException(); }
        public static List<List<string>> PluralizeTermWords(GroupWordsIQ term, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts, Pluralization.PluralizationType pluralizationType) { throw new NotImplementedException(); }

        public object GetRunData(string key) { throw new NotImplementedException(); }
        public void SetRunData(string key, object value) { throw new NotImplementedException(); }
        public Hashtable GetRunDataHashtable(string key) { throw new NotImplementedException(); }
        public List<DescriptionIQ> GetRunDescriptions(eDescriptionType descriptionType) { throw new NotImplementedException(); }

        /// <summary>
        /// Rules that keep words or groups out of a filter's processing.
        /// </summary>
        public class ProcessingRules
        {
            public bool Reject(List<GroupWordsIQ> groupsWordsIQ, FilterProcess filterProcess, string filterId) { throw new NotImplementedException(); }
            public bool Reject(List<WordIQ> wordsIQ, FilterProcess filterProcess, string filterId) { throw new NotImplementedException(); }
        }
    }
}
