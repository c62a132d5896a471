using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Symenex.Filters.PreProcessors;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions;

namespace Symenex.Filters
{
    /// <summary>
    /// Filter that shows the terms used but not defined, grouped by category, as proper-noun
    /// results. Its Id is the class name.
    /// </summary>
    public class ProperNouns : IFilter
    {
        private DataObjectIQ _dataObjectIQ;
        private Dispatcher _dispatcher { get; set; }
        public object Document { get; set; }
        public string Id
        {
            get { return this.GetType().Name; }
        }

        /// <summary>
        /// Names of the preprocessors this filter depends on, listed in the order given.
        /// </summary>
        public string[] PreProcessors
        {
            get
            {
                return new[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", 
                    "LoadDefinitionParagraphsPP", "LocateTermsDefintionsUncapitalized", "TermsUsedNotDefined" };
            }
        }

        public eRunScope RunScope
        {
            get { return eRunScope.AllStories; }
        }

        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            // Empty parent nodes are removed. The description caption is stored under Id, and a
            // later call overwrites the earlier caption.
            var dataResult = new DataResult(Id, dispatcher) { RemoveChildless = true, RemoveResultChildrenCount = 2, ResultComparisonGroups = DocumentIQ.GetComparisonGroupTextPosition()};

            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            else
                DataObjectIQ.DataDescriptions[Id] = stringCaption;

            dataResult.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);
            return dataResult;
        }

        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            const string logId = "ProperNouns Filter:";

            _dataObjectIQ = dataObjectIQ;
            _dispatcher = dispatcher;

            // Builds the shared terms-used-not-defined cache before it is read below.
            Common.CreateAndCacheTermsUsedNotDefinedList(dataObjectIQ, dispatcher);

            // Get a "deep copy" of the cached terms used list
            DataResult cachedTermsUsedNotDefined = Common.GetCachedTermsUsedNotDefinedByCategory(_dataObjectIQ);
            SortedList<string, List<GroupWordsIQ>> termsUsedNotDefinedSorted = new SortedList<string, List<GroupWordsIQ>>();

            // Convert from Results to List<GroupWords>
            foreach (var key in cachedTermsUsedNotDefined.Results.Keys.ToList())
            {
                // For the GUI the GroupWordsIQ "LegislationWithInstances" is not visible, since all LocateInstances "inherit" the instances defined in the LegislationWithInstances GroupWordsIQ
                if (key.Text == "LegislationWithInstances")
                    continue;

                // SortedList.Add throws if two result keys have the same text.
                termsUsedNotDefinedSorted.Add(key.Text, key.Children.Keys.ToList());
            }

            Common.LogGroupWordsSided(logId, 0, termsUsedNotDefinedSorted, "", WordIQ.Info + " " + WordIQ.GroupWords + " for category: {0}");

            // We added the Visible property so RunReset() is called as a normal RunReset() would; RunResetExistsInCurrentResults() and RunReleaseFromGui_BasedOn_ExistsInCurrentResults() replaces it. 
            dataResult.RunReset_ExistsInCurrentResults(dataObjectIQ);


            Symenex.IQ.Build.Filters.LoadResultsProperNouns(dataResult, termsUsedNotDefinedSorted, DocumentIQ.GetComparisonGroupTextPosition(), dispatcher);

            // We added the Visible property so RunReset() is called as a normal RunReset() would; RunResetExistsInCurrentResults() and RunReleaseFromGui_BasedOn_ExistsInCurrentResults() replaces it. 
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();

            // Marks that the first load is done.
            dataResult.FirstLoad = false;
        }

        public void LoadResults(DataResult dataResult, bool loadAll)
        {
        }

        public DataResult CachedDataResult
        {
            // This filter keeps no cached result of its own.
            get { return null; }
        }
    }
}
