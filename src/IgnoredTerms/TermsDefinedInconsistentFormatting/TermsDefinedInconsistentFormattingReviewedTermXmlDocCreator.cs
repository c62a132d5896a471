/*
 * Builds the XML document for reviewed terms by passing the caller's namespace and filter tag,
 * together with the fixed name ReviewedTerms, to the base creator.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedInconsistentFormatting
{
    public class TermsDefinedInconsistentFormattingReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedInconsistentFormattingReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }
    }
}
