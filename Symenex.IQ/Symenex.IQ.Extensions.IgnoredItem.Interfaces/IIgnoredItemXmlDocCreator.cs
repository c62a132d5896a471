using System.Collections.Generic;
using System.Xml;

namespace Symenex.IQ.Extensions.IgnoredItem.Interfaces
{
    /// <summary>
    /// Builds the XML document that stores ignored items.
    /// </summary>
    public interface IIgnoredItemXmlDocCreator
    {
        string RootNodeName { get; }
        XmlDocument GetXmlDoc(IgnoredItem ignoredItem);
        XmlDocument GetXmlDoc(IEnumerable<IgnoredItem> ignoredItems);
    }
}
