/*
 * Exercises the engine's rules on small documents written by Docx, checking each result either
 * through a Check, which runs a named filter, or through a Host's DocumentIQ directly. Actions
 * taken with Check.Do save the document, so a later Check on the same path sees them. Each test
 * gets its own temp folder and user data file from DocTest. Expected lists are sorted wherever a
 * test only checks membership.
 */
using System;
using System.Linq;
using Symenex.IQ.Build;
using Xunit;

namespace Symenex.Tests
{
    /// <summary>
    /// The rules the jobs rest on, related cases together.
    /// </summary>
    public class RuleTests : DocTest
    {
        [Fact]
        public void DefinitionPatterns()
        {
            var check = new Check(Docx(
                "\"Seller\" means ABC Limited and \"Buyer\" shall mean XYZ Limited.",
                "“Goods” has the meaning given below.",
                "The price (the \"Purchase Price\") is fixed.",
                "**Business Day** means a weekday.",
                "The word \"goods\" and \"It\" are no terms.",
                "Definitions",
                "|Escrow Agent|the bank|",
                "Other",
                "|Loan Note|a note|"), "TermsDefined");
            // "Loan Note" sits in a table under "Other" rather than "Definitions", and is expected
            // to be absent. The lower-case "goods" and "It" are expected absent as well, while
            // “Goods” with curly quotes is found.
            Assert.Equal(new[] { "Business Day", "Buyer", "Escrow Agent", "Goods", "Purchase Price", "Seller" }, check.Parents.OrderBy(text => text));
        }

        [Fact]
        public void WordsSentencesAndFormatting()
        {
            var host = new Example.Host(Docx("Mr. Smith of ABC Ltd. pays **£1,000.50** for __long-term__ U.S. goods (see //McDonald//). Payment is due on 12/2019."));
            var sentences = host.DocumentIQ.StoriesParagraphsAll[0].Sentences.Select(sentence => string.Join(" ", sentence.Words.Where(word => word.WordType != eWordType.Space).Select(word =>
                word.Text + ":" + (int)word.WordType + (word.Bold ? "B" : "") + (word.Italic ? "I" : "") + (word.Underline ? "U" : "") + (word.Capitalized ? "C" : "")
                + (word.CapitalizedMixed ? "M" : "") + (word.Uppercase ? "A" : "") + (word.Abbreviation ? "." : "") + (word.Numeric ? "N" : ""))));
            // The bold "£1,000.50" splits into a type 6 "£" and a type 2 number. The second
            // sentence ends in the paragraph mark "\r", type 8.
            Assert.Equal(new[]
            {
                "Mr:1C. .:4 Smith:1C of:1 ABC:1A Ltd:1C. .:4 pays:1 £:6B 1,000.50:2BN for:1 long:1U -:5U term:1U U.S:1A. .:4 goods:1 (:4 see:1 McDonald:1IM ):4 .:4",
                "Payment:1C is:1 due:1 on:1 12/2019:2N .:4 \r:8"
            }, sentences);
        }

        [Fact]
        public void NumberingPatternsAndProblems()
        {
            var engine = new Example.Host(Docx("1. Sale", "(a) goods;", "(b) services;", "c) fees.", "2. Payment", "2.1 The Buyer pays (i) cash, (ii) card or (iii) cheque.",
                "2.3 Late payment.", "(h) eight", "(i) nine", "Schedule 1", "#0: Word list", "#1: Word sub", "#2: Word item", "#2: Word item two")).DocumentIQ.NumberingEngine;
            // The last four paragraphs use the test numbering, so the stub gives them the labels
            // "1.", "1.1", "(a)" and "(b)". For example, #1 raises level 1 to 1 and fills "%1.%2"
            // as "1.1". The "(i)" after "(h)" is keyed as the letter i, 2.3(i).
            Assert.Equal(new[] { "1", "1(a)", "1(b)", "1(c)", "2", "2.1", "2.1(i)", "2.1(ii)", "2.1(iii)", "2.3", "2.3(h)", "2.3(i)", "schedule 1", "1.1", "1.1(a)", "1.1(b)" },
                engine.NumberingElementsByPattern.Keys);
            // Expected problems, in document order: "c)" among bracketed letters, "2.3" after 2.1
            // with no 2.2, and "(h)" starting the letters under 2.3.
            Assert.Equal(new[] { "c)", "2.3", "(h)" }, engine.GetNumberingElementsWithNumberingProblems(false).Select(element => element.T));
        }

        [Fact]
        public void ReferenceResolution()
        {
            string path = Docx("1. Sale", "1.1 The Seller sells as set out in Paragraph (b):", "(a) goods; and", "(b) services.",
                "1.2 Clauses 1.1 and 2.1 apply, and Paragraph 1 of Schedule 1, but not Clause 9.", "2. Payment", "2.1 The price is 2.5% of $1.5 million.", "Schedule 1", "1. Delivery");
            // "2.5%" and "$1.5 million" must yield no reference. Ordinal sorting puts "(b)" before
            // the digits.
            Assert.Equal(new[] { "(b)", "1", "1", "1.1", "2.1", "9" }, new Check(path, "ReferencesDetected").Tree.OrderBy(text => text, StringComparer.Ordinal));
            var keyWord = new Check(path, "ReferencesMappedKeyWord").Tree;
            Assert.Contains("(b) services./Paragraph (b)", keyWord);
            Assert.Contains("1. Delivery/Paragraph 1", keyWord);
            // "Paragraph 1 of Schedule 1" must map to the numbered paragraph under the schedule,
            // not to clause 1 of the body.
            Assert.DoesNotContain("1. Sale/Paragraph 1", keyWord);
            Assert.Equal(new[] { "1.1 The Seller sells as set out in Paragraph (b):", "1.1 The Seller sells as set out in Paragraph (b):/1.1", "2.1 The price is 2.5% of $1.5 million.", "2.1 The price is 2.5% of $1.5 million./2.1" },
                new Check(path, "ReferencesMapped").Tree);
            // Clause 9 has no numbered paragraph, so it is the only reference used but not mapped.
            Assert.Equal(new[] { "9", "9/9" }, new Check(path, "ReferencesUsedNotMapped").Tree);
        }

        [Fact]
        public void IgnoredItemsPersistInTheDocument()
        {
            string[] lines = { "\"Seller\" means ABC Limited.", "The Seller (the vendor sells to the Purchaser and the Agent." };
            string path = Docx(lines);
            new Check(path, "TermsUsedNotDefined").Do("Ignore for current document", "Purchaser");
            new Check(path, "UnPairedPunctuation").Do("Ignore for current document", "(");
            Assert.Equal(new[] { "Agent" }, new Check(path, "TermsUsedNotDefined").Parents);
            Assert.Empty(new Check(path, "UnPairedPunctuation").Tree);
            // A fresh copy of the same lines lists both terms again, so the ignore made above
            // lives in the saved document, not in the user data.
            Assert.Equal(new[] { "Agent", "Purchaser" }, new Check(Docx(lines), "TermsUsedNotDefined").Parents);
        }

        [Fact]
        public void CustomListKeepsTheOtherEntries()
        {
            string path = Docx("The Purchase Agent pays the Agent and the Lender.");
            new Check(path, "TermsUsedNotDefined").Do("Add to Custom List", "Purchase Agent");
            new Check(path, "TermsUsedNotDefined").Do("Add to Custom List", "Agent");
            // Adding "Agent" after "Purchase Agent" must leave both entries listed; only "Lender"
            // stays unknown.
            Assert.Equal(new[] { "Lender" }, new Check(path, "TermsUsedNotDefined").Parents);
            new Check(path, "IgnoredTermsForCurrentUser").Do("Remove from Custom List", "Purchase Agent");
            // Removing "Purchase Agent" must keep "Agent" in the list.
            Assert.Equal(new[] { "Lender", "Purchase Agent" }, new Check(path, "TermsUsedNotDefined").Parents);
        }

        [Fact]
        public void PairedPunctuation()
        {
            var check = new Check(Docx("The Buyer (the purchaser pays.", "See [Schedule 1] and {note} and (as (defined) here).", "He said “yes” and “no.", "Closing only) here.",
                "A \"quote\" and \"here.", "(First sentence. Second sentence.)", "One.  Two.", "a) first item", "(b) second item"), "UnPairedPunctuation");
            // Each problem appears as a parent per occurrence, with the offending mark as its
            // child. Only the "(" of the first line and the ")" of "Closing only) here." count as
            // round brackets: the nested pair and the list labels "a)" and "(b)" are expected to
            // pass.
            Assert.Equal(new[]
            {
                "Incorrect spacing after paragraph", "Incorrect spacing after paragraph/.", "Unpaired quotation marks", "Unpaired quotation marks", "Unpaired quotation marks/\"",
                "Unpaired quotation marks/“", "Unpaired round brackets", "Unpaired round brackets", "Unpaired round brackets/(", "Unpaired round brackets/)"
            }, check.Tree.OrderBy(path => path, StringComparer.Ordinal));
        }
    }
}
