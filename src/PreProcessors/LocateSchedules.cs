/*
 * A single-scope preprocessor that names no prerequisites and holds a comma-separated list of
 * trigger word stems.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Symenex.IQ.Build;

namespace Symenex.Filters.PreProcessors
{
    public class LocateSchedules : IPreProcessor
    {
        private const String DEFAULT_TRIGGERS = "schedule,exhibit,annex,appendi";

        #region --- Public properties

        public string Id { get { return base.GetType().Name; } }
        /// <summary>
        /// An empty array means no other preprocessor has to run before this one.
        /// </summary>
        string[] IPreProcessor.PreProcessors { get { return new string[] { }; } }
        public eRunScope RunScope { get { return eRunScope.Single; } }
        #endregion

        #region --- Public methods

        public void Process(DocumentIQ documentIq, List<ParagraphIQ> paragraphsIq, DataObjectIQ dataObjectIq, Dispatcher dispatcher)
        {
        }
        #endregion
    }
}
