using System;
using System.Collections.Generic;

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

        public DescriptionIQ(DataObjectIQ dataObjectIQ, string patternPrefix, string patternSuffix, string patternBody, string styleName,
            bool capitalized, bool uppercase, bool bold, bool underline, bool italic,
            eDescriptionType descriptionType, eDescriptionSubType descriptionSubtype, bool linked,
            string documentId, string tableColumnsWidth, string inTableColumnInfo)
        {
            throw new NotImplementedException();
        }

        public DataObjectIQ DataObjectIQ { get; private set; }
        public string PatternPrefix { get; private set; }
        public string PatternSuffix { get; private set; }
        public string PatternBody { get; private set; }
        public string StyleName { get; private set; }
        public bool Capitalized { get; private set; }
        public bool Uppercase { get; private set; }
        public bool Bold { get; private set; }
        public bool Underline { get; private set; }
        public bool Italic { get; private set; }
        public eDescriptionType DescriptionType { get; private set; }
        public eDescriptionSubType DescriptionSubtype { get; private set; }
        public bool Linked { get; private set; }
        public string DocumentId { get; set; }
        public int TableColumnsWidth { get; set; }
        public int InTableColumnInfo { get; set; }
        public Dictionary<char, char> DictionaryPrefix { get; private set; }
        public Dictionary<char, char> DictionarySuffix { get; private set; }
        public List<GroupWordsIQ> Definitions { get; private set; }
        public Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> Instances { get; private set; }
        public Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> InstancesOff { get; private set; }
        public List<DefinitionDescription> DefinitionsDescriptions { get { throw new NotImplementedException(); } }

        public void AddDefinitionLock(GroupWordsIQ definition, ref bool duplicated) { throw new NotImplementedException(); }
        public void AddDefinitionInstance(GroupWordsIQ definition, ref bool definitionExisted, GroupWordsIQ instance, ref bool instanceExisted) { throw new NotImplementedException(); }
        public void AddDefinitionInstanceOff(GroupWordsIQ definition, ref bool definitionExisted, GroupWordsIQ instanceOff, ref bool instanceExisted) { throw new NotImplementedException(); }
        public void RemoveDefinition(GroupWordsIQ definition) { throw new NotImplementedException(); }
        public void Reset() { throw new NotImplementedException(); }
        public void ResetInstances() { throw new NotImplementedException(); }
    }

    /// <summary>
    /// The out forms of the DescriptionIQ add methods (the same methods, for callers that pass
    /// fresh flags).
    /// </summary>
    public static class DescriptionIQOutExtensions
    {
        public static void AddDefinitionLock(this DescriptionIQ descriptionIQ, GroupWordsIQ definition, out bool duplicated)
        {
            duplicated = false;
            descriptionIQ.AddDefinitionLock(definition, ref duplicated);
        }

        public static void AddDefinitionInstance(this DescriptionIQ descriptionIQ, GroupWordsIQ definition, out bool definitionExisted, GroupWordsIQ instance, out bool instanceExisted)
        {
            definitionExisted = false;
            instanceExisted = false;
            descriptionIQ.AddDefinitionInstance(definition, ref definitionExisted, instance, ref instanceExisted);
        }
    }
}
