/*
 * Passes the fixed name "IgnoredErrors" to the base XML creator, together with the caller's
 * namespace and filter tag.
 */
using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesMappedKeyWord
{
    public class ReferencesMappedKeyWordIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public ReferencesMappedKeyWordIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag) 
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }
    }
}
