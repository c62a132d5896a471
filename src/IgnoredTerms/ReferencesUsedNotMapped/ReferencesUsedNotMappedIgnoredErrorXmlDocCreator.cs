/*
 * Builds the XML document for this filter's ignored errors, passing the fixed element name
 * "IgnoredErrors" to the shared base creator.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesUsedNotMapped
{
    public class ReferencesUsedNotMappedIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public ReferencesUsedNotMappedIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }
    }
}
