/*
 * Builds XML for reviewed duplicate terms by giving the shared ignored-item creator the namespace,
 * the filter tag and the name ReviewedTerms.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedDuplicates
{
    public class TermsDefinedDuplicatesReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedDuplicatesReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag) : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }
    }
}
