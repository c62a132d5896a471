using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Symenex.Example;
using Symenex.IQ.Build;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

// The engine keeps static state (descriptions, caches): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Symenex.Tests
{
    /// <summary>
    /// A test's own temp folder, with the user data file in it.
    /// </summary>
    public abstract class DocTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "symenex-tests", Guid.NewGuid().ToString("N"));

        protected DocTest()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable(TermDefinitionStorage.USER_DATA_ENVIRONMENT_VARIABLE, Path.Combine(Folder, "userdata.xml"));
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Writes a .docx, a paragraph a line: **bold**, __underline__, //italic//; "@Style:" sets
        /// the style, "#N:" Word list numbering at level N ("1.", "1.1", "(a)"); "|a|b|" a table row.
        /// </summary>
        protected string Docx(params string[] lines)
        {
            string path = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".docx");
            using (var document = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = document.AddMainDocumentPart();
                var body = new W.Body();
                W.Table table = null;
                foreach (string line in lines)
                {
                    if (line.StartsWith("|"))
                    {
                        if (table == null)
                        {
                            body.Append(table = new W.Table());
                        }
                        table.Append(new W.TableRow(line.Trim('|').Split('|').Select(cell => new W.TableCell(Paragraph(cell.Trim())))));
                        continue;
                    }
                    table = null;
                    body.Append(Paragraph(line));
                }
                if (table != null)
                {
                    // Word always ends a body with a paragraph.
                    body.Append(new W.Paragraph());
                }
                main.Document = new W.Document(body);
                main.AddNewPart<NumberingDefinitionsPart>().Numbering = new W.Numbering(
                    new W.AbstractNum(Level(0, "%1.", "decimal"), Level(1, "%1.%2", "decimal"), Level(2, "(%3)", "lowerLetter")) { AbstractNumberId = 1 },
                    new W.NumberingInstance(new W.AbstractNumId { Val = 1 }) { NumberID = 1 });
            }
            return path;
        }

        private static W.Level Level(int index, string text, string format)
        {
            return new W.Level(new W.StartNumberingValue { Val = 1 }, new W.NumberingFormat { Val = new EnumValue<W.NumberFormatValues>(new W.NumberFormatValues(format)) },
                new W.LevelText { Val = text }) { LevelIndex = index };
        }

        private static W.Paragraph Paragraph(string line)
        {
            var properties = new W.ParagraphProperties();
            Match style = Regex.Match(line, @"^@(\w+):\s?");
            if (style.Success)
            {
                properties.Append(new W.ParagraphStyleId { Val = style.Groups[1].Value });
                line = line.Substring(style.Length);
            }
            Match list = Regex.Match(line, @"^#(\d):\s?");
            if (list.Success)
            {
                properties.Append(new W.NumberingProperties(new W.NumberingLevelReference { Val = int.Parse(list.Groups[1].Value) }, new W.NumberingId { Val = 1 }));
                line = line.Substring(list.Length);
            }
            var paragraph = new W.Paragraph(properties);
            foreach (string part in Regex.Split(line, @"(\*\*.*?\*\*|__.*?__|//.*?//)").Where(part => part.Length > 0))
            {
                var run = new W.Run();
                string text = part;
                if (part.Length > 4 && part[0] == part[1] && "*_/".IndexOf(part[0]) >= 0)
                {
                    text = part.Substring(2, part.Length - 4);
                    run.Append(new W.RunProperties(part[0] == '*' ? new W.Bold() : part[0] == '/' ? new W.Italic() : new W.Underline { Val = W.UnderlineValues.Single }));
                }
                run.Append(new W.Text(text) { Space = SpaceProcessingModeValues.Preserve });
                paragraph.Append(run);
            }
            return paragraph;
        }
    }

    /// <summary>
    /// One filter run on a document as the start does it, and its result tree.
    /// </summary>
    public class Check
    {
        public Check(string path, string filterId)
        {
            Host = new Host(path);
            Filter = Host.CreateFilter(filterId);
            Result = Host.Run(Filter);
        }

        public Host Host { get; private set; }
        public IFilter Filter { get; private set; }
        public DataResult Result { get; private set; }

        /// <summary>
        /// Each item as its path of texts ("parent", "parent/child"...), in the view's order; white
        /// space trimmed and runs of it read as one space (a paragraph's text ends in its mark).
        /// </summary>
        public List<string> Tree
        {
            get { return Paths(Result.ResultsWatch.ToList(), string.Empty).ToList(); }
        }

        private static IEnumerable<string> Paths(List<GroupWordsIQ> items, string prefix)
        {
            return items.SelectMany(item => new[] { prefix + Text(item) }.Concat(Paths(item.Children.Keys.ToList(), prefix + Text(item) + "/")));
        }

        private static string Text(GroupWordsIQ item)
        {
            return Regex.Replace(item.Text.Trim(), @"\s+", " ");
        }

        public List<string> Parents
        {
            get { return Result.ResultsWatch.Select(Text).ToList(); }
        }

        /// <summary>
        /// Runs the menu command on the item, refreshes and saves, as the start does.
        /// </summary>
        public void Do(string menuLabel, string itemText)
        {
            Assert.True(Host.Execute(Result, menuLabel, itemText), menuLabel + " on " + itemText);
            Result = Host.Refresh(Filter, Result);
            Host.Document.Save();
        }
    }
}
