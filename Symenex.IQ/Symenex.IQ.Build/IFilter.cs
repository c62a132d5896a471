using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// A document check: names its preprocessors, builds its result tree and fills it.
    /// </summary>
    public partial interface IFilter
    {
        string Id { get; }
        string[] PreProcessors { get; }
        eRunScope RunScope { get; }
        DataResult CachedDataResult { get; }
        DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher);
        void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher);
    }
}
