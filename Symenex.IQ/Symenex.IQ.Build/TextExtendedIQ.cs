using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// One run of formatted text.
    /// </summary>
    public class TextRunIQ
    {
        public string Text { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
    }

    /// <summary>
    /// Text with its formatting, kept as WordML runs, for results whose text has symbols.
    /// </summary>
    public partial class TextExtendedIQ
    {
        public const string WORD_NAMESPACE = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// Wraps WordML (runs) in one element that declares the w: namespace; {0} is the WordML.
        /// </summary>
        public const string WORD_NAMESPACE_WRAPPER = "<w:wrapper xmlns:w=\"" + WORD_NAMESPACE + "\">{0}</w:wrapper>";

        private static readonly XNamespace W = WORD_NAMESPACE;

        public TextExtendedIQ(string runsWordML)
            : this(runsWordML, eCompareTypeSpacesHyphenes.Default)
        {
        }

        /// <summary>
        /// Reads the runs of runsWordML ("&lt;w:r&gt;...&lt;/w:r&gt;..."); spacesHyphenes says whether
        /// non-breaking spaces and hyphens become plain ones in Text.
        /// </summary>
        public TextExtendedIQ(string runsWordML, eCompareTypeSpacesHyphenes spacesHyphenes)
        {
            SpacesHyphenes = spacesHyphenes;
            Runs = new List<TextRunIQ>();
            XElement wrapper = XElement.Parse(string.Format(WORD_NAMESPACE_WRAPPER, runsWordML ?? string.Empty));
            foreach (XElement run in wrapper.Descendants(W + "r"))
            {
                XElement properties = run.Element(W + "rPr");
                Add(string.Concat(run.Elements(W + "t").Select(t => t.Value)), IsOn(properties, "b"), IsOn(properties, "i"), IsOn(properties, "u"));
            }
        }

        /// <summary>
        /// Takes the characters with their formatting, one run per change of formatting.
        /// </summary>
        public TextExtendedIQ(List<CharacterIQ> characters, eCompareTypeSpacesHyphenes spacesHyphenes)
        {
            SpacesHyphenes = spacesHyphenes;
            Runs = new List<TextRunIQ>();
            foreach (CharacterIQ character in characters)
            {
                Add(character.Character.ToString(), character.Bold, character.Italic, character.Underline);
            }
        }

        public List<TextRunIQ> Runs { get; private set; }

        public eCompareTypeSpacesHyphenes SpacesHyphenes { get; private set; }

        /// <summary>
        /// The plain text; non-breaking spaces and hyphens become plain ones unless spacesHyphenes
        /// keeps them (PreserveAll, CompareFullInstance, Disable, None).
        /// </summary>
        public string Text
        {
            get
            {
                string text = string.Concat(Runs.Select(r => r.Text));
                switch (SpacesHyphenes)
                {
                    case eCompareTypeSpacesHyphenes.PreserveAll:
                    case eCompareTypeSpacesHyphenes.CompareFullInstance:
                    case eCompareTypeSpacesHyphenes.Disable:
                    case eCompareTypeSpacesHyphenes.None:
                        return text;
                    default:
                        return text.Replace(DocumentIQ.SPACE_NONBREAKING, DocumentIQ.SPACE).Replace(DocumentIQ.HYPHEN_H, DocumentIQ.HYPHEN);
                }
            }
        }

        /// <summary>
        /// The runs as WordML.
        /// </summary>
        public string RunsWordML
        {
            get { return string.Concat(Runs.Select(r => GetRunWordML(r.Text, r.Bold, r.Italic, r.Underline))); }
        }

        /// <summary>
        /// Plain text as one run without formatting.
        /// </summary>
        public static TextExtendedIQ FromStringWithNoFormatting(string text)
        {
            return new TextExtendedIQ(GetRunWordML(text, false, false, false), eCompareTypeSpacesHyphenes.PreserveAll);
        }

        /// <summary>
        /// One WordML run: "&lt;w:r&gt;&lt;w:rPr&gt;&lt;w:b/&gt;&lt;/w:rPr&gt;&lt;w:t xml:space="preserve"&gt;text&lt;/w:t&gt;&lt;/w:r&gt;".
        /// </summary>
        public static string GetRunWordML(string text, bool bold, bool italic, bool underline)
        {
            var builder = new StringBuilder("<w:r>");
            if (bold || italic || underline)
            {
                builder.Append("<w:rPr>").Append(bold ? "<w:b/>" : string.Empty).Append(italic ? "<w:i/>" : string.Empty)
                       .Append(underline ? "<w:u w:val=\"single\"/>" : string.Empty).Append("</w:rPr>");
            }
            return builder.Append("<w:t xml:space=\"preserve\">").Append(SecurityElement.Escape(new string(text.Where(c => c >= ' ' || c == '\t').ToArray()))).Append("</w:t></w:r>").ToString();
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Appends text, to the last run when its formatting is the same.
        /// </summary>
        private void Add(string text, bool bold, bool italic, bool underline)
        {
            TextRunIQ last = Runs.LastOrDefault();
            if (last == null || last.Bold != bold || last.Italic != italic || last.Underline != underline)
            {
                last = new TextRunIQ { Text = string.Empty, Bold = bold, Italic = italic, Underline = underline };
                Runs.Add(last);
            }
            last.Text += text;
        }

        private static bool IsOn(XElement properties, string name)
        {
            XElement element = properties != null ? properties.Element(W + name) : null;
            if (element == null)
            {
                return false;
            }
            string value = (string)element.Attribute(W + "val");
            return value == null || (value != "0" && value != "false" && value != "none");
        }
    }
}
