using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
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
        /// <summary>The definition clause of each defined term, as FindDefinitionsForDefinedTerms found it.</summary>
        private static readonly ConditionalWeakTable<GroupWordsIQ, List<WordIQ>> DefinitionClauses = new ConditionalWeakTable<GroupWordsIQ, List<WordIQ>>();

        /// <summary>Set by the host to stop a running pass; long loops check it and return.</summary>
        public static bool Abort { get; set; }

        /// <summary>Adds the paragraphs of dictionaryToAdd (if any) to dictionaryExclusions.</summary>
        public static void LoadExclusions(Dictionary<int, bool> dictionaryExclusions, Dictionary<int, bool> dictionaryToAdd)
        {
            if (dictionaryToAdd == null)
            {
                return;
            }
            foreach (KeyValuePair<int, bool> pair in dictionaryToAdd)
            {
                dictionaryExclusions[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Fills the defined terms tree: for each definition whose type (its Identifier: "IL"
        /// inline, "SE" in a definitions section, "TB" in a table) is to be processed, a parent
        /// with the term's text (cut to intMaxLengthDescription) holding the definition clause
        /// and then the term's instances in the order of comparisonGroups. Instances in excluded
        /// paragraphs are left out. With boolMultipleDocuments the definitions of the same text in
        /// linked documents are added after them.
        /// </summary>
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
            foreach (KeyValuePair<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> pair in dictionaryCatalogInstancesGroups)
            {
                if (Abort)
                {
                    return;
                }
                GroupWordsIQ definition = pair.Key;
                if (definition.Words == null || definition.Words.Count == 0 || !listDefinitionTypesToProcess.ContainsKey(definition.Identifier ?? string.Empty))
                {
                    continue;
                }
                string text = definition.Text ?? string.Empty;
                string shown = intMaxLengthDescription > 0 && text.Length > intMaxLengthDescription ? text.Substring(0, intMaxLengthDescription) : text;
                var parent = new GroupWordsIQ(shown, text, dispatcher);
                if (definition.HasSymbols)
                {
                    parent.TextExtended = new TextExtendedIQ(definition.RunsWordML);
                    parent.TextAllExtended = new TextExtendedIQ(definition.RunsWordML);
                }
                parent.AddWords(definition.Words, definition.Type);
                parent = dataResult.AddGroupWordsIQ(ref parent);
                parent.ExistsInCurrentResult = true;

                List<WordIQ> clause;
                if (!DefinitionClauses.TryGetValue(definition, out clause))
                {
                    clause = definition.Words;
                }
                AddChild(parent, new GroupWordsIQ(clause, eGroupWordsIQType.DefinitionClause, dispatcher));

                var instances = pair.Value.Keys
                    .Where(instance => instance.Words != null && instance.Words.Count > 0
                        && (dictionaryParagraphsExclusions == null || !dictionaryParagraphsExclusions.ContainsKey(instance.FirstWord.Sentence.Paragraph.Position.ParagraphPositionHash)))
                    .ToList();
                if (comparisonGroups != null)
                {
                    instances.Sort(comparisonGroups);
                }
                foreach (GroupWordsIQ instance in instances)
                {
                    AddChild(parent, new GroupWordsIQ(instance.Words, eGroupWordsIQType.Instance, dispatcher));
                }

                List<GroupWordsIQ> linkedDefinitions;
                if (boolMultipleDocuments && dictionaryLinkedDefinitionsByText != null && dictionaryLinkedDefinitionsByText.TryGetValue(text, out linkedDefinitions))
                {
                    foreach (GroupWordsIQ linked in linkedDefinitions.Where(l => !ReferenceEquals(l, definition)))
                    {
                        string linkedText = linked.Text + " (" + linked.DocumentName + ")";
                        AddChild(parent, new GroupWordsIQ(linkedText, linkedText, dispatcher) { Type = eGroupWordsIQType.HyperLinkDefinition });
                    }
                }
            }
        }

        private static void AddChild(GroupWordsIQ parent, GroupWordsIQ child)
        {
            parent.AddGroupWordsIQ(child);
            child.ExistsInCurrentResult = true;
        }

        /// <summary>
        /// Finds the definition clause of each defined term: the sentence around an inline
        /// definition ("IL", without the spaces before it), the paragraph of one in a definitions
        /// section or a table. The tree of LoadResultsTermsDefinedCatalogInstances shows it first
        /// under the term.
        /// </summary>
        public static void FindDefinitionsForDefinedTerms(List<GroupWordsIQ> definitions)
        {
            foreach (GroupWordsIQ definition in definitions)
            {
                if (definition.FirstWord == null)
                {
                    continue;
                }
                List<WordIQ> words = definition.Identifier == "IL"
                    ? definition.FirstWord.Sentence.Words
                    : definition.FirstWord.Sentence.Paragraph.WordsAll;
                List<WordIQ> clause = words.Where(w => w.WordType != eWordType.LineBreak).SkipWhile(w => w.WordType == eWordType.Space).ToList();
                DefinitionClauses.Remove(definition);
                DefinitionClauses.Add(definition, clause.Count > 0 ? clause : definition.Words);
            }
        }

        /// <summary>
        /// Characters a plain text cannot show as they are: symbols (currency, math and other
        /// signs) and the private use characters of symbol fonts.
        /// </summary>
        public static bool CheckIfCharactersContainSymbol(List<CharacterIQ> characters)
        {
            return characters != null && characters.Any(c => char.IsSymbol(c.Character) || (c.Character >= '\uE000' && c.Character <= '\uF8FF'));
        }

        /// <summary>The elements whose paragraph is not excluded; null for null.</summary>
        public static List<NumberingElement> FilterByParagraphExclusions(List<NumberingElement> numberingElements, NumberingEngine numberingEngine, Dictionary<int, bool> dictionaryParagraphsExclusions)
        {
            if (numberingElements == null || dictionaryParagraphsExclusions == null)
            {
                return numberingElements;
            }
            Dictionary<NumberingElement, ParagraphIQ> paragraphs = numberingEngine.AllNumberingElements;
            return numberingElements
                .Where(e => !paragraphs.ContainsKey(e) || !dictionaryParagraphsExclusions.ContainsKey(paragraphs[e].Position.ParagraphPositionHash))
                .ToList();
        }
    }
}
