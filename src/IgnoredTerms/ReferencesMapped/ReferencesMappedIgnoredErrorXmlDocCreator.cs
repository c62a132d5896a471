/*
 * Specializes IgnoredItemXmlDocCreator for ignored errors by passing the fixed element name
 * "IgnoredErrors" to the base constructor, together with the caller's namespace and filter tag.
 */
using System.Xml.Linq;
using Symenex.IQ.Build;

namespace Symenex.Filters.IgnoredTerms.ReferencesMapped
{
    public class ReferencesMappedIgnoredErrorXmlDocCreator: IgnoredItemXmlDocCreator
    {
        public ReferencesMappedIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }

    }
}
