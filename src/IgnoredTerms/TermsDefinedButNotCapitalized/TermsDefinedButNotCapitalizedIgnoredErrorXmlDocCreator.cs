/*
 * Configures the shared ignored-item XML creator for this filter's ignored errors, passing the
 * caller's namespace and filter tag with the fixed name "IgnoredErrors".
 */
#region Using Directives

using System.Xml.Linq;

#endregion

namespace Symenex.Filters.IgnoredTerms.TermsDefinedButNotCapitalized
{
    public class TermsDefinedButNotCapitalizedIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedButNotCapitalizedIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        { }
    }
}
