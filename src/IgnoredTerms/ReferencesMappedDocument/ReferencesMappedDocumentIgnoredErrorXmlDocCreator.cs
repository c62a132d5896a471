/*
 * Passes the fixed name "IgnoredErrors" to the base XML creator, together with the caller's
 * namespace and filter tag.
 */
using System.Windows.Threading;
using Symenex.IQ.Build;
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesMappedDocument
{
    public class ReferencesMappedDocumentIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public ReferencesMappedDocumentIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }
    }
}
