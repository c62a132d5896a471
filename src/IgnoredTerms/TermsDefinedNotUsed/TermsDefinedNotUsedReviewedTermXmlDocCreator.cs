/*
 * Passes the fixed name "ReviewedTerms" with the given namespace and filter tag to
 * IgnoredItemXmlDocCreator.
 */
namespace Symenex.Filters.IgnoredTerms.TermsDefinedNotUsed
{
    using System.Xml.Linq;

    public class TermsDefinedNotUsedReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedNotUsedReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag) : base(namespaceToUse, filterTag,
            "ReviewedTerms")
        {
        }
    }
}
