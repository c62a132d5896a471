/*
 * Passes the fixed label "ReviewedTerms" to the shared ignored-item XML creator along with the
 * caller's namespace and filter tag, adding no behaviour of its own.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesMappedKeyWord
{
    public class ReferencesMappedKeyWordReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public ReferencesMappedKeyWordReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }

    }
}
