/*
 * An XML document creator for unpaired punctuation that passes "IgnoredErrors" to the base as its
 * fixed third argument.
 */
using System.Xml.Linq;
namespace Symenex.Filters.IgnoredTerms.UnPairedPunctuation
{
    public class UnPairedPunctuationIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        public UnPairedPunctuationIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag) : base(namespaceToUse, filterTag, "IgnoredErrors") {}
    }
}
