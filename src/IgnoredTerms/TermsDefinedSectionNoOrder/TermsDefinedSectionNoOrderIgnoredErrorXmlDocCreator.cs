/*
 * Passes the fixed name "IgnoredErrors" with the given namespace and filter tag to
 * IgnoredItemXmlDocCreator.
 */
namespace Symenex.Filters.IgnoredTerms.TermsDefinedSectionNoOrder
{
    using System.Xml.Linq;

    public class TermsDefinedSectionNoOrderIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedSectionNoOrderIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag) : base(namespaceToUse, filterTag,
            "IgnoredErrors")
        {
        }
    }
}
