/*
 * Configures the base XML document creator with the given namespace, the given filter tag and the
 * fixed "IgnoredErrors" value.
 */
using System.Xml.Linq;
using Symenex.IQ.Build;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedDuplicates
{
    public class TermsDefinedDuplicatesIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedDuplicatesIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }
    }
}
