/*
 * Builds XML for ignored inconsistent-formatting errors by giving the shared ignored-item creator
 * the namespace, the filter tag and the name IgnoredErrors.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedInconsistentFormatting
{
    public class TermsDefinedInconsistentFormattingIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedInconsistentFormattingIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }
    }
}
