/*
 * Specializes IgnoredItemXmlDocCreator for inconsistent-numbering reviewed terms by passing the
 * fixed tag "ReviewedTerms" along with the caller's namespace and filter tag.
 */
using System.Xml.Linq;
using Symenex.Filters;

namespace Symenex.Filters.IgnoredTerms.InconsistentNumbering
{
    public class InconsistentNumberingReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public InconsistentNumberingReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }
    }
}
