/*
 * Specializes IgnoredItemXmlDocCreator for reviewed terms by passing the fixed element name
 * "ReviewedTerms" to the base constructor, with the caller's namespace and filter tag.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesMappedMultipleHits
{
    public class ReferencesMappedMultipleHitsReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public ReferencesMappedMultipleHitsReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }

    }
}
