/*
 * Passes the fixed label "IgnoredErrors" to the shared ignored-item XML creator along with the
 * caller's namespace and filter tag, adding no behaviour of its own.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesMappedMultipleHits
{
    public class ReferencesMappedMultipleHitsIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public ReferencesMappedMultipleHitsIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }

    }
}
