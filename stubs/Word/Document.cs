// Stand-in for Word's Document (the host program cannot run here): opens a .docx through
// DocumentFormat.OpenXml, reads its paragraphs in order and writes its custom XML parts back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// The Word application behind a document.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// The user name of the application: the login name.
        /// </summary>
        public string UserName { get; set; } = Environment.UserName;
    }

    /// <summary>
    /// An open .docx: its paragraphs (body paragraphs and table cell paragraphs, in document
    /// order) and its custom XML parts.
    /// </summary>
    public partial class Document
    {
        private Document(string path)
        {
            FullName = Path.GetFullPath(path);
            // Each document gets its own Application here, whereas in Word every open document's
            // Parent is the one running Application they all share.
            Parent = new Application();
            // This is a zero-based list filled once by Open; Word's Paragraphs collection counts
            // from 1 and follows later edits to the document.
            Paragraphs = new List<Paragraph>();
        }

        public Application Parent { get; private set; }

        /// <summary>
        /// The full path of the file.
        /// </summary>
        public string FullName { get; private set; }

        public string Name
        {
            get { return Path.GetFileName(FullName); }
        }

        /// <summary>
        /// The paragraphs in document order; a table cell's paragraphs follow the cells before it.
        /// </summary>
        public List<Paragraph> Paragraphs { get; private set; }

        /// <summary>
        /// Opens the .docx at path, reads it and closes the file again.
        /// </summary>
        public static Document Open(string path)
        {
            var document = new Document(path);
            // The package is opened read-only and closed before Open returns, so Save reopens the
            // file by its path; Word keeps a document's file open for as long as the document is.
            using (WordprocessingDocument package = WordprocessingDocument.Open(document.FullName, false))
            {
                MainDocumentPart main = package.MainDocumentPart;
                var reader = new ParagraphReader(main);
                foreach (W.Paragraph paragraph in main.Document.Body.Descendants<W.Paragraph>())
                {
                    document.Paragraphs.Add(reader.Read(paragraph));
                }
                foreach (CustomXmlPart part in main.CustomXmlParts)
                {
                    using (var streamReader = new StreamReader(part.GetStream()))
                    {
                        document.CustomXMLParts.Add(streamReader.ReadToEnd());
                    }
                }
            }
            return document;
        }

        /// <summary>
        /// Writes the custom XML parts into the file, replacing those it had.
        /// </summary>
        public void Save()
        {
            using (WordprocessingDocument package = WordprocessingDocument.Open(FullName, true))
            {
                MainDocumentPart main = package.MainDocumentPart;
                // Only the custom XML parts are written. Every part in the package is deleted and
                // each listed part is re-added from its XML text, so a part removed with Delete
                // leaves the file. Word's Save writes the whole document.
                main.DeleteParts(main.CustomXmlParts.ToList());
                foreach (CustomXMLPart part in CustomXMLParts.Items)
                {
                    CustomXmlPart added = main.AddCustomXmlPart(CustomXmlPartType.CustomXml);
                    using (var writer = new StreamWriter(added.GetStream(FileMode.Create, FileAccess.Write)))
                    {
                        writer.Write(part.XML);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One paragraph: its text runs with their formatting, its style, its table cell and its list
    /// numbering.
    /// </summary>
    public class Paragraph
    {
        public Paragraph()
        {
            Runs = new List<Run>();
        }

        public List<Run> Runs { get; private set; }

        /// <summary>
        /// The paragraph's text without the paragraph mark.
        /// </summary>
        public string Text
        {
            // Word's Range.Text for a paragraph ends in the paragraph mark "\r", which this
            // property leaves out.
            get { return string.Concat(Runs.Select(run => run.Text)); }
        }

        public string StyleName { get; set; }

        /// <summary>
        /// The word processing paragraph id (w14:paraId), when the file has one.
        /// </summary>
        public string ParaId { get; set; }

        public bool InTable { get; set; }

        /// <summary>
        /// Counts the tables of the document from 0, in the order they start.
        /// </summary>
        public int TableIndex { get; set; }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public bool HeaderRow { get; set; }

        /// <summary>
        /// Word list numbering: the numbering instance and level, null when the paragraph has none.
        /// </summary>
        public int? NumId { get; set; }

        public int? Ilvl { get; set; }

        /// <summary>
        /// The list label Word shows before the paragraph (e.g. "1.2" or "(a)"); empty without one.
        /// </summary>
        public string ListString { get; set; }

        /// <summary>
        /// The left indent in twips: the paragraph's own, else that of its list level.
        /// </summary>
        public int LeftIndent { get; set; }
    }

    /// <summary>
    /// A piece of text with one formatting. Tabs are '\t', line breaks '\v', non-breaking hyphens
    /// '\u2011'.
    /// </summary>
    public class Run
    {
        public string Text { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Hidden { get; set; }
        public string Color { get; set; }
        public string Highlight { get; set; }
    }

    /// <summary>
    /// Reads paragraphs with the effective run formatting (direct, character style, paragraph
    /// style, defaults) and counts list numbers as Word does.
    /// </summary>
    internal class ParagraphReader
    {
        private readonly Dictionary<string, W.Style> _styles = new Dictionary<string, W.Style>();
        private readonly W.Numbering _numbering;
        private readonly Dictionary<W.Table, int> _tables = new Dictionary<W.Table, int>();
        private readonly Dictionary<string, int[]> _counters = new Dictionary<string, int[]>();
        private readonly string _defaultParagraphStyle;

        internal ParagraphReader(MainDocumentPart main)
        {
            if (main.StyleDefinitionsPart != null && main.StyleDefinitionsPart.Styles != null)
            {
                foreach (W.Style style in main.StyleDefinitionsPart.Styles.Elements<W.Style>())
                {
                    if (style.StyleId != null)
                    {
                        _styles[style.StyleId.Value] = style;
                    }
                }
            }
            W.Style defaultStyle = _styles.Values.FirstOrDefault(s => s.Type != null && s.Type.Value == W.StyleValues.Paragraph && s.Default != null && s.Default.Value);
            _defaultParagraphStyle = defaultStyle != null ? defaultStyle.StyleId.Value : null;
            _numbering = main.NumberingDefinitionsPart != null ? main.NumberingDefinitionsPart.Numbering : null;
            int index = 0;
            foreach (W.Table table in main.Document.Body.Descendants<W.Table>())
            {
                _tables[table] = index++;
            }
        }

        internal Paragraph Read(W.Paragraph source)
        {
            var paragraph = new Paragraph();
            string styleId = source.ParagraphProperties != null && source.ParagraphProperties.ParagraphStyleId != null
                ? source.ParagraphProperties.ParagraphStyleId.Val.Value
                : _defaultParagraphStyle;
            W.Style paragraphStyle = styleId != null && _styles.ContainsKey(styleId) ? _styles[styleId] : null;
            paragraph.StyleName = paragraphStyle != null && paragraphStyle.StyleName != null ? paragraphStyle.StyleName.Val.Value : styleId ?? "Normal";
            var paraId = source.ParagraphId;
            paragraph.ParaId = paraId != null ? paraId.Value : null;
            ReadTableCell(source, paragraph);
            ReadRuns(source, styleId, paragraph);
            ReadNumbering(source, styleId, paragraph);
            W.Indentation indentation = source.ParagraphProperties != null ? source.ParagraphProperties.Indentation : null;
            if (indentation != null && (indentation.Left != null || indentation.Start != null))
            {
                // This keeps twips as stored in the file, for example 720; Word's
                // ParagraphFormat.LeftIndent gives points, 36 for that same indent.
                paragraph.LeftIndent = int.Parse((indentation.Left ?? indentation.Start).Value);
            }
            return paragraph;
        }

        private void ReadTableCell(W.Paragraph source, Paragraph paragraph)
        {
            W.TableCell cell = source.Ancestors<W.TableCell>().FirstOrDefault();
            if (cell == null)
            {
                return;
            }
            var row = (W.TableRow)cell.Parent;
            var table = (W.Table)row.Parent;
            paragraph.InTable = true;
            paragraph.TableIndex = _tables[table];
            // Rows and cells count from 0 by element position; Word's Cell.RowIndex and
            // Cell.ColumnIndex start at 1.
            paragraph.RowIndex = table.Elements<W.TableRow>().ToList().IndexOf(row);
            paragraph.ColumnIndex = row.Elements<W.TableCell>().ToList().IndexOf(cell);
            paragraph.HeaderRow = row.TableRowProperties != null && row.TableRowProperties.GetFirstChild<W.TableHeader>() != null;
        }

        /// <summary>
        /// Field codes are skipped and field results kept, as Word shows them; deleted text is
        /// left out.
        /// </summary>
        private void ReadRuns(W.Paragraph source, string paragraphStyleId, Paragraph paragraph)
        {
            int fieldDepth = 0;
            bool inFieldCode = false;
            foreach (W.Run run in source.Descendants<W.Run>().Where(r => r.Ancestors<W.Paragraph>().First() == source))
            {
                var text = new System.Text.StringBuilder();
                foreach (var child in run.ChildElements)
                {
                    var fieldChar = child as W.FieldChar;
                    if (fieldChar != null && fieldChar.FieldCharType != null)
                    {
                        if (fieldChar.FieldCharType.Value == W.FieldCharValues.Begin)
                        {
                            fieldDepth++;
                            inFieldCode = true;
                        }
                        else if (fieldChar.FieldCharType.Value == W.FieldCharValues.Separate)
                        {
                            inFieldCode = false;
                        }
                        else if (fieldChar.FieldCharType.Value == W.FieldCharValues.End)
                        {
                            fieldDepth = Math.Max(0, fieldDepth - 1);
                            inFieldCode = false;
                        }
                        continue;
                    }
                    if (inFieldCode)
                    {
                        continue;
                    }
                    if (child is W.Text)
                    {
                        text.Append(((W.Text)child).Text);
                    }
                    else if (child is W.TabChar)
                    {
                        text.Append('\t');
                    }
                    else if (child is W.Break || child is W.CarriageReturn)
                    {
                        text.Append('\v');
                    }
                    else if (child is W.NoBreakHyphen)
                    {
                        text.Append('\u2011');
                    }
                }
                if (text.Length == 0)
                {
                    continue;
                }
                W.RunProperties properties = run.RunProperties;
                string characterStyleId = properties != null && properties.RunStyle != null ? properties.RunStyle.Val.Value : null;
                // Color and Highlight come from the run's direct formatting only, while the flags
                // also look through styles. Word's Font.Color reports the effective color, style
                // included, as a WdColor number rather than the file's color text.
                paragraph.Runs.Add(new Run
                {
                    Text = text.ToString(),
                    Bold = Toggle(properties, characterStyleId, paragraphStyleId, p => p.GetFirstChild<W.Bold>()),
                    Italic = Toggle(properties, characterStyleId, paragraphStyleId, p => p.GetFirstChild<W.Italic>()),
                    Hidden = Toggle(properties, characterStyleId, paragraphStyleId, p => p.GetFirstChild<W.Vanish>()),
                    Underline = Underlined(properties, characterStyleId, paragraphStyleId),
                    Color = properties != null && properties.Color != null ? properties.Color.Val.Value : null,
                    Highlight = properties != null && properties.Highlight != null ? properties.Highlight.Val.InnerText : null
                });
            }
        }

        /// <summary>
        /// The run properties that apply, nearest first: the run's own, its character style chain,
        /// the paragraph style chain.
        /// </summary>
        private IEnumerable<DocumentFormat.OpenXml.OpenXmlElement> PropertiesChain(W.RunProperties properties, string characterStyleId, string paragraphStyleId)
        {
            if (properties != null)
            {
                yield return properties;
            }
            foreach (string styleId in new[] { characterStyleId, paragraphStyleId })
            {
                var seen = new HashSet<string>();
                string id = styleId;
                while (id != null && _styles.ContainsKey(id) && seen.Add(id))
                {
                    W.Style style = _styles[id];
                    if (style.StyleRunProperties != null)
                    {
                        yield return style.StyleRunProperties;
                    }
                    id = style.BasedOn != null ? style.BasedOn.Val.Value : null;
                }
            }
        }

        private bool Toggle(W.RunProperties properties, string characterStyleId, string paragraphStyleId, Func<DocumentFormat.OpenXml.OpenXmlElement, W.OnOffType> get)
        {
            foreach (var element in PropertiesChain(properties, characterStyleId, paragraphStyleId))
            {
                W.OnOffType value = get(element);
                if (value != null)
                {
                    return value.Val == null || value.Val.Value;
                }
            }
            // When nothing in the chain sets the property, the result is false. The document
            // defaults in the styles part are not read here, though Word applies them.
            return false;
        }

        private bool Underlined(W.RunProperties properties, string characterStyleId, string paragraphStyleId)
        {
            foreach (var element in PropertiesChain(properties, characterStyleId, paragraphStyleId))
            {
                W.Underline underline = element.GetFirstChild<W.Underline>();
                if (underline != null)
                {
                    // Any underline kind except none counts as true; Word's Font.Underline gives
                    // the kind as a WdUnderline value rather than a flag.
                    return underline.Val == null || underline.Val.Value != W.UnderlineValues.None;
                }
            }
            return false;
        }

        /// <summary>
        /// The numbering of the paragraph or of its style chain, and the label Word shows: levels
        /// count per abstract list (per instance for one that restarts), a level restarts when a
        /// level above it counts on.
        /// </summary>
        private void ReadNumbering(W.Paragraph source, string styleId, Paragraph paragraph)
        {
            paragraph.ListString = string.Empty;
            W.NumberingProperties numberingProperties = source.ParagraphProperties != null ? source.ParagraphProperties.NumberingProperties : null;
            var seen = new HashSet<string>();
            for (string id = styleId; numberingProperties == null && id != null && _styles.ContainsKey(id) && seen.Add(id); )
            {
                W.Style style = _styles[id];
                numberingProperties = style.StyleParagraphProperties != null ? style.StyleParagraphProperties.NumberingProperties : null;
                id = style.BasedOn != null ? style.BasedOn.Val.Value : null;
            }
            if (numberingProperties == null || numberingProperties.NumberingId == null || _numbering == null)
            {
                return;
            }
            int numId = numberingProperties.NumberingId.Val.Value;
            int ilvl = numberingProperties.NumberingLevelReference != null ? numberingProperties.NumberingLevelReference.Val.Value : 0;
            W.NumberingInstance instance = _numbering.Elements<W.NumberingInstance>().FirstOrDefault(n => n.NumberID.Value == numId);
            if (numId == 0 || instance == null)
            {
                return;
            }
            paragraph.NumId = numId;
            paragraph.Ilvl = ilvl;
            int abstractId = instance.AbstractNumId.Val.Value;
            W.AbstractNum abstractNum = _numbering.Elements<W.AbstractNum>().FirstOrDefault(a => a.AbstractNumberId.Value == abstractId);
            if (abstractNum == null)
            {
                return;
            }
            var levels = new W.Level[9];
            foreach (W.Level level in abstractNum.Elements<W.Level>())
            {
                if (level.LevelIndex.Value < 9)
                {
                    levels[level.LevelIndex.Value] = level;
                }
            }
            // Instances of one abstract list count on together unless one restarts (startOverride).
            string key = instance.Elements<W.LevelOverride>().Any(o => o.StartOverrideNumberingValue != null) ? "n" + numId : "a" + abstractId;
            int[] counters;
            if (!_counters.TryGetValue(key, out counters))
            {
                counters = new int[9];
                for (int i = 0; i < 9; i++)
                {
                    counters[i] = Start(instance, levels[i], i) - 1;
                }
                _counters[key] = counters;
            }
            counters[ilvl]++;
            for (int i = ilvl + 1; i < 9; i++)
            {
                counters[i] = Start(instance, levels[i], i) - 1;
            }
            W.Level current = levels[ilvl];
            W.Indentation indentation = current != null && current.PreviousParagraphProperties != null ? current.PreviousParagraphProperties.Indentation : null;
            if (indentation != null && (indentation.Left != null || indentation.Start != null))
            {
                paragraph.LeftIndent = int.Parse((indentation.Left ?? indentation.Start).Value);
            }
            if (current == null || current.LevelText == null)
            {
                return;
            }
            string label = current.LevelText.Val.Value;
            // A legal level (isLgl) shows every number in its text as a decimal.
            bool legal = current.IsLegalNumberingStyle != null && (current.IsLegalNumberingStyle.Val == null || current.IsLegalNumberingStyle.Val.Value);
            for (int i = 0; i <= ilvl; i++)
            {
                string format = levels[i] != null && levels[i].NumberingFormat != null && !legal ? levels[i].NumberingFormat.Val.InnerText : "decimal";
                label = label.Replace("%" + (i + 1), Format(Math.Max(counters[i], Start(instance, levels[i], i)), format));
            }
            paragraph.ListString = label;
        }

        private static int Start(W.NumberingInstance instance, W.Level level, int ilvl)
        {
            W.LevelOverride levelOverride = instance.Elements<W.LevelOverride>().FirstOrDefault(o => o.LevelIndex.Value == ilvl);
            if (levelOverride != null && levelOverride.StartOverrideNumberingValue != null)
            {
                return levelOverride.StartOverrideNumberingValue.Val.Value;
            }
            return level != null && level.StartNumberingValue != null ? level.StartNumberingValue.Val.Value : 1;
        }

        private static string Format(int value, string format)
        {
            switch (format)
            {
                case "lowerLetter":
                    return Letters(value).ToLowerInvariant();
                case "upperLetter":
                    return Letters(value);
                case "lowerRoman":
                    return Roman(value).ToLowerInvariant();
                case "upperRoman":
                    return Roman(value);
                case "decimalZero":
                    return value.ToString("00");
                case "none":
                case "bullet":
                    return string.Empty;
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Word's letter numbering: A..Z, then AA..ZZ, then AAA...
        /// </summary>
        private static string Letters(int value)
        {
            if (value < 1)
            {
                return string.Empty;
            }
            return new string((char)('A' + (value - 1) % 26), (value - 1) / 26 + 1);
        }

        private static string Roman(int value)
        {
            int[] numbers = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] letters = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            var result = new System.Text.StringBuilder();
            for (int i = 0; i < numbers.Length; i++)
            {
                for (; value >= numbers[i]; value -= numbers[i])
                {
                    result.Append(letters[i]);
                }
            }
            return result.ToString();
        }
    }
}
