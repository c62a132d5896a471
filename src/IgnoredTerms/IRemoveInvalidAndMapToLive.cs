/*
 * Contract for a component that holds a data object, a dispatcher and an ignored-term list, and
 * exposes one parameterless operation.
 */
using Symenex.IQ.Build;
using System.Windows.Threading;

namespace Symenex.Filters.IgnoredTerms
{
    public interface IRemoveInvalidAndMapToLive
    {
        DataObjectIQ DataObjectIQ { get; set; }

        Dispatcher Dispatcher { get; set; }

        void RemoveInvalidAndMapToLive();

		IgnoredTermList IgnoredTermList { get; set; }
    }
}
