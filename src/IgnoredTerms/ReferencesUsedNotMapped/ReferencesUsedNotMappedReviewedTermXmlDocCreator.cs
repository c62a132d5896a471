/*
 * Builds the ignored-item XML for reviewed terms of the unmapped-references filter, and fixes the
 * container name passed to the base creator as ReviewedTerms.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesUsedNotMapped
{
    public class ReferencesUsedNotMappedReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public ReferencesUsedNotMappedReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }
    }
}
