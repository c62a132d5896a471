/*
 * Rebuilds IgnoredTerm objects from serialized text and creates new ones for terms the user
 * chooses to ignore. GetIgnoredItems scans the text for each TermsUsedNotDefinedIgnoredError
 * element, building its tags from the base class's StartTag and EndTag. It hands the inner text of
 * each element to GetIgnoredItem, which reads Id, Term and PositionedParagraphId. New terms store
 * a 64-bit hash of the cleaned term text rather than the text itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.IgnoredItem;

namespace Symenex.Filters.IgnoredTerms.TermsUsedNotDefined
{
    public class TermsUsedNotDefinedIgnoredTermFactory : IgnoredItemFactory
    {
        protected readonly string TermStartTag = string.Format("{0}Term{1}", StartTag, EndTag);
        protected readonly string TermEndTag = string.Format("{0}/Term{1}", StartTag, EndTag);

        public override IgnoredItem GetIgnoredItem(string ignoredErrorXml)
        {
            // The Guid constructor throws if the Id text is not in a valid GUID format.
            Guid id = new Guid(GetValue(ignoredErrorXml, IdStartTag, IdEndTag));
            var term = GetValue(ignoredErrorXml, TermStartTag, TermEndTag);
            string positionedParagraphId = GetValue(ignoredErrorXml, PositionedParagraphIdStartTag, PositionedParagraphIdEndTag);
            IgnoredTerm i = new IgnoredTerm(id) { Term = new Term(term), SerializedPositionedParagraphId = positionedParagraphId };
            return i;
        }

        internal IgnoredTerm CreateIgnoredTerm(GroupWordsIQ termToIgnore, Document document, DataObjectIQ dataObjectIQ)
        {
            string userWhoIgnoredError = string.Empty;

            string term = Common.RemoveInvalidXmlChars(termToIgnore.TextAll).Trim();
            var term1 = new Term(term);
            // Null or empty text stays empty; otherwise the text is replaced by the string form of
            // GetHashCode64.
            term1.Text = string.IsNullOrEmpty(term1.Text) ? string.Empty : term1.Text.GetHashCode64().ToString();

            // An empty string fills the paragraph id slot and document.Parent.UserName fills the
            // user slot of the private overload.
            return CreateIgnoredTerm(userWhoIgnoredError, term1, document.Parent.UserName);
        }

        private IgnoredTerm CreateIgnoredTerm(string paragraphId, Term term, string userWhoIgnoredError)
        {
            // Each call gets a fresh Guid and the current local time.
            return new IgnoredTerm(Guid.NewGuid()) { Term = term, SerializedPositionedParagraphId = paragraphId, DateWhenItemWasIgnored = DateTime.Now, UserWhoIgnoredItem = userWhoIgnoredError };
        }

        public override IEnumerable<IgnoredItem> GetIgnoredItems(string ignoredItemXml)
        {
            List<IgnoredTerm> termsUsedNotDefinedIgnoredErrors = new List<IgnoredTerm>();
            string termsUsedNotDefinedIgnoredErrorStartingTagEncoded = string.Format("{0}TermsUsedNotDefinedIgnoredError{1}", StartTag, EndTag);
            string termsUsedNotDefinedIgnoredErrorClosingTagEncoded = string.Format("{0}/TermsUsedNotDefinedIgnoredError{1}", StartTag, EndTag);

            // Both searches use ordinal comparison, and each closing tag is taken as the first one
            // found in the current string.
            int startIndex = ignoredItemXml.IndexOf(termsUsedNotDefinedIgnoredErrorStartingTagEncoded, StringComparison.Ordinal);
            int endIndex = ignoredItemXml.IndexOf(termsUsedNotDefinedIgnoredErrorClosingTagEncoded, StringComparison.Ordinal);

            string substringToUse = ignoredItemXml;
            // Stops when no further opening tag is found, so input without that tag yields an
            // empty list.
            while (startIndex != -1)
            {
                var item = substringToUse.Substring(startIndex + termsUsedNotDefinedIgnoredErrorStartingTagEncoded.Length,
                                                    endIndex - (startIndex + termsUsedNotDefinedIgnoredErrorStartingTagEncoded.Length));

                termsUsedNotDefinedIgnoredErrors.Add(GetIgnoredItem(item) as IgnoredTerm);
                // Cuts the string just past the closing tag; e.g. with a closing tag of length 11
                // at index 40, the next search starts at offset 51 of the current string.
                substringToUse = substringToUse.Substring(termsUsedNotDefinedIgnoredErrorClosingTagEncoded.Length + endIndex);
                startIndex = substringToUse.IndexOf(termsUsedNotDefinedIgnoredErrorStartingTagEncoded, StringComparison.Ordinal);
                endIndex = substringToUse.IndexOf(termsUsedNotDefinedIgnoredErrorClosingTagEncoded, StringComparison.Ordinal);
            }
            return termsUsedNotDefinedIgnoredErrors;
        }
    }
}
