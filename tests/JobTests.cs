/*
 * Most tests here run one filter through Check on a small .docx built by Docx and compare the
 * flattened result, either the full path list from Tree or only the top-level texts from Parents.
 * The later tests change results with Check.Do, which runs a menu command and saves the document.
 * They then open a new Check on the same path, so an assertion only passes if the change survived
 * the save and a fresh host. The custom-list and settings-assistant tests also use the user data
 * file that DocTest points into each test's own folder.
 */
using System.IO;
using System.Linq;
using Symenex.Filters;
using Symenex.Filters.SettingsAssistant;
using Symenex.Helpers.Events;
using Symenex.Helpers.Events.Arguments;
using Symenex.IQ.Build;
using Symenex.IQ.Build.SettingsAssistant;
using Unity;
using Xunit;

namespace Symenex.Tests
{
    /// <summary>
    /// One test a job, run as the start runs it.
    /// </summary>
    public class JobTests : DocTest
    {
        /// <summary>
        /// A defined term whose definition paragraph many tests share; it appears in the expected
        /// trees as the full paragraph text.
        /// </summary>
        private const string Seller = "\"Seller\" means ABC Limited.";

        [Fact]
        public void TermsDefined()
        {
            var check = new Check(Docx(Seller, "The Seller sells."), "TermsDefined");
            // The parent is the term, and its children are each paragraph holding it: the
            // definition paragraph and the whole of "The Seller sells.", trimmed to "Seller" by
            // the engine.
            Assert.Equal(new[] { "Seller", "Seller/" + Seller, "Seller/Seller" }, check.Tree);
        }

        [Fact]
        public void TermsUsedNotDefined()
        {
            var check = new Check(Docx(Seller, "The Seller sells to the Purchaser, a client of XYZ Limited in London, on Monday."), "TermsUsedNotDefined");
            // Only "Purchaser" is expected, so the company name, the city and the weekday in the
            // same sentence must not count as undefined terms, and the defined Seller must not
            // either.
            Assert.Equal(new[] { "Purchaser", "Purchaser/Purchaser" }, check.Tree);
        }

        [Fact]
        public void TermsDefinedNotUsed()
        {
            var check = new Check(Docx(Seller, "\"Deposit\" means ten pounds.", "The Seller sells."), "TermsDefinedNotUsed");
            // Seller is used after it is defined, so only Deposit, which nothing uses, is
            // expected; it has no children in the tree.
            Assert.Equal(new[] { "Deposit" }, check.Tree);
        }

        [Fact]
        public void TermsDefinedAfterUsed()
        {
            var check = new Check(Docx("The Seller sells.", Seller), "TermsDefinedAfterUsed");
            // The use comes in the first paragraph and the definition in the second, which gives
            // one parent with the using occurrence as its only child.
            Assert.Equal(new[] { "Seller", "Seller/Seller" }, check.Tree);
        }

        [Fact]
        public void TermsDefinedDuplicates()
        {
            var check = new Check(Docx(Seller, "The Seller sells.", "\"Seller\" means XYZ Limited."), "TermsDefinedDuplicates");
            // Two definitions of Seller give one parent with two children, even though the
            // definitions differ in what they define Seller as.
            Assert.Equal(new[] { "Seller", "Seller/Seller", "Seller/Seller" }, check.Tree);
        }

        [Fact]
        public void TermsDefinedInconsistentFormatting()
        {
            var check = new Check(Docx(Seller, "The Seller sells and the seller delivers."), "TermsDefinedInconsistentFormatting");
            // The lower-case "seller" is the only child, so the correctly capitalised use in the
            // same sentence is not reported.
            Assert.Equal(new[] { "Seller", "Seller/seller" }, check.Tree);
        }

        [Fact]
        public void TermsDefinedSectionNoOrder()
        {
            var check = new Check(Docx("Definitions", "\"Buyer\" means XYZ Limited.", Seller, "\"Goods\" means the goods sold.", "The Buyer buys the Goods from the Seller."), "TermsDefinedSectionNoOrder");
            // The definitions run Buyer, Seller, Goods; only Goods is expected, as it is the one
            // out of alphabetical order.
            Assert.Equal(new[] { "Goods" }, check.Tree);
        }

        [Fact]
        public void TermsDefinedButNotCapitalized()
        {
            var check = new Check(Docx("\"purchase Price\" means the price.", "The purchase Price is paid."), "TermsDefinedButNotCapitalized");
            // The term is defined starting with a lower-case word, and the expected tree holds
            // only the term, with no child occurrences.
            Assert.Equal(new[] { "purchase Price" }, check.Tree);
        }

        [Fact]
        public void InconsistentNumbering()
        {
            var check = new Check(Docx("1. Sale", "2. Payment", "4. Delivery"), "InconsistentNumbering");
            // The numbers are typed text, not Word list numbering; 1 and 2 follow on, so only the
            // jump to 4 is reported.
            Assert.Equal(new[] { "4. Delivery" }, check.Parents);
        }

        [Fact]
        public void InconsistentPhrases()
        {
            const string phrase = "deliver the Goods to the Buyer at the agreed", first = "The Seller shall " + phrase + " place of delivery on time.", second = "The Seller will " + phrase;
            var check = new Check(Docx(first, second + " location of delivery."), "InconsistentPhrases");
            // The parent is the shared phrase. Its children are the two variants, each with the
            // paragraph it occurs in below it: the first variant is the phrase itself, and the
            // second also takes in "The Seller will".
            Assert.Equal(new[] { phrase, phrase + "/" + phrase, phrase + "/" + phrase + "/" + first, phrase + "/" + second, phrase + "/" + second + "/" + second + " location of delivery." }, check.Tree);
        }

        [Fact]
        public void InconsistentPhrases_StandardPhrase()
        {
            var check = new Check(Docx("The Buyer shall notify the Seller as soon as reasonably practicable.", "The Seller shall repair any defect as soon as is reasonably practicable."), "InconsistentPhrases");
            const string phrase = "as soon as reasonably practicable";
            // The standard wording is the parent and its own first child, while the variant with
            // "is" is the second child; each child has the paragraph it came from beneath it.
            Assert.Equal(new[] { phrase, phrase + "/" + phrase, phrase + "/" + phrase + "/The Buyer shall notify the Seller as soon as reasonably practicable.", phrase + "/as soon as is reasonably practicable",
                phrase + "/as soon as is reasonably practicable/The Seller shall repair any defect as soon as is reasonably practicable." }, check.Tree);
        }

        [Fact]
        public void InconsistentPhrases_OneSharedCore()
        {
            const string vendor = "Purchaser must promptly remit Completion Payment to Vendor", seller = "Purchaser must promptly remit Completion Payment to Seller";
            var check = new Check(Docx("First, " + vendor + ".", "Second, " + vendor + ".", "Third, " + seller + ".", "Fourth, " + seller + "."), "InconsistentPhrases");
            // Lines with two or more slashes are the paragraphs under each variant, so dropping
            // them leaves the parent and its two variants. Two paragraphs end in Vendor and two in
            // Seller, and exactly one parent is expected.
            Assert.Equal(new[] { vendor, vendor + "/" + vendor, vendor + "/" + seller }, check.Tree.Where(line => line.Count(c => c == '/') < 2));
        }

        [Fact]
        public void NumberingDetected()
        {
            var check = new Check(Docx("#0: Sale", "#1: The Seller sells.", "#0: Payment"), "NumberingDetected");
            // The numbers follow from the level texts set in Docx: paragraph one at level 0 gives
            // "%1." as "1.", paragraph two at level 1 gives "%1.%2" as "1.1", and paragraph three
            // at level 0 counts on to "2.".
            Assert.Equal(new[] { "I(0)L(1)P(1.)ID(1)S(Normal)T(Numeric)FP(1)", "I(0)L(2)P(1.1)ID(1)S(Normal)T(Numeric|Numeric)FP(1.1)", "I(0)L(1)P(2.)ID(1)S(Normal)T(Numeric)FP(2)" }, check.Tree);
        }

        [Fact]
        public void ReferencesDetected()
        {
            var check = new Check(Docx("1. Sale", "The Seller sells as set out in clause 2 and Schedule 3."), "ReferencesDetected");
            // Only the numbers are expected, without "clause" or "Schedule", and neither clause 2
            // nor Schedule 3 exists in the document.
            Assert.Equal(new[] { "2", "3" }, check.Tree);
        }

        /// <summary>
        /// Clauses 1., 1.1, 2., 2.1; 1.1 refers to 2.1 as given.
        /// </summary>
        private string Clauses(string reference)
        {
            // Word numbering gives Sale 1., the selling sentence 1.1, Payment 2. and the paying
            // sentence 2.1, so a reference of "2.1" points at an existing clause.
            return Docx("#0: Sale", "#1: The Seller sells as set out in " + reference + ".", "#0: Payment", "#1: The Buyer pays.");
        }

        [Fact]
        public void ReferencesMapped()
        {
            var check = new Check(Clauses("2.1"), "ReferencesMapped");
            // With a bare number, the parent is the target clause text with its list number in
            // front, and the child is the reference text.
            Assert.Equal(new[] { "2.1 The Buyer pays.", "2.1 The Buyer pays./2.1" }, check.Tree);
        }

        [Fact]
        public void ReferencesMappedDocument()
        {
            var check = new Check(Clauses("the Disclosure Letter"), "ReferencesMappedDocument");
            // The leading "the" is not part of the expected item.
            Assert.Equal(new[] { "Disclosure Letter", "Disclosure Letter/Disclosure Letter" }, check.Tree);
        }

        [Fact]
        public void ReferencesMappedKeyWord()
        {
            var check = new Check(Clauses("Clause 2.1"), "ReferencesMappedKeyWord");
            // With the "Clause" keyword, the parent is the target text without its number and the
            // child keeps the keyword.
            Assert.Equal(new[] { "The Buyer pays.", "The Buyer pays./Clause 2.1" }, check.Tree);
        }

        [Fact]
        public void ReferencesMappedMultipleHits()
        {
            var check = new Check(Docx("1. Sale", "1.1 The Seller sells.", "Schedule 1", "1.1 The goods.", "2. Payment", "2.1 The Buyer pays as set out in 1.1."), "ReferencesMappedMultipleHits");
            // Two paragraphs are typed "1.1", one in the body and one after "Schedule 1". Single
            // fails unless the tree has exactly one line, and that line must hold "1.1".
            Assert.Contains("1.1", check.Tree.Single());
        }

        [Fact]
        public void ReferencesToLegislation()
        {
            var check = new Check(Docx("1. Sale", "The Seller complies with section 7 of the Companies Act 2006."), "ReferencesToLegislation");
            // The section number of the Act is reported as both parent and child, and "2006" is
            // not expected.
            Assert.Equal(new[] { "7", "7/7" }, check.Tree);
        }

        [Fact]
        public void ReferencesUsedNotMapped()
        {
            var check = new Check(Clauses("Clause 2.1 and Clause 9.4"), "ReferencesUsedNotMapped");
            // Clause 2.1 exists but 9.4 does not, so only 9.4 is listed.
            Assert.Equal(new[] { "9.4", "9.4/9.4" }, check.Tree);
        }

        [Fact]
        public void UnPairedPunctuation()
        {
            var check = new Check(Docx("The Buyer (the purchaser pays.", "The Seller [sells]."), "UnPairedPunctuation");
            // The square brackets close, so only the open round bracket is reported, as the child
            // of its category.
            Assert.Equal(new[] { "Unpaired round brackets", "Unpaired round brackets/(" }, check.Tree);
        }

        [Fact]
        public void ProperNouns()
        {
            var check = new Check(Docx("The goods are sold by ABC Limited in London."), "ProperNouns");
            // Three levels: the category, the name found, and each occurrence of it.
            Assert.Equal(new[] { "Companies and Organizations", "Companies and Organizations/ABC Limited", "Companies and Organizations/ABC Limited/ABC Limited", "Locations", "Locations/London", "Locations/London/London" }, check.Tree);
        }
    
        /// <summary>
        /// The filter that the ignore, review and custom-list tests run before and after each
        /// command.
        /// </summary>
        private const string UsedNotDefined = "TermsUsedNotDefined";

        private string Purchaser()
        {
            // Seller is defined and the other two terms are not, so this filter starts with the
            // parents Agent and Purchaser in that order.
            return Docx(Seller, "The Seller sells to the Purchaser and the Agent.");
        }

        [Fact]
        public void IgnoreAndRestoreForDocument()
        {
            string path = Purchaser();
            // Each new Check opens the file again, so the ignore must be kept through the save
            // that Do performs.
            new Check(path, UsedNotDefined).Do("Ignore for current document", "Purchaser");
            Assert.Equal(new[] { "Agent" }, new Check(path, UsedNotDefined).Parents);
            var ignored = new Check(path, "IgnoredTermsForDocument");
            Assert.Equal(new[] { "Purchaser" }, ignored.Parents);
            ignored.Do("Restore from Current Document", "Purchaser");
            // After the restore, Purchaser comes back after Agent, in the same order as before the
            // ignore.
            Assert.Equal(new[] { "Agent", "Purchaser" }, new Check(path, UsedNotDefined).Parents);
        }

        [Fact]
        public void IgnoreAndRestoreChildForDocument()
        {
            string path = Docx("The Buyer (the purchaser pays.", "The Seller [sells.");
            // Ignoring the only child "(" removes its whole parent, leaving only the square
            // brackets in the first assertion.
            new Check(path, "UnPairedPunctuation").Do("Ignore for current document", "(");
            Assert.Equal(new[] { "Unpaired square brackets" }, new Check(path, "UnPairedPunctuation").Parents);
            var ignored = new Check(path, "UnPairedPunctuationIgnoredTermsForDocument");
            Assert.Equal(new[] { "Unpaired round brackets", "Unpaired round brackets/(" }, ignored.Tree);
            ignored.Do("Restore from Current Document", "(");
            Assert.Equal(new[] { "Unpaired round brackets", "Unpaired square brackets" }, new Check(path, "UnPairedPunctuation").Parents);
        }

        [Fact]
        public void MarkAsReviewed()
        {
            string path = Purchaser();
            new Check(path, UsedNotDefined).Do("Mark as reviewed", "Purchaser");
            var check = new Check(path, UsedNotDefined);
            // Parents come in the order Agent, Purchaser, so only the second was marked.
            Assert.Equal(new[] { false, true }, check.Result.Results.Keys.Select(parent => parent.IsReviewed));
            check.Do("Mark as not reviewed", "Purchaser");
            Assert.All(new Check(path, UsedNotDefined).Result.Results.Keys, parent => Assert.False(parent.IsReviewed));
        }

        [Fact]
        public void MarkChildAsReviewed()
        {
            string path = Docx("The Buyer (the purchaser pays.");
            new Check(path, "UnPairedPunctuation").Do("Mark as reviewed", "(");
            var check = new Check(path, "UnPairedPunctuation");
            // Single fails unless there is exactly one parent with exactly one child, matching the
            // one unpaired bracket.
            Assert.True(check.Result.Results.Keys.Single().Children.Keys.Single().IsReviewed);
            check.Do("Mark as not reviewed", "(");
            Assert.False(new Check(path, "UnPairedPunctuation").Result.Results.Keys.Single().Children.Keys.Single().IsReviewed);
        }

        [Fact]
        public void CustomList()
        {
            string path = Purchaser();
            new Check(path, UsedNotDefined).Do("Add to Custom List", "Purchaser");
            // The custom list is written to the user data file, which DocTest sets per test, so
            // later tests never see this entry.
            Assert.Contains("Purchaser", File.ReadAllText(TermDefinitionStorage.USER_DATA_STORAGE_FILE.FullName));
            // A newly built document also drops Purchaser, so the custom list applies across
            // documents and not just to this one.
            Assert.Equal(new[] { "Agent" }, new Check(Docx("The Purchaser pays the Agent."), UsedNotDefined).Parents);
            var custom = new Check(path, "IgnoredTermsForCurrentUser");
            Assert.Equal(new[] { "Purchaser" }, custom.Parents);
            custom.Do("Remove from Custom List", "Purchaser");
            Assert.Equal(new[] { "Agent", "Purchaser" }, new Check(path, UsedNotDefined).Parents);
        }

        [Fact]
        public void SettingsAssistant()
        {
            var host = new Example.Host(Docx("'**Seller**' is ABC Limited.", "'**Buyer**' is XYZ Limited.", "The Seller sells to the Buyer."));
            var container = new UnityContainer().AddExtension(new FiltersRegistration());
            var assistant = container.Resolve<ISettingsAssistant>("DefinedTermsSettingsAssistant");
            // Before a run, the assistant reports that it should run for this document.
            Assert.True(assistant.IsRun(host.DataObjectIQ));
            var settings = (IDefinedTermsRecommendedSettings)assistant.Run(host.DataObjectIQ, host.DocumentIQ);
            DescriptionIQ recommended = settings.Descriptions.Single();
            // The terms are in single quotes with only the term text bold, which gives quote marks
            // as prefix and suffix and bold alone.
            Assert.Equal(new object[] { "'", "'", true, false, false }, new object[] { recommended.PatternPrefix, recommended.PatternSuffix, recommended.Bold, recommended.Italic, recommended.Underline });
            // Once run, it reports that it should not run again for the same data object.
            Assert.False(assistant.IsRun(host.DataObjectIQ));
            container.Resolve<IHandle<DocumentBeforeCloseArgs>>("DefinedTermsSettingsAssistant").Handle(new DocumentBeforeCloseArgs(host.Document.FullName));
            // Closing the document makes it eligible again before its settings are saved.
            Assert.True(assistant.IsRun(host.DataObjectIQ));
            settings.Save(settings.Descriptions.Select(description => new TermDefinitionStorage().TermDefinition.NewTermDefinitionRow(description)).ToList());
            settings.Finish(true);
            var next = new DataObjectIQ();
            next.SetRunData("rd_documentfullname", host.Document.FullName);
            // After Save and Finish, a fresh data object for the same file no longer needs the
            // assistant, and its defined-term descriptions include the bold single-quote pattern.
            Assert.False(assistant.IsRun(next));
            Assert.Contains(next.GetRunDescriptions(eDescriptionType.DefinedTerms), description => description.PatternPrefix == "'" && description.Bold);
        }
    }
}
