/*
 * Configures the shared ignored-item XML creator for this filter's reviewed terms, passing the
 * caller's namespace and filter tag with the fixed name "ReviewedTerms".
 */
#region Using Directives

using System.Xml.Linq;

#endregion

namespace Symenex.Filters.IgnoredTerms.TermsDefinedAfterUsed
{
    public class TermsDefinedAfterUsedReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedAfterUsedReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {}
    }
}
