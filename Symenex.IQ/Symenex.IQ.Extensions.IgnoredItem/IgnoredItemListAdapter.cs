using System.Collections.Generic;
using System.Xml.Linq;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.IgnoredItem.Interfaces;

namespace Symenex.IQ.Extensions.IgnoredItem
{
    /// <summary>
    /// Keeps an ignored item list as XML in the Word document's custom XML part for its namespace.
    /// </summary>
    public abstract class IgnoredItemListAdapter
    {
        protected IgnoredItemListAdapter(DocumentIQ documentIQ, XNamespace namespaceToUse,
                                         IgnoredItemFactory ignoredItemFactory,
                                         IIgnoredItemXmlDocCreator ignoredItemXmlDocCreator)
        {
            DocumentIQ = documentIQ;
            NamespaceToUse = namespaceToUse;
            IgnoredItemFactory = ignoredItemFactory;
            IgnoredItemXmlDocCreator = ignoredItemXmlDocCreator;
        }

        public DocumentIQ DocumentIQ { get; private set; }
        public XNamespace NamespaceToUse { get; private set; }
        public IgnoredItemFactory IgnoredItemFactory { get; private set; }
        public IIgnoredItemXmlDocCreator IgnoredItemXmlDocCreator { get; private set; }

        protected abstract string GetXmlString(IEnumerable<IgnoredItem> ignoredItems);

        protected abstract string GetXmlString(IgnoredItem ignoredItem);

        public void DeleteIgnoredItem(int index)
        {
            throw new System.NotImplementedException();
        }
    }
}
