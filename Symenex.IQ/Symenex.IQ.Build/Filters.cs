using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// Loads shared result trees from lists of found word groups.
    /// </summary>
    public static partial class Filters
    {
        public static void LoadResults(DataResult dataResult, List<GroupWordsIQ> groupWords, SortedList<string, List<GroupWordsIQ>> groupWordsSided, Comparison<GroupWordsIQ> comparisonGroups, Dictionary<string, string> dictionaryDescriptions, Dispatcher dispatcher) { throw new NotImplementedException(); }
        public static void LoadResultsProperNouns(DataResult dataResult, SortedList<string, List<GroupWordsIQ>> groupWordsSided, Comparison<GroupWordsIQ> comparisonGroups, Dispatcher dispatcher) { throw new NotImplementedException(); }
    }
}
