/*
 * Configures the shared ignored-item XML writer with the "IgnoredErrors" name and adds no
 * overrides of its own.
 */
using System.Xml.Linq;
using Symenex.IQ.Build;

namespace Symenex.Filters.IgnoredTerms.TermsUsedNotDefined
{
    public class TermsUsedNotDefinedIgnoredErrorXmlDocCreatorFrom3Dot0 : IgnoredItemXmlDocCreator
    {
        public TermsUsedNotDefinedIgnoredErrorXmlDocCreatorFrom3Dot0(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {

        }
    }
}
