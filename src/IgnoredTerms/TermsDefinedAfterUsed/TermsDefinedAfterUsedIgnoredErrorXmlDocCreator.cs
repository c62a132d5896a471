/*
 * Builds the ignored-item XML for the defined-after-used filter, and fixes the container name
 * passed to the base creator as IgnoredErrors.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.TermsDefinedAfterUsed
{
    public class TermsDefinedAfterUsedIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public TermsDefinedAfterUsedIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }
    }
}
