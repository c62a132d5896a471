/*
 * Passes the fixed name "ReviewedTerms" to the base XML creator, together with the caller's
 * namespace and filter tag.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesMappedDocument
{
    public class ReferencesMappedDocumentReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public ReferencesMappedDocumentReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }
    }
}
