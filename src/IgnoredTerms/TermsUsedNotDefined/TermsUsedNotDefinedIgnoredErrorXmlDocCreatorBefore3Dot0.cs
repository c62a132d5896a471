/*
 * Writes an ignored term as a TermsUsedNotDefinedIgnoredError element with Id,
 * PositionedParagraphId and Term children, using the "IgnoredErrors" name given to the base
 * creator.
 */
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Symenex.IQ.Build;

namespace Symenex.Filters.IgnoredTerms.TermsUsedNotDefined
{
    public class TermsUsedNotDefinedIgnoredErrorXmlDocCreatorBefore3Dot0 : IgnoredItemXmlDocCreator
    {
        public TermsUsedNotDefinedIgnoredErrorXmlDocCreatorBefore3Dot0(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {

        }

        protected override string GetXmlStringWithoutMainWrapper(IgnoredTerm ignoredTerm)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(string.Format("<Id>{0}</Id>", ignoredTerm.Id));
            stringBuilder.Append(string.Format("<PositionedParagraphId>{0}</PositionedParagraphId>", ignoredTerm.SerializedPositionedParagraphId));
            // Only the term's Text is written; other members of IgnoredTerm, such as the ignoring
            // user and date, are left out of this element.
            stringBuilder.Append(string.Format("<Term>{0}</Term>", ignoredTerm.Term.Text));

            return string.Format("<TermsUsedNotDefinedIgnoredError>{0}</TermsUsedNotDefinedIgnoredError>", stringBuilder);
        }
    }
}
