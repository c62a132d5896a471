/*
 * An XML document creator for this filter that passes "ReviewedTerms" to the base as its fixed
 * third argument.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.TermsUsedNotDefined
{
    public class TermsUsedNotDefinedReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsUsedNotDefinedReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag) : base(namespaceToUse, filterTag, "ReviewedTerms") {}
    }
}
