using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// The result tree of one filter: parents, each with its children.
    /// </summary>
    public partial class DataResult : IDisposable
    {
        public DataResult(string id, Dispatcher dispatcher) { throw new NotImplementedException(); }

        public string Id { get; private set; }
        public Dispatcher Dispatcher { get; private set; }
        public string Header { get; set; }
        public bool FirstLoad { get; set; }
        public bool RemoveChildless { get; set; }
        public int RemoveResultChildrenCount { get; set; }
        public Comparison<GroupWordsIQ> ResultComparisonGroups { get; set; }
        public Dictionary<int, Dictionary<string, object[]>> DataDelegates { get; set; }
        public Dictionary<GroupWordsIQ, GroupWordsIQ> Results { get; private set; }
        public ObservableCollection<GroupWordsIQ> ResultsWatch { get; private set; }

        public GroupWordsIQ AddGroupWordsIQ(ref GroupWordsIQ groupWordsIQ) { throw new NotImplementedException(); }
        public void RemoveGroupWordsIQ(GroupWordsIQ groupWordsIQ, Dispatcher dispatcher) { throw new NotImplementedException(); }
        public void RemoveGroupWordsIQFromLevel(GroupWordsIQ groupWordsIQ) { throw new NotImplementedException(); }
        public void RemoveGroupWordsIQFromLevelZero(GroupWordsIQ groupWordsIQ) { throw new NotImplementedException(); }
        public void RemoveGroupWordsIQFromLevelOne(GroupWordsIQ groupWordsIQ) { throw new NotImplementedException(); }
        public void RunReset_ExistsInCurrentResults(object scope) { throw new NotImplementedException(); }
        public void RunReleaseFromGui_BasedOn_ExistsInCurrentResults() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
    }
}
