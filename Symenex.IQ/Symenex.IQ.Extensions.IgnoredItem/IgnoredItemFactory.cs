using System;
using System.Collections.Generic;

namespace Symenex.IQ.Extensions.IgnoredItem
{
    /// <summary>
    /// Reads ignored items back from the escaped XML text kept in the document.
    /// </summary>
    public abstract class IgnoredItemFactory
    {
        public const string StartTag = "&lt;";
        public const string EndTag = "&gt;";
        protected readonly string IdStartTag = StartTag + "Id" + EndTag;
        protected readonly string IdEndTag = StartTag + "/Id" + EndTag;
        protected readonly string PositionedParagraphIdStartTag = StartTag + "PositionedParagraphId" + EndTag;
        protected readonly string PositionedParagraphIdEndTag = StartTag + "/PositionedParagraphId" + EndTag;

        public abstract IgnoredItem GetIgnoredItem(string ignoredItemXml);

        public abstract IEnumerable<IgnoredItem> GetIgnoredItems(string ignoredItemXml);

        /// <summary>
        /// The text between the first start tag and the end tag after it; empty when either is missing.
        /// </summary>
        public static string GetValue(string xml, string startTag, string endTag)
        {
            int start = xml.IndexOf(startTag, StringComparison.Ordinal);
            if (start < 0)
            {
                return string.Empty;
            }
            start += startTag.Length;
            int end = xml.IndexOf(endTag, start, StringComparison.Ordinal);
            return end < 0 ? string.Empty : xml.Substring(start, end - start);
        }
    }
}
