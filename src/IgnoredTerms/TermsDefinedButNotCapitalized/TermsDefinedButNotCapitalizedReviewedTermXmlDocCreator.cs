/*
 * Configures the shared ignored-item XML creator for the not-capitalized filter's reviewed terms,
 * passing the caller's namespace and filter tag with "ReviewedTerms".
 */
#region Using Directives

using System.Xml.Linq;

#endregion

namespace Symenex.Filters.IgnoredTerms.TermsDefinedButNotCapitalized
{
    public class TermsDefinedButNotCapitalizedReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedButNotCapitalizedReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {}
    }
}
