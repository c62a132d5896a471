/*
 * Supplies the serialized form of ignored terms to the base adapter by delegating to the injected
 * IIgnoredItemXmlDocCreator. Both overrides return the resulting document's InnerXml, which is the
 * root element markup with its escaped text content.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.IgnoredItem;
using Symenex.IQ.Extensions.IgnoredItem.Interfaces;

namespace Symenex.Filters.IgnoredTerms
{
    public class IgnoredTermListAdapter : IgnoredItemListAdapter
    {
        public IgnoredTermListAdapter(DocumentIQ documentIQ, XNamespace namespaceToUse,
                                      IgnoredItemFactory termsUsedNotDefinedIgnoredItemFactory,
                                      IIgnoredItemXmlDocCreator ignoredItemXmlDocCreator)
            : base(documentIQ, namespaceToUse, termsUsedNotDefinedIgnoredItemFactory,
                           ignoredItemXmlDocCreator)
        {
        }


        protected override string GetXmlString(IEnumerable<IgnoredItem> ignoredTerms)
        {
            XmlDocument ignoredTermsXml = IgnoredItemXmlDocCreator.GetXmlDoc(ignoredTerms);
            return ignoredTermsXml.InnerXml;
        }

        protected override string GetXmlString(IgnoredItem ignoredItem)
        {
            XmlDocument ignoredTermsXml = IgnoredItemXmlDocCreator.GetXmlDoc(ignoredItem);
            return ignoredTermsXml.InnerXml;
        }
    }
}
