/*
 * Specializes IgnoredItemXmlDocCreator for inconsistent-phrase ignored errors by passing the fixed
 * tag "IgnoredErrors" along with the caller's namespace and filter tag.
 */
using System.Xml.Linq;
using Symenex.Filters;

namespace Symenex.Filters.IgnoredTerms.InconsistentPhrases
{
    public class InconsistentPhrasesIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public InconsistentPhrasesIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }
    }
}
