/*
 * Sets up the base ignored-item XML creator with the fixed "ReviewedTerms" tag, passing the
 * namespace and filter tag through unchanged.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.UnPairedPunctuation
{
    public class UnPairedPunctuationReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public UnPairedPunctuationReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }
    }
}
