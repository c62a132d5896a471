/*
 * Finds references in the paragraphs listed in run data and adds a copy of each as a group in a
 * DataResult. Process reads the description length, the table-of-contents and table-of-authorities
 * exclusions, the paragraph list and the legislation list. It resets the result scoped to that
 * list, loads the references through ProcessHelpers.GetReferences, and calls
 * RunReleaseFromGui_BasedOn_ExistsInCurrentResults. CreateDataResult also sets the result's
 * comparison groups from DocumentIQ.GetComparisonGroupTextPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Symenex.IQ.Build;

namespace Symenex.Filters
{
    class ReferencesDetected : IFilter
    {
        public string Id
        {
            get
            {
                return this.GetType().Name;
            }
        }

        public string[] PreProcessors
        {
            get
            {
                return new string[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP", "LocateTermsDefintionsUncapitalized", "TermsUsedNotDefined" };
            }
        }

        public eRunScope RunScope
        {
            get
            {
                return eRunScope.Document;
            }
        }

        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            
            var result = new DataResult(Id, dispatcher);
            result.ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition();
            result.RemoveChildless = true;

            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }
            result.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);
            return result;
        }
        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            // Read and unboxed, so the key must hold an int, but the value is not passed to the
            // loader.
            var intMaxLengthDescription = (int)dataObjectIQ.GetRunData("rd_intMaxLengthDescription");

            var dictionaryParagraphsTOC = (Dictionary<int, bool>)dataObjectIQ.GetRunData("rd_dictionary_toc_paragraphs");
            var dictionaryParagraphsTOA = (Dictionary<int, bool>)dataObjectIQ.GetRunData("rd_dictionary_toa_paragraphs");

            // This list decides which paragraphs are searched and is also the scope passed to the
            // reset below.
            var paragraphsChanged = (List<ParagraphIQ>)dataObjectIQ.GetRunData("rd_list_paragraphs_to_process");

            var dictionaryParagraphsExclusions = new Dictionary<int, bool>();
            // The legislation list is forwarded unchanged to GetReferences.
            var legislationsFound = Common.GetLegislationsList(dataObjectIQ);

            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryParagraphsTOC);
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryParagraphsTOA);

            dataResult.RunReset_ExistsInCurrentResults(paragraphsChanged);

            LoadResults_ReferencesDetected(dataResult, paragraphsChanged, dictionaryParagraphsExclusions, dispatcher, legislationsFound);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }

        private static void LoadResults_ReferencesDetected(DataResult dataResult, List<ParagraphIQ> paragraphsChanged, Dictionary<int, bool> dictionaryParagraphsExclusions, Dispatcher dispatcher, List<GroupWordsIQ> legislationsFound)
        {
            // Reset on every load, so these values hold even if the DataResult was configured
            // differently after creation.
            dataResult.RemoveChildless = true;
            dataResult.RemoveResultChildrenCount = 0;

            // Only the keys of the dictionary GetReferences returns are used; its values are
            // discarded.
            var summaries = ProcessHelpers.GetReferences(paragraphsChanged, dictionaryParagraphsExclusions, dispatcher, legislationsFound).Keys.ToList<GroupWordsIQ>();
            for (var summariesIndex = 0; summariesIndex < summaries.Count; summariesIndex++)
            {
                // A new group is built from each summary's Words with the Numbering type instead
                // of adding the summary object itself.
                var cloneGroupWordsIQ = new GroupWordsIQ(summaries[summariesIndex].Words, eGroupWordsIQType.Numbering, dispatcher);
                dataResult.AddGroupWordsIQ(ref cloneGroupWordsIQ);
            }
            summaries.Clear();
        }

        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            throw new NotImplementedException();
        }

        public DataResult CachedDataResult
        {
            get { throw new NotImplementedException(); }
        }
    }
}
