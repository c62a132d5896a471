// Stand-in for Word (the host program cannot run here): the document's custom XML parts.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// One custom XML part kept in the document.
    /// </summary>
    public class CustomXMLPart
    {
        private readonly CustomXMLParts _parts;

        internal CustomXMLPart(CustomXMLParts parts, string xml)
        {
            _parts = parts;
            XML = xml;
        }

        public string XML { get; private set; }

        public string NamespaceURI
        {
            get { return XElement.Parse(XML).Name.NamespaceName; }
        }

        public void Delete()
        {
            _parts.Items.Remove(this);
        }
    }

    /// <summary>
    /// The custom XML parts of a document; Document.Save writes them into the .docx.
    /// </summary>
    public class CustomXMLParts
    {
        internal readonly List<CustomXMLPart> Items = new List<CustomXMLPart>();

        public CustomXMLPart Add(string xml)
        {
            var part = new CustomXMLPart(this, xml);
            Items.Add(part);
            return part;
        }

        public List<CustomXMLPart> SelectByNamespace(string namespaceURI)
        {
            return Items.Where(part => part.NamespaceURI == namespaceURI).ToList();
        }
    }

    public partial class Document
    {
        private readonly CustomXMLParts _customXMLParts = new CustomXMLParts();

        public CustomXMLParts CustomXMLParts
        {
            get { return _customXMLParts; }
        }
    }
}
