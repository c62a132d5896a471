/*
 * Fixes the root element name to "IgnoredErrors" and otherwise reuses the base creator's
 * serialization unchanged, with the given namespace and filter tag.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.InconsistentNumbering
{
    public class InconsistentNumberingIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public InconsistentNumberingIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag) : base(namespaceToUse,
                                                                                     filterTag, "IgnoredErrors")
        {
        }
    }
}
