using System.Collections.Generic;
using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// A step that prepares run data before the filters that name it run.
    /// </summary>
    public partial interface IPreProcessor
    {
        string Id { get; }
        string[] PreProcessors { get; }
        eRunScope RunScope { get; }
        void Process(DocumentIQ documentIQ, List<ParagraphIQ> paragraphsIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher);
    }
}
