using System.Collections.Generic;
using System.Linq;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// One way a document marks something (a defined term, a definitions section...): the
    /// patterns around it, the casing and formatting it carries, and what a run found with it.
    /// </summary>
    public partial class DescriptionIQ
    {
        /// <summary>
        /// A definition together with the description that found it.
        /// </summary>
        public partial class DefinitionDescription
        {
            public DefinitionDescription(GroupWordsIQ definition, DescriptionIQ description)
            {
                Definition = definition;
                Description = description;
            }

            public GroupWordsIQ Definition { get; private set; }

            public DescriptionIQ Description { get; private set; }
        }

        private readonly object _lock = new object();

        /// <summary>
        /// A description. tableColumnsWidth and inTableColumnInfo (the number of columns of a
        /// definitions table and the index of the column that holds the terms) are given as text,
        /// as the data file holds them; empty means 0.
        /// </summary>
        public DescriptionIQ(DataObjectIQ dataObjectIQ, string patternPrefix, string patternSuffix, string patternBody, string styleName,
            bool capitalized, bool uppercase, bool bold, bool underline, bool italic,
            eDescriptionType descriptionType, eDescriptionSubType descriptionSubtype, bool linked,
            string documentId, string tableColumnsWidth, string inTableColumnInfo)
        {
            DataObjectIQ = dataObjectIQ;
            PatternPrefix = patternPrefix ?? string.Empty;
            PatternSuffix = patternSuffix ?? string.Empty;
            PatternBody = patternBody ?? string.Empty;
            StyleName = styleName ?? string.Empty;
            Capitalized = capitalized;
            Uppercase = uppercase;
            Bold = bold;
            Underline = underline;
            Italic = italic;
            DescriptionType = descriptionType;
            DescriptionSubtype = descriptionSubtype;
            Linked = linked;
            DocumentId = documentId ?? string.Empty;
            int number;
            TableColumnsWidth = int.TryParse(tableColumnsWidth, out number) ? number : 0;
            InTableColumnInfo = int.TryParse(inTableColumnInfo, out number) ? number : 0;
            DictionaryPrefix = ToCharacterDictionary(PatternPrefix);
            DictionarySuffix = ToCharacterDictionary(PatternSuffix);
            Definitions = new List<GroupWordsIQ>();
            Instances = new Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>>();
            InstancesOff = new Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>>();
        }

        public DataObjectIQ DataObjectIQ { get; private set; }

        /// <summary>
        /// The text before a term (e.g. an opening quote); empty when the term is found by its
        /// suffix alone.
        /// </summary>
        public string PatternPrefix { get; private set; }

        /// <summary>
        /// The text after a term (e.g. a closing quote and "means").
        /// </summary>
        public string PatternSuffix { get; private set; }

        /// <summary>
        /// The text itself, for descriptions that find a fixed text (e.g. a section heading).
        /// </summary>
        public string PatternBody { get; private set; }

        public string StyleName { get; private set; }
        public bool Capitalized { get; private set; }
        public bool Uppercase { get; private set; }
        public bool Bold { get; private set; }
        public bool Underline { get; private set; }
        public bool Italic { get; private set; }
        public eDescriptionType DescriptionType { get; private set; }
        public eDescriptionSubType DescriptionSubtype { get; private set; }

        /// <summary>
        /// True for a description that comes from a linked document.
        /// </summary>
        public bool Linked { get; private set; }

        /// <summary>
        /// "number: name" of the document the description belongs to.
        /// </summary>
        public string DocumentId { get; set; }

        public int TableColumnsWidth { get; set; }
        public int InTableColumnInfo { get; set; }

        /// <summary>
        /// The characters of the prefix (each to itself).
        /// </summary>
        public Dictionary<char, char> DictionaryPrefix { get; private set; }

        /// <summary>
        /// The characters of the suffix (each to itself).
        /// </summary>
        public Dictionary<char, char> DictionarySuffix { get; private set; }

        /// <summary>
        /// The terms this description found, in the order found.
        /// </summary>
        public List<GroupWordsIQ> Definitions { get; private set; }

        /// <summary>
        /// Per definition, its instances (each to itself); every definition has an entry.
        /// </summary>
        public Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> Instances { get; private set; }

        /// <summary>
        /// Per definition, the occurrences that do not match it exactly (e.g. in another case);
        /// every definition has an entry.
        /// </summary>
        public Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> InstancesOff { get; private set; }

        /// <summary>
        /// Each definition with this description.
        /// </summary>
        public List<DefinitionDescription> DefinitionsDescriptions
        {
            get { return Definitions.Select(definition => new DefinitionDescription(definition, this)).ToList(); }
        }

        /// <summary>
        /// Adds a definition (with empty instance lists) unless an equal one is there already;
        /// duplicated tells which.
        /// </summary>
        public void AddDefinitionLock(GroupWordsIQ definition, ref bool duplicated)
        {
            lock (_lock)
            {
                duplicated = Instances.ContainsKey(definition);
                if (!duplicated)
                {
                    AddDefinition(definition);
                }
            }
        }

        /// <summary>
        /// Adds instance to the instances of definition, adding the definition first when it is
        /// not there. definitionExisted tells whether it was; instanceExisted tells whether an
        /// equal instance was there already (the caller then disposes its own).
        /// </summary>
        public void AddDefinitionInstance(GroupWordsIQ definition, ref bool definitionExisted, GroupWordsIQ instance, ref bool instanceExisted)
        {
            lock (_lock)
            {
                AddTo(Instances, definition, ref definitionExisted, instance, ref instanceExisted);
            }
        }

        /// <summary>
        /// As AddDefinitionInstance, for an occurrence that does not match the definition exactly.
        /// </summary>
        public void AddDefinitionInstanceOff(GroupWordsIQ definition, ref bool definitionExisted, GroupWordsIQ instanceOff, ref bool instanceExisted)
        {
            lock (_lock)
            {
                AddTo(InstancesOff, definition, ref definitionExisted, instanceOff, ref instanceExisted);
            }
        }

        /// <summary>
        /// Removes the definition equal to definition, with its instances.
        /// </summary>
        public void RemoveDefinition(GroupWordsIQ definition)
        {
            lock (_lock)
            {
                Definitions.Remove(definition);
                Instances.Remove(definition);
                InstancesOff.Remove(definition);
            }
        }

        /// <summary>
        /// Forgets the definitions and their instances.
        /// </summary>
        public void Reset()
        {
            lock (_lock)
            {
                Definitions.Clear();
                Instances.Clear();
                InstancesOff.Clear();
            }
        }

        /// <summary>
        /// Forgets the instances, keeping the definitions.
        /// </summary>
        public void ResetInstances()
        {
            lock (_lock)
            {
                foreach (GroupWordsIQ definition in Definitions)
                {
                    Instances[definition] = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
                    InstancesOff[definition] = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
                }
            }
        }

        private void AddDefinition(GroupWordsIQ definition)
        {
            Definitions.Add(definition);
            Instances[definition] = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
            InstancesOff[definition] = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
            definition.ParentDescription = this;
        }

        private void AddTo(Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> instances, GroupWordsIQ definition, ref bool definitionExisted,
            GroupWordsIQ instance, ref bool instanceExisted)
        {
            definitionExisted = Instances.ContainsKey(definition);
            if (!definitionExisted)
            {
                AddDefinition(definition);
            }
            Dictionary<GroupWordsIQ, GroupWordsIQ> list;
            if (!instances.TryGetValue(definition, out list))
            {
                list = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
                instances[definition] = list;
            }
            instanceExisted = list.ContainsKey(instance);
            if (!instanceExisted)
            {
                list.Add(instance, instance);
                // A word released from the results as a term instance takes its instance with it.
                foreach (WordIQ word in instance.Words)
                {
                    word.ReleasedFromResultsTermsInstance += (sender, e) => { lock (_lock) { list.Remove(instance); } };
                }
            }
        }

        private static Dictionary<char, char> ToCharacterDictionary(string pattern)
        {
            var dictionary = new Dictionary<char, char>();
            foreach (char character in pattern)
            {
                dictionary[character] = character;
            }
            return dictionary;
        }
    }
}
