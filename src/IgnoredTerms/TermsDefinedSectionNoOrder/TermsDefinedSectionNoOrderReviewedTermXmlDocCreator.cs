/*
 * Configures the shared ignored-item XML writer with the "ReviewedTerms" name, passing the
 * namespace and filter tag through unchanged.
 */
using System.Xml.Linq;
using Symenex.IQ.Build;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedSectionNoOrder
{
    public class TermsDefinedSectionNoOrderReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedSectionNoOrderReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {

        }
    }
}
