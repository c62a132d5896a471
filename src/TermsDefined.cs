/*
 * Builds a document-scoped result tree of defined-term instances from data that earlier run stages
 * left in the DataObjectIQ run store. Process reads the table-of-contents and table-of-authorities
 * paragraph maps, the linked document ids and the maximum description length. It merges both
 * paragraph maps into one exclusion dictionary and gathers definition descriptions plus linked
 * property descriptions. It then calls the virtual LoadResultsTermsDefined, which picks a set of
 * instance identifiers and hands it to the static overload. The static overload catalogs matching
 * instance groups and passes them to ProcessHelpers to fill the result. The two subclasses only
 * narrow the identifier set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq;
using System.Windows.Threading;
using Symenex.IQ.Extensions;
using Symenex.IQ.Build;
namespace Symenex.Filters
{
    public class TermsDefined : IFilter
    {
        #region Constructor(s)
        public TermsDefined()
        {
        }
        #endregion 

        #region Imp IFilter
        public string Id
        {
            // The runtime type name is used, so each subclass gets its own Id and therefore its
            // own caption entry and result root name.
            get { return this.GetType().Name; }
        }
        public string[] PreProcessors
        {
            get
            {
                // Names of the preprocessing stages this filter lists as needing to run before it;
                // the run-data keys read in Process are not named here.
                return new string[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances",
            "LoadDefinitionParagraphsPP",
            "LocateTermsDefintionsUncapitalized", "TermsUsedNotDefined", };
            }
        }
        public eRunScope RunScope
        {
            get { return eRunScope.Document; }
        }
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            // The root is named after Id, so a subclass instance produces a root keyed by the
            // subclass name.
            DataResult dataResultRoot = new
                DataResult(this.Id,
                dispatcher);
            dataResultRoot.RemoveChildless = true;
            dataResultRoot.ResultComparisonGroups
                = DocumentIQ.GetComparisonGroupTextPosition();
            // Adds or overwrites, so a later call with a different caption replaces the stored
            // description for this Id rather than throwing on a duplicate key.
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }
            dataResultRoot.Header
                = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions,
                Id, string.Empty);
            return dataResultRoot;
        }
        public void Process(DataResult dataResult,
            DocumentIQ documentIQ,
            DataObjectIQ dataObjectIQ,
            Dispatcher dispatcher)
        {
            // One dictionary receives the entries of both the TOC and the TOA maps, so paragraphs
            // listed in either table are excluded together.
            Dictionary<int, bool> dictionaryTOCParagraphsExclusions =
                new Dictionary<int, bool>();

            // Direct casts pass a missing reference-type entry through as null, which the null
            // checks below allow for.
            Dictionary<int, bool> dictionaryTOCParagraphs =
                (Dictionary<int, bool>)dataObjectIQ.GetRunData(
                "rd_dictionary_toc_paragraphs");
            Dictionary<int, bool> dictionaryTOAParagraphs =
                (Dictionary<int, bool>)dataObjectIQ.GetRunData(
                "rd_dictionary_toa_paragraphs");
            List<string> listLinkedDocumentsIds = (List<string>)dataObjectIQ.GetRunData(
                "rd_list_linked_documents_Ids");
            // Unboxing cast: the run store must hold a boxed Int32 under this key before Process
            // runs.
            Int32 intMaxLengthDescription =
                (Int32)dataObjectIQ.GetRunData("rd_intMaxLengthDescription");
            // True only when the list exists and has at least one id; null and empty both mean a
            // single document.
            bool boolMultipleDocuments = listLinkedDocumentsIds != null
                && listLinkedDocumentsIds.Count > 0;
            if (dictionaryTOCParagraphs != null)
            {
                ProcessHelpers.LoadExclusions(dictionaryTOCParagraphsExclusions,
                    dictionaryTOCParagraphs);
            }
            if (dictionaryTOAParagraphs != null)
            {
                ProcessHelpers.LoadExclusions(dictionaryTOCParagraphsExclusions,
                    dictionaryTOAParagraphs);
            }
            // The load below sits between this reset and the matching release call, and that
            // bracketing order should be kept.
            dataResult.RunReset_ExistsInCurrentResults(null);
            List<DescriptionIQ> descriptionsIq =
                dataObjectIQ.GetRunDescriptions(eDescriptionType.Definition);
            // Only property descriptions whose Linked flag is set join the definition
            // descriptions; unlinked properties are never considered.
            descriptionsIq.AddRange(dataObjectIQ.GetRunDescriptions(eDescriptionType.Property).Where(x=>x.Linked).ToList());
            // The as-cast yields null when the key is absent or holds another type, and that null
            // is passed on as is.
            Dictionary<string, List<GroupWordsIQ>> dictionaryLinkedDefinitionsByText
                = dataObjectIQ.GetRunData("rd_linked_definitions_by_text")
                as Dictionary<string, List<GroupWordsIQ>>;

            LoadResultsTermsDefined(
                dataResult,
                descriptionsIq,
                dictionaryLinkedDefinitionsByText,
                DocumentIQ.GetComparisonGroupTextPosition(),
                dictionaryTOCParagraphsExclusions,
                intMaxLengthDescription,
                boolMultipleDocuments,
                listLinkedDocumentsIds,
                dispatcher);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }
        /// <summary>
        /// The default identifier set covers all three of IL, SE and TB; overrides call the static
        /// overload with a smaller table.
        /// </summary>
        protected virtual void LoadResultsTermsDefined(
            DataResult dataResult,
            List<DescriptionIQ> descriptionsIq,
            Dictionary<string, List<GroupWordsIQ>> dictionaryLinkedDefinitionsByText,
            Comparison<GroupWordsIQ> comparisonGroups,
            Dictionary<int, bool> dictionaryParagraphsEclusions,
            int intMaxLengthDescription,
            bool boolMultipleDocuments,
            List<string> listLinkedDocumentsIds,
            Dispatcher dispatcher)
        {
            Hashtable hashDefinitionTypesToProcess = new Hashtable()
                {
                    { "IL", true },
                    { "SE", true },
                    { "TB",true }
                };
            LoadResultsTermsDefined(
                dataResult,
                descriptionsIq,
                dictionaryLinkedDefinitionsByText,
                hashDefinitionTypesToProcess,
                comparisonGroups,
                dictionaryParagraphsEclusions,
                intMaxLengthDescription,
                boolMultipleDocuments,
                listLinkedDocumentsIds,
                dispatcher);
        }
        /// <summary>
        /// Two passes over the same descriptions: the first keeps groups whose own parent
        /// description is unlinked and records their text, and the second keeps linked groups only
        /// when no unlinked group with the same text was kept. The Linked test uses
        /// kvp.Key.ParentDescription, not the outer descriptionIq. For example, if an unlinked
        /// group "Lender" is kept, a linked group with text "Lender" is skipped, while a linked
        /// "Borrower" with an allowed identifier is added.
        /// </summary>
        protected static void LoadResultsTermsDefined(
            DataResult dataResult,
            List<DescriptionIQ> descriptionsIq,
            Dictionary<string, List<GroupWordsIQ>> dictionaryLinkedDefinitionsByText,
            Hashtable listDefinitionTypesToProcess,
            Comparison<GroupWordsIQ> comparisonGroups,
            Dictionary<int, bool> dictionaryParagraphsEclusions,
            int intMaxLengthDescription,
            bool boolMultipleDocuments,
            List<string> listLinkedDocumentsIds,
            Dispatcher dispatcher)
        {
            // Texts of unlinked groups that made it into the catalog; used in the second pass to
            // let local definitions take precedence over linked ones.
            Hashtable hashGroupsExclusions = new Hashtable();
            // Maps each kept instance group to its own inner dictionary from Instances; each key
            // is added once, and later duplicates are skipped by ContainsKey.
            Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>>
                dictionaryCatalogInstancesGroups =
                new Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>>();

            foreach (DescriptionIQ descriptionIq in descriptionsIq)
            {
                foreach(KeyValuePair<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> kvp in descriptionIq.Instances)
                {
                    if (!kvp.Key.ParentDescription.Linked)
                    {
                        if (listDefinitionTypesToProcess.ContainsKey(kvp.Key.Identifier))
                        {
                            if (!dictionaryCatalogInstancesGroups.ContainsKey(kvp.Key))
                            {
                                // Non-capitalized instances are left out in both passes, whatever
                                // their identifier.
                                if (kvp.Key.Type != eGroupWordsIQType.NonCapitalizedInstance)
                                {
                                    dictionaryCatalogInstancesGroups.Add(kvp.Key, kvp.Value);
                                    // Text is recorded only for groups that passed every filter
                                    // above, so an unlinked group with a disallowed identifier
                                    // does not block a linked group with the same text.
                                    if (!hashGroupsExclusions.ContainsKey(kvp.Key.Text))
                                    {
                                        hashGroupsExclusions.Add(kvp.Key.Text, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Runs only after the first pass has finished, because it depends on the completed set
            // of text exclusions.
            foreach (DescriptionIQ descriptionIq in descriptionsIq)
            {
                foreach (KeyValuePair<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> kvp in descriptionIq.Instances)
                {
                    if (kvp.Key.ParentDescription.Linked)
                    {
                        // The text check comes before the identifier check, so a linked group is
                        // dropped as soon as a kept unlinked group shares its text.
                        if (!hashGroupsExclusions.ContainsKey(kvp.Key.Text))
                        {
                            if (listDefinitionTypesToProcess.ContainsKey(kvp.Key.Identifier))
                            {
                                if (!dictionaryCatalogInstancesGroups.ContainsKey(kvp.Key))
                                {
                                    if (kvp.Key.Type != eGroupWordsIQType.NonCapitalizedInstance)
                                    {
                                        dictionaryCatalogInstancesGroups.Add(kvp.Key, kvp.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The combined catalog and the same identifier set go to the shared helper, which
            // fills dataResult using the comparison and paragraph exclusions.
            ProcessHelpers.LoadResultsTermsDefinedCatalogInstances(
                dataResult,
                dictionaryCatalogInstancesGroups,
                dictionaryLinkedDefinitionsByText,
                listDefinitionTypesToProcess,
                comparisonGroups,
                dictionaryParagraphsEclusions,
                intMaxLengthDescription,
                false,
                dispatcher);
        }
        /// <summary>
        /// Results are only built through Process; calling this throws NotSupportedException.
        /// </summary>
        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No cached result is kept; reading this property throws NotSupportedException.
        /// </summary>
        public DataResult CachedDataResult
        {
            get { throw new NotSupportedException(); }
        }
        #endregion
    }
    /// <summary>
    /// Same pipeline as the base class, restricted to groups identified as SE or TB; its Id is its
    /// own type name.
    /// </summary>
    class TermsDefinedInSectionsTables : TermsDefined
    {
        protected override void LoadResultsTermsDefined(
            DataResult dataResult,
            List<DescriptionIQ> descriptionsIq,
            Dictionary<string, List<GroupWordsIQ>> dictionaryLinkedDefinitionsByText,
            Comparison<GroupWordsIQ> comparisonGroups,
            Dictionary<int, bool> dictionaryParagraphsEclusions,
            int intMaxLengthDescription,
            bool boolMultipleDocuments,
            List<string> listLinkedDocumentsIds,
            Dispatcher dispatcher)
        {
            Hashtable hashDefinitionTypesToProcess = new Hashtable(){{ "SE", true },{ "TB",true }};
            LoadResultsTermsDefined(
              dataResult,
              descriptionsIq,
              dictionaryLinkedDefinitionsByText,
              hashDefinitionTypesToProcess,
              comparisonGroups,
              dictionaryParagraphsEclusions,
              intMaxLengthDescription,
              boolMultipleDocuments,
              listLinkedDocumentsIds,
              dispatcher);
        }
    }
    /// <summary>
    /// Same pipeline as the base class, restricted to groups identified as IL.
    /// </summary>
    class TermsDefinedInLine : TermsDefined
    {
        protected override void LoadResultsTermsDefined(
            DataResult dataResult,
            List<DescriptionIQ> descriptionsIq,
            Dictionary<string, List<GroupWordsIQ>> dictionaryLinkedDefinitionsByText,
            Comparison<GroupWordsIQ> comparisonGroups,
            Dictionary<int, bool> dictionaryParagraphsEclusions,
            int intMaxLengthDescription,
            bool boolMultipleDocuments,
            List<string> listLinkedDocumentsIds,
            Dispatcher dispatcher)
        {
            Hashtable hashDefinitionTypesToProcess = new Hashtable(){{ "IL", true }};
            LoadResultsTermsDefined(
             dataResult,
             descriptionsIq,
             dictionaryLinkedDefinitionsByText,
             hashDefinitionTypesToProcess,
             comparisonGroups,
             dictionaryParagraphsEclusions,
             intMaxLengthDescription,
             boolMultipleDocuments,
             listLinkedDocumentsIds,
             dispatcher);
        }
    }
}
