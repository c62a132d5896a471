/*
 * Builds the XML document for this filter's reviewed terms, passing the fixed element name
 * "ReviewedTerms" to the shared base creator.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesToLegislation
{
    public class ReferencesToLegislationReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public ReferencesToLegislationReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }
    }
}
