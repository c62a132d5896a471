/*
 * Builds the XML for reviewed inconsistent-phrase terms, reusing the ignored-item document builder
 * under a "ReviewedTerms" tag.
 */
using System.Xml.Linq;
using System.Xml.XPath;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.Properties;
using Symenex.IQ.Extensions.IgnoredItem;

namespace Symenex.Filters.IgnoredTerms.InconsistentPhrases
{
    public class InconsistentPhrasesReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public InconsistentPhrasesReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag) : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }
    }
}
