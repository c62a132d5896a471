/*
 * Builds an XmlDocument with a single root element, named by rootNodeName in the given namespace,
 * whose only content is text. That text is an ignored-items fragment: each item becomes an element
 * named by the filter tag, holding Id, PositionedParagraphId, Term and ParentTerm child elements,
 * and the whole is placed into the TextExtended.WORD_NAMESPACE_WRAPPER format. The single-item and
 * list overloads share CreateRootNode and differ only in how the fragment string is built.
 * Subclasses can override GetXmlString for a list or GetXmlStringWithoutMainWrapper for one item
 * to change that fragment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.IgnoredItem;
using Symenex.IQ.Extensions.IgnoredItem.Interfaces;
using TextExtended = Symenex.IQ.Build.TextExtendedIQ;

namespace Symenex.Filters.IgnoredTerms
{
    /// <summary>
    ///   Uses XmlDocument and Namespace to make the XmlDocument for an ignored item.
    /// </summary>
    public abstract class IgnoredItemXmlDocCreator : IIgnoredItemXmlDocCreator
    {
        private readonly IgnoredTerm _ignoredTerm;
        private readonly XNamespace _namespaceToUse;
        /// <summary>
        /// Element name that wraps each serialized item; IgnoredTermFactory.FilterTag must hold the
        /// same value to find these blocks again.
        /// </summary>
        protected string _filterTag;
        private readonly string _rootNodeName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="namespaceToUse"></param>
        /// <param name="filterTag"></param>
        /// <param name="rootNodeName">The key is generally "IgnoredErrors".</param>
        public IgnoredItemXmlDocCreator(XNamespace namespaceToUse, string filterTag, string rootNodeName = "IgnoredErrors")
        {
            _namespaceToUse = namespaceToUse;
            _filterTag = filterTag;
            _rootNodeName = rootNodeName;
        }


        public string RootNodeName
        {
            get { return _rootNodeName; }
        }

        public XmlDocument GetXmlDoc()
        {
            var xmlDoc = new XmlDocument();
            XmlNode root = CreateRootNode(xmlDoc);
            CreateElementNode(root, _ignoredTerm);
            return xmlDoc;
        }

        private XmlNode CreateRootNode(XmlDocument doc)
        {
            // The root is the document element, created with the namespace URI taken from
            // _namespaceToUse.NamespaceName; no other elements are added to the document.
            XmlNode root = doc.CreateElement(_rootNodeName, _namespaceToUse.NamespaceName);
            doc.AppendChild(root);
            return root;
        }

        private void CreateElementNode(XmlNode root, IgnoredTerm ignoredTerm)
        {
            // Assigning InnerText escapes the markup, so the root holds "&lt;Id&gt;..." text; the
            // factory reads it back by searching for those escaped tags.
            root.InnerText = GetXmlString(ignoredTerm);
        }


        protected string GetXmlString(IgnoredTerm ignoredTerm)
        {
            // The per-item fragment fills the {0} slot of the wrapper format, so the wrapper is
            // applied once around the item.
            return string.Format(TextExtended.WORD_NAMESPACE_WRAPPER, GetXmlStringWithoutMainWrapper(ignoredTerm));
        }

        /// <summary>
        ///   Used when the iqdefinednotused is masking the ignored term.
        /// </summary>
        public XmlDocument GetXmlDoc(IgnoredItem ignoredItem)
        {
            if (ignoredItem == null)
            {
                throw new ArgumentNullException("IgnoredItem is null");
            }
            // Builds the same single-root document as the list overload, but with one item's
            // fragment as its text.
            var xmlDoc = new XmlDocument();
            XmlNode root = CreateRootNode(xmlDoc);
            CreateElementNode(root, ignoredItem as IgnoredTerm);
            return xmlDoc;
        }

        /// <summary>
        ///   Used when Ignoring by paragraph or by Section. 
        /// </summary>
        public XmlDocument GetXmlDoc(IEnumerable<IgnoredItem> ignoredTerms)
        {
            if (ignoredTerms == null)
            {
                throw new ArgumentNullException("IgnoredTerms is null");
            }
            // An empty sequence still produces a root whose text is the wrapper format with an
            // empty fragment.
            var xmlDoc = new XmlDocument();
            XmlNode root = CreateRootNode(xmlDoc);
            CreateElementNode(root, ignoredTerms);
            return xmlDoc;
        }

        private void CreateElementNode(XmlNode root, IEnumerable<IgnoredItem> ignoredTerms)
        {
            root.InnerText = GetXmlString(ignoredTerms);
        }


        /// <summary>
        /// Item fragments are concatenated with no separator and wrapped once; two items give
        /// "&lt;Tag&gt;...&lt;/Tag&gt;&lt;Tag&gt;...&lt;/Tag&gt;" inside one wrapper. Items are
        /// cast to IgnoredTerm before serializing.
        /// </summary>
        protected virtual string GetXmlString(IEnumerable<IgnoredItem> ignoredTerms)
        {
            var xmlStringBuilder = new StringBuilder();
            foreach (var ignoredItem in ignoredTerms)
            {
                xmlStringBuilder.Append(GetXmlStringWithoutMainWrapper(ignoredItem as IgnoredTerm));
            }

            return string.Format(TextExtended.WORD_NAMESPACE_WRAPPER, xmlStringBuilder);
        }


        protected virtual string GetXmlStringWithoutMainWrapper(IgnoredTerm ignoredTerm)
        {
            // For a filter tag "Tag" this gives "<Tag>{0}</Tag>", into which the child elements
            // are formatted.
            string ignoredTermTagWithSubstitutions = "<" + _filterTag + ">{0}</" + _filterTag + ">";

            var sb = new StringBuilder();
            // Values are concatenated without escaping. Term and ParentTerm must be non-null,
            // since their Text is read directly.
            sb.Append(string.Format("<Id>{0}</Id>", ignoredTerm.Id));
            sb.Append(string.Format("<PositionedParagraphId>{0}</PositionedParagraphId>",
                                    ignoredTerm.SerializedPositionedParagraphId));
            sb.Append(string.Format("<Term>{0}</Term>", ignoredTerm.Term.Text));

            sb.Append(string.Format("<ParentTerm>{0}</ParentTerm>", ignoredTerm.ParentTerm.Text));

            return string.Format(ignoredTermTagWithSubstitutions, sb);
        }
    }
}
