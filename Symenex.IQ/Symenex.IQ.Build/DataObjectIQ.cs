using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// All that a run knows: the product data (side filters, regexes, dictionaries, descriptions,
    /// run-data defaults; read once from the engine's data file ProductData.xml), the user's own
    /// lists and settings (from the user data file) and the run data that preprocessors and
    /// filters share. The host makes one per document run.
    /// </summary>
    public partial class DataObjectIQ
    {
        public const string EM_GROUP_INCORRECT_SPACING_AFTER_SENTENCE = "Incorrect spacing after sentence";
        public const string EM_GROUP_INCORRECT_SPACING_AFTER_PARAGRAPH = "Incorrect spacing after paragraph";

        /// <summary>
        /// The name of the product data file, embedded in this assembly.
        /// </summary>
        public const string PRODUCT_DATA_FILE = "ProductData.xml";

        private static readonly XElement ProductData;
        private static readonly Dictionary<string, object> Data = new Dictionary<string, object>();
        private readonly Dictionary<string, object> _runData = new Dictionary<string, object>();
        private readonly List<DescriptionIQ> _descriptions = new List<DescriptionIQ>();

        static DataObjectIQ()
        {
            using (var stream = typeof(DataObjectIQ).Assembly.GetManifestResourceStream(PRODUCT_DATA_FILE))
            {
                ProductData = XElement.Load(stream);
            }
            SideFilters = new Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>>();
            foreach (XElement sideFilter in ProductData.Elements("SideFilter"))
            {
                List<string[]> rows = sideFilter.Elements("R").Select(row => Enumerable.Range(0, 7).Select(i => (string)row.Attribute("T" + i) ?? string.Empty).ToArray()).ToList();
                AddTriggers(SideFilters, (string)sideFilter.Attribute("Type"), (string)sideFilter.Attribute("Tag"), (string)sideFilter.Attribute("Collection"), rows);
            }
            SideFiltersRegexes = ProductData.Elements("Regex").ToDictionary(regex => (string)regex.Attribute("Key"), regex => (string)regex.Attribute("Pattern"));
            foreach (XElement data in ProductData.Elements("Data"))
            {
                Data[(string)data.Attribute("Key")] = ReadValue(data);
            }
        }

        /// <summary>
        /// A run on the product data and the user data file: the product descriptions, the
        /// defined-term formats the user saved, the user's custom lists and settings, and the
        /// run-data defaults. The host adds the document's run data (see SetDocumentRunData and
        /// rd_documentfullname).
        /// </summary>
        public DataObjectIQ()
        {
            foreach (XElement description in ProductData.Elements("Description"))
            {
                _descriptions.Add(new DescriptionIQ(this, (string)description.Attribute("Prefix"), (string)description.Attribute("Suffix"),
                    (string)description.Attribute("Body"), (string)description.Attribute("Style"),
                    (bool?)description.Attribute("Capitalized") ?? false, (bool?)description.Attribute("Uppercase") ?? false,
                    (bool?)description.Attribute("Bold") ?? false, (bool?)description.Attribute("Underline") ?? false, (bool?)description.Attribute("Italic") ?? false,
                    (eDescriptionType)Enum.Parse(typeof(eDescriptionType), (string)description.Attribute("Type")),
                    (eDescriptionSubType)Enum.Parse(typeof(eDescriptionSubType), (string)description.Attribute("Subtype") ?? "None"),
                    false, string.Empty, (string)description.Attribute("TableColumnsWidth"), (string)description.Attribute("InTableColumnInfo")));
            }
            foreach (XElement data in ProductData.Elements("Data").Where(data => ((string)data.Attribute("Key")).StartsWith("rd_", StringComparison.Ordinal)))
            {
                _runData[(string)data.Attribute("Key")] = ReadValue(data);
            }
            _runData["rd_dictionaryTermDefinitionTexts"] = new Dictionary<string, Hashtable>();
            _runData["rd_dictionary_toc_paragraphs"] = new Dictionary<int, bool>();
            _runData["rd_dictionary_toa_paragraphs"] = new Dictionary<int, bool>();

            SideFiltersRun = new Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>>();
            SideFiltersRunRegexes = new Dictionary<string, string>(SideFiltersRegexes);
            Processing = new ProcessingRules();
            using (TermDefinitionStorage userData = TermDefinitionStorage.LoadFromDisk())
            {
                foreach (TermDefinitionStorage.SideFilterRow row in userData.SideFilter.Rows)
                {
                    var columns = Enumerable.Range(0, 7).Select(i => row["T" + i] as string ?? string.Empty).ToArray();
                    AddTriggers(SideFiltersRun, row["FilterType"] as string, row["Tag"] as string, row["TriggerCollectionType"] as string, new List<string[]> { columns });
                }
                foreach (TermDefinitionStorage.TermDefinitionRow row in userData.TermDefinition.Rows)
                {
                    string brackets = row.EnclosingBrackets.Length == 2 ? row.EnclosingBrackets : string.Empty;
                    string quotes = row.EnclosingQuotes.Length == 2 ? row.EnclosingQuotes : string.Empty;
                    string prefix = brackets.Substring(0, brackets.Length / 2) + quotes.Substring(0, quotes.Length / 2);
                    string suffix = quotes.Substring(quotes.Length / 2) + brackets.Substring(brackets.Length / 2);
                    _descriptions.Add(new DescriptionIQ(this, prefix, suffix, "*", string.Empty, !row.FullCapitalization, row.FullCapitalization,
                        row.Bold, row.Underlined, row.Italic, eDescriptionType.DefinedTerms, eDescriptionSubType.Terms, false, string.Empty, string.Empty, string.Empty));
                }
                bool enabled;
                SettingsAssistantEnabled = !bool.TryParse(userData.GetProperty("SettingsAssistantEnabled"), out enabled) || enabled;
            }
        }

        /// <summary>
        /// The captions of the filters, by filter Id; filters set theirs in CreateDataResult.
        /// </summary>
        public static Dictionary<string, string> DataDescriptions { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The product's side filters: by kind, list (tag) and collection, a Hashtable of rows
        /// (string[] T0..T6) keyed by T0, or for StringTriggers and TitleOnly a List of rows.
        /// </summary>
        public static Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>> SideFilters { get; private set; }

        /// <summary>
        /// The patterns (and flags) that side-filter rows name by key.
        /// </summary>
        public static Dictionary<string, string> SideFiltersRegexes { get; private set; }

        public static bool LoggingEnabled { get; set; }

        /// <summary>
        /// Capitalised words that, closing a term met once, still make it a term (e.g. "Act").
        /// </summary>
        public static Hashtable UsedNotDefinedSingleInstanceExceptionTriggers
        {
            get { return GetData("UsedNotDefinedSingleInstanceExceptionTriggers") as Hashtable ?? new Hashtable(); }
        }

        /// <summary>
        /// This run's side filters: the user's custom lists, from the user data file, kept as the
        /// product's are.
        /// </summary>
        public Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>> SideFiltersRun { get; private set; }

        public Dictionary<string, string> SideFiltersRunRegexes { get; private set; }

        /// <summary>
        /// Set by the host while it refreshes the view after an ignore or a review.
        /// </summary>
        public bool RefreshViewDueToIgnoreOrReview { get; set; }

        /// <summary>
        /// False once the user chose not to see the settings assistant again.
        /// </summary>
        public bool SettingsAssistantEnabled { get; set; }

        public ProcessingRules Processing { get; private set; }

        /// <summary>
        /// The caption stored for id, or defaultTitle when there is none.
        /// </summary>
        public static string GetTitleDescription(Dictionary<string, string> dataDescriptions, string id, string defaultTitle = "")
        {
            string title;
            return dataDescriptions.TryGetValue(id, out title) ? title : defaultTitle;
        }

        /// <summary>
        /// The product data item key (a list, a Hashtable, a dictionary or a value), or null.
        /// </summary>
        public static object GetData(string key)
        {
            object value;
            return Data.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// The product dictionary key (e.g. pd_symenex_pairedpunctuation: each opening mark to
        /// its closing one), or null.
        /// </summary>
        public static Dictionary<string, string> GetDataDictionary_StringString(string key)
        {
            return GetData(key) as Dictionary<string, string>;
        }

        /// <summary>
        /// The product dictionary key with each entry also the other way round (each closing
        /// mark to its opening one).
        /// </summary>
        public static Dictionary<string, string> GetMirroredDataDictionary_StringString(string key)
        {
            var mirrored = new Dictionary<string, string>(GetDataDictionary_StringString(key) ?? new Dictionary<string, string>());
            foreach (KeyValuePair<string, string> pair in mirrored.ToList())
            {
                if (!mirrored.ContainsKey(pair.Value))
                {
                    mirrored.Add(pair.Value, pair.Key);
                }
            }
            return mirrored;
        }

        /// <summary>
        /// The texts to search for term: the term, then its plural and singular forms that are
        /// not other defined terms.
        /// </summary>
        public static List<string> PluralizeTerm(GroupWordsIQ term, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts)
        {
            return PluralizeTermWords(term, dictionaryTermDefinitionTexts, Pluralization.PluralizationType.Singularize).Select(words => string.Concat(words)).ToList();
        }

        /// <summary>
        /// The forms of term (itself first), each as its words with the spaces between them.
        /// </summary>
        public static List<List<string>> PluralizeTermWords(GroupWordsIQ term, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts, Pluralization.PluralizationType pluralizationType)
        {
            List<string> words = term.Words != null && term.Words.Count > 0
                ? term.Words.Select(word => word.Text).ToList()
                : SplitWords(term.Text ?? string.Empty);
            ICollection<string> definedTexts = dictionaryTermDefinitionTexts != null ? dictionaryTermDefinitionTexts.Keys : null;
            return Pluralization.GetForms(words, definedTexts, pluralizationType);
        }

        /// <summary>
        /// The run data key, or null.
        /// </summary>
        public object GetRunData(string key)
        {
            object value;
            return _runData.TryGetValue(key, out value) ? value : null;
        }

        public void SetRunData(string key, object value)
        {
            _runData[key] = value;
        }

        /// <summary>
        /// The run data Hashtable key, made (empty) on first use, as a WordsHashtable.
        /// </summary>
        public Hashtable GetRunDataHashtable(string key)
        {
            var hashtable = GetRunData(key) as Hashtable;
            if (hashtable == null)
            {
                hashtable = new WordsHashtable();
                SetRunData(key, hashtable);
            }
            return hashtable;
        }

        /// <summary>
        /// A run data table of words by hash code, each to the group that holds it (the instances
        /// of the terms): a word added with its group is an instance (WordIQ.Instance) until it is
        /// released from the results (WordIQ.RunReleaseFromResultsTermsInstance), which takes it out.
        /// </summary>
        private class WordsHashtable : Hashtable
        {
            public override void Add(object key, object value)
            {
                base.Add(key, value);
                var group = value as GroupWordsIQ;
                WordIQ word = group != null ? group.Words.FirstOrDefault(w => key.Equals(w.GetHashCode())) : null;
                if (word != null)
                {
                    word.Instance = true;
                    word.ReleasedFromResultsTermsInstance += (sender, e) => Remove(key);
                }
            }
        }

        /// <summary>
        /// A new list of this run's descriptions of the given kind.
        /// </summary>
        public List<DescriptionIQ> GetRunDescriptions(eDescriptionType descriptionType)
        {
            return _descriptions.Where(description => description.DescriptionType == descriptionType).ToList();
        }

        /// <summary>
        /// The host's part of the run data for a document, as the add-in sets it: the paragraphs to
        /// process (all of them) and the paragraphs of the table of contents and of the table of
        /// authorities (by their styles), keyed by position hash.
        /// </summary>
        public void SetDocumentRunData(DocumentIQ documentIQ)
        {
            var paragraphs = new List<ParagraphIQ>(documentIQ.StoriesParagraphsAll);
            var toc = (Dictionary<int, bool>)GetRunData("rd_dictionary_toc_paragraphs");
            var toa = (Dictionary<int, bool>)GetRunData("rd_dictionary_toa_paragraphs");
            foreach (ParagraphIQ paragraph in paragraphs)
            {
                string style = (paragraph.StyleName ?? string.Empty).ToLowerInvariant();
                if (style.StartsWith("toc", StringComparison.Ordinal))
                {
                    toc[paragraph.Position.ParagraphPositionHash] = true;
                }
                else if (style.StartsWith("table of authorities", StringComparison.Ordinal) || style.StartsWith("toa", StringComparison.Ordinal))
                {
                    toa[paragraph.Position.ParagraphPositionHash] = true;
                }
            }
            SetRunData("rd_list_paragraphs_to_process", paragraphs);
        }

        private static void AddTriggers(Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>> sideFilters,
            string type, string tag, string collection, List<string[]> rows)
        {
            eSideFilterType filterType;
            eSideFilterTriggersCollectionType collectionType;
            if (!Enum.TryParse(type, out filterType) || !Enum.TryParse(collection, out collectionType) || tag == null)
            {
                return;
            }
            Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> tags;
            if (!sideFilters.TryGetValue(filterType, out tags))
            {
                tags = new Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>();
                sideFilters.Add(filterType, tags);
            }
            Dictionary<eSideFilterTriggersCollectionType, object> collections;
            if (!tags.TryGetValue(tag, out collections))
            {
                collections = new Dictionary<eSideFilterTriggersCollectionType, object>();
                tags.Add(tag, collections);
            }
            object triggers;
            bool isList = collectionType == eSideFilterTriggersCollectionType.StringTriggers || collectionType == eSideFilterTriggersCollectionType.TitleOnly;
            if (!collections.TryGetValue(collectionType, out triggers))
            {
                triggers = isList ? new List<string[]>() : new Hashtable();
                collections.Add(collectionType, triggers);
            }
            foreach (string[] row in rows)
            {
                if (isList)
                {
                    ((List<string[]>)triggers).Add(row);
                }
                else
                {
                    ((Hashtable)triggers)[row[0]] = row;
                }
            }
        }

        /// <summary>
        /// The value of a Data element by its Kind: Int32, Boolean, String, List (its I
        /// elements), Hashtable (its I elements, each to itself) or Dictionary (its I elements,
        /// Key to Value).
        /// </summary>
        private static object ReadValue(XElement data)
        {
            string value = (string)data.Attribute("Value");
            switch ((string)data.Attribute("Kind"))
            {
                case "Int32":
                    return int.Parse(value, CultureInfo.InvariantCulture);
                case "Boolean":
                    return bool.Parse(value);
                case "List":
                    return data.Elements("I").Select(item => item.Value).ToList();
                case "Hashtable":
                    var hashtable = new Hashtable();
                    foreach (XElement item in data.Elements("I"))
                    {
                        hashtable[item.Value] = item.Value;
                    }
                    return hashtable;
                case "Dictionary":
                    return data.Elements("I").ToDictionary(item => (string)item.Attribute("Key"), item => (string)item.Attribute("Value"));
                default:
                    return value;
            }
        }

        private static List<string> SplitWords(string text)
        {
            var words = new List<string>();
            foreach (string part in text.Split(' '))
            {
                if (words.Count > 0)
                {
                    words.Add(" ");
                }
                if (part.Length > 0)
                {
                    words.Add(part);
                }
            }
            return words;
        }

        /// <summary>
        /// Rules that keep words or groups out of a filter's processing: the product data item
        /// "Reject.{process}.{filter Id}" lists the texts rejected.
        /// </summary>
        public class ProcessingRules
        {
            /// <summary>
            /// True when the text of one of the groups is rejected for the filter.
            /// </summary>
            public bool Reject(List<GroupWordsIQ> groupsWordsIQ, FilterProcess filterProcess, string filterId)
            {
                Hashtable rejected = GetData("Reject." + filterProcess + "." + filterId) as Hashtable;
                return rejected != null && groupsWordsIQ.Any(group => group != null && group.Text != null && rejected.ContainsKey(group.Text));
            }

            /// <summary>
            /// True when the text of one of the words is rejected for the filter.
            /// </summary>
            public bool Reject(List<WordIQ> wordsIQ, FilterProcess filterProcess, string filterId)
            {
                Hashtable rejected = GetData("Reject." + filterProcess + "." + filterId) as Hashtable;
                return rejected != null && wordsIQ.Any(word => word != null && word.Text != null && rejected.ContainsKey(word.Text));
            }
        }
    }
}
