using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.IgnoredItem.Interfaces;

namespace Symenex.IQ.Extensions.IgnoredItem
{
    /// <summary>
    /// Keeps an ignored item list as XML in the Word document's custom XML part for its namespace,
    /// so the list survives saving and reopening the document.
    /// </summary>
    public abstract class IgnoredItemListAdapter
    {
        private readonly List<IgnoredItem> _storedItems = new List<IgnoredItem>();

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

        /// <summary>
        /// The items kept in the document's part for this namespace; none when there is no part.
        /// </summary>
        public List<IgnoredItem> LoadIgnoredItems()
        {
            _storedItems.Clear();
            var part = DocumentIQ.WordDocument.CustomXMLParts.SelectByNamespace(NamespaceToUse.NamespaceName).FirstOrDefault();
            if (part != null)
            {
                _storedItems.AddRange(IgnoredItemFactory.GetIgnoredItems(part.XML));
            }
            return _storedItems.ToList();
        }

        public void AddIgnoredItem(IgnoredItem ignoredItem)
        {
            _storedItems.Add(ignoredItem);
            Store();
        }

        public void DeleteIgnoredItem(int index)
        {
            _storedItems.RemoveAt(index);
            Store();
        }

        public void DeleteAll()
        {
            _storedItems.Clear();
            Store();
        }

        /// <summary>
        /// Replaces the document's part for this namespace with the current items; an empty list
        /// leaves no part.
        /// </summary>
        private void Store()
        {
            var parts = DocumentIQ.WordDocument.CustomXMLParts;
            foreach (var part in parts.SelectByNamespace(NamespaceToUse.NamespaceName))
            {
                part.Delete();
            }
            if (_storedItems.Count > 0)
            {
                parts.Add(GetXmlString(_storedItems));
            }
        }
    }
}
