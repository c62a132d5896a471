/*
 * Builds the XML document for ignored errors by passing the namespace, the filter tag and the
 * fixed name IgnoredErrors to the base creator.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedNotUsed
{
    public class TermsDefinedNotUsedIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedNotUsedIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }
    }
}
