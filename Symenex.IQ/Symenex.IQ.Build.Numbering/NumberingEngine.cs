using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Symenex.IQ.Build.Numbering
{
    /// <summary>
    /// Recognises the numbering of a document's paragraphs: labels typed at the start of a
    /// paragraph, labels Word generates for list paragraphs, and list numbers typed inside a
    /// paragraph's text. It places each label in the numbering hierarchy, works out its full path
    /// and notes the labels whose numbering is inconsistent. The elements are built on first use
    /// and again after IgnoreWxyzInListNums or DictionaryParagraphsExclusions change.
    /// </summary>
    public partial class NumberingEngine
    {
        /// <summary>A list number inside the text: "(a)", "(iv)" or "(2)" after a space or a colon.</summary>
        private static readonly Regex InlineListNum = new Regex(@"(?<=^|[\s:;,])\((?<v>[a-z]{1,4}|[A-Z]{1,4}|\d{1,2})\)(?=[ \u00A0\t])", RegexOptions.Compiled);

        private readonly DocumentIQ _documentIQ;
        private bool _ignoreWxyzInListNums;
        private Dictionary<int, bool> _dictionaryParagraphsExclusions;
        private bool _built;

        private readonly Dictionary<NumberingElement, ParagraphIQ> _allNumberingElements = new Dictionary<NumberingElement, ParagraphIQ>();
        private readonly Dictionary<NumberingElement, int> _allNumberingElementsIndex = new Dictionary<NumberingElement, int>();
        private readonly Dictionary<string, List<NumberingElement>> _byPattern = new Dictionary<string, List<NumberingElement>>();
        private readonly Dictionary<string, List<NumberingElement>> _byRawPattern = new Dictionary<string, List<NumberingElement>>();
        private readonly Dictionary<ParagraphIQ, NumberingElement> _paragraphElements = new Dictionary<ParagraphIQ, NumberingElement>();
        private readonly Dictionary<ParagraphIQ, Dictionary<int, NumberingElement>> _listNums = new Dictionary<ParagraphIQ, Dictionary<int, NumberingElement>>();
        private readonly List<NumberingElement> _problems = new List<NumberingElement>();

        public NumberingEngine(DocumentIQ documentIQ)
        {
            _documentIQ = documentIQ;
        }

        /// <summary>
        /// True leaves "(w)", "(x)", "(y)" and "(z)" out of the list numbers inside paragraphs.
        /// </summary>
        public bool IgnoreWxyzInListNums
        {
            get { return _ignoreWxyzInListNums; }
            set
            {
                _built = _built && value == _ignoreWxyzInListNums;
                _ignoreWxyzInListNums = value;
            }
        }

        /// <summary>
        /// Paragraphs (by ParagraphPositionHash) whose numbering is not read, such as those of a
        /// table of contents.
        /// </summary>
        public Dictionary<int, bool> DictionaryParagraphsExclusions
        {
            get { return _dictionaryParagraphsExclusions; }
            set
            {
                _built = _built && value == _dictionaryParagraphsExclusions;
                _dictionaryParagraphsExclusions = value;
            }
        }

        /// <summary>Every element with its paragraph, in document order.</summary>
        public Dictionary<NumberingElement, ParagraphIQ> AllNumberingElements
        {
            get
            {
                Build();
                return _allNumberingElements;
            }
        }

        /// <summary>Every element with its place in document order.</summary>
        public Dictionary<NumberingElement, int> AllNumberingElementsIndexByNumberingElement
        {
            get
            {
                Build();
                return _allNumberingElementsIndex;
            }
        }

        /// <summary>
        /// The elements by their full path in lower case, written the one way keys use:
        /// "2.3(a)", "(b)", "schedule 2".
        /// </summary>
        public Dictionary<string, List<NumberingElement>> NumberingElementsByPattern
        {
            get
            {
                Build();
                return _byPattern;
            }
        }

        /// <summary>
        /// The elements by the values of their full path joined by full stops in lower case,
        /// without brackets: "2.3.a", "schedule 2".
        /// </summary>
        public Dictionary<string, List<NumberingElement>> NumberingElementsByRawPatternNoPunctuation
        {
            get
            {
                Build();
                return _byRawPattern;
            }
        }

        /// <summary>The label at the start of the paragraph; null without one.</summary>
        public NumberingElement GetNumberingElement(ParagraphIQ paragraphIQ)
        {
            Build();
            NumberingElement numberingElement;
            return _paragraphElements.TryGetValue(paragraphIQ, out numberingElement) ? numberingElement : null;
        }

        /// <summary>The list numbers inside the paragraph's text by their position; null without any.</summary>
        public Dictionary<int, NumberingElement> GetListNums(ParagraphIQ paragraphIQ)
        {
            Build();
            Dictionary<int, NumberingElement> listNums;
            return _listNums.TryGetValue(paragraphIQ, out listNums) ? listNums : null;
        }

        /// <summary>
        /// The elements whose number skips or repeats on their level, or which are written in
        /// another pattern than their siblings ("c)" among "(a)", "(b)"), in document order. With
        /// boolSuppressResultFromNumbering the labels Word generates are left out.
        /// </summary>
        public List<NumberingElement> GetNumberingElementsWithNumberingProblems(bool boolSuppressResultFromNumbering)
        {
            Build();
            return _problems.Where(e => !boolSuppressResultFromNumbering || e.Type != eNumberingType.NumberingLabel).ToList();
        }

        /// <summary>The nearest element at or before the paragraph, within the paragraphs read.</summary>
        internal NumberingElement GetContextElement(ParagraphIQ paragraphIQ)
        {
            Build();
            NumberingElement context = null;
            foreach (KeyValuePair<NumberingElement, ParagraphIQ> pair in _allNumberingElements)
            {
                if (pair.Value.Position.ParagraphIndex > paragraphIQ.Position.ParagraphIndex)
                {
                    break;
                }
                if (pair.Key.Type != eNumberingType.ListLevelNumberingPatternMixed)
                {
                    context = pair.Key;
                }
            }
            return context;
        }

        #region Build

        /// <summary>One level of the hierarchy while reading: the last element placed on it.</summary>
        private sealed class Level
        {
            public string Key;
            public string Form;
            public NumberingElement Last;
        }

        private void Build()
        {
            if (_built)
            {
                return;
            }
            _built = true;
            _allNumberingElements.Clear();
            _allNumberingElementsIndex.Clear();
            _byPattern.Clear();
            _byRawPattern.Clear();
            _paragraphElements.Clear();
            _listNums.Clear();
            _problems.Clear();

            // Typed labels make one hierarchy, each Word list another; the last label with a
            // keyword ("Schedule 2", "Section 2.1") holds the outermost labels of any hierarchy
            // that follow it.
            var stacks = new Dictionary<int, List<Level>>();
            var stack = new List<Level>();
            NumberingElement heading = null;
            foreach (ParagraphIQ paragraph in _documentIQ.StoriesParagraphsAll)
            {
                if (paragraph.InsideTable || (_dictionaryParagraphsExclusions != null && _dictionaryParagraphsExclusions.ContainsKey(paragraph.Position.ParagraphPositionHash)))
                {
                    continue;
                }
                var offsets = new List<int>();
                string text = GetText(paragraph, offsets);
                int labelEnd;
                NumberingElement element = ReadParagraphLabel(paragraph, text, offsets, out labelEnd);
                if (element != null)
                {
                    if (!stacks.TryGetValue(element.NumId, out stack))
                    {
                        stack = new List<Level>();
                        stacks.Add(element.NumId, stack);
                    }
                    Place(element, stack);
                    if (element.Keyword != null)
                    {
                        heading = element;
                    }
                    else if (element.Parent == null && heading != null)
                    {
                        element.Parent = heading;
                        SetFullPath(element);
                    }
                    _paragraphElements[paragraph] = element;
                    Add(element, paragraph);
                }
                ReadListNums(paragraph, text, offsets, labelEnd, element ?? (stack.Count > 0 ? stack[stack.Count - 1].Last : null));
            }
        }

        /// <summary>The paragraph's text as its words give it, with the start of each word.</summary>
        private static string GetText(ParagraphIQ paragraph, List<int> offsets)
        {
            var sb = new StringBuilder();
            foreach (WordIQ word in paragraph.WordsAll)
            {
                offsets.Add(sb.Length);
                sb.Append(word.Text);
            }
            return sb.ToString();
        }

        /// <summary>The words of the paragraph that cover the characters from start to end.</summary>
        private static List<WordIQ> GetWords(ParagraphIQ paragraph, List<int> offsets, int start, int end)
        {
            var words = new List<WordIQ>();
            for (int i = 0; i < offsets.Count; i++)
            {
                int wordEnd = offsets[i] + paragraph.WordsAll[i].Text.Length;
                if (wordEnd > start && offsets[i] < end)
                {
                    words.Add(paragraph.WordsAll[i]);
                }
            }
            return words;
        }

        /// <summary>
        /// The label Word generates for a list paragraph, else the label typed at its start.
        /// labelEnd is where the paragraph's own text starts.
        /// </summary>
        private NumberingElement ReadParagraphLabel(ParagraphIQ paragraph, string text, List<int> offsets, out int labelEnd)
        {
            labelEnd = 0;
            int length;
            NumberingElement element;
            if (paragraph.NumId.HasValue && !string.IsNullOrEmpty(paragraph.ListString))
            {
                element = ParseLabel(paragraph.ListString.Trim(), out length);
                if (element == null)
                {
                    return null;
                }
                element.Type = eNumberingType.NumberingLabel;
                element.T = paragraph.ListString.Trim();
                element.NumId = paragraph.NumId.Value;
            }
            else
            {
                int start = text.Length - text.TrimStart(' ', '\t', DocumentIQ.SPACE_NONBREAKING).Length;
                element = ParseLabel(text.Substring(start), out length);
                if (element == null)
                {
                    return null;
                }
                element.Type = eNumberingType.PhysicalNumberingPattern;
                element.PositionInParagraph = start;
                element.Words = GetWords(paragraph, offsets, start, start + length);
                labelEnd = start + length;
            }
            element.Paragraph = paragraph;
            element.PStyle = paragraph.StyleName ?? string.Empty;
            element.Indent = paragraph.Indent;
            return element;
        }

        /// <summary>
        /// Puts the element in the hierarchy: a level that already holds elements of its kind
        /// makes it their next sibling, else it opens a level under the last element. A heading
        /// with a keyword closes the levels without keyword first, that of a part ("Schedule 2")
        /// also those of clauses ("Section 2.1"). Notes a number that is not the
        /// next one and a label written in another pattern than its siblings.
        /// </summary>
        private void Place(NumberingElement element, List<Level> stack)
        {
            ResolveRoman(element, stack.Where(l => l.Last.Parts.Count == element.Parts.Count).Select(l => l.Last));
            string key = element.LevelKey;
            int index = stack.FindLastIndex(l => l.Key == key);
            bool problem = false;
            if (index < 0 && element.Keyword != null)
            {
                bool part = IsHeadingKeyWord(element.Keyword);
                while (stack.Count > 0 && (stack[stack.Count - 1].Last.Keyword == null || (part && !IsHeadingKeyWord(stack[stack.Count - 1].Last.Keyword))))
                {
                    stack.RemoveAt(stack.Count - 1);
                }
            }
            if (index >= 0)
            {
                stack.RemoveRange(index + 1, stack.Count - index - 1);
                NumberingElement sibling = stack[index].Last;
                element.Parent = index > 0 ? stack[index - 1].Last : null;
                problem = stack[index].Form != element.Form;
                if (SamePrefix(element.Parts, sibling.Parts))
                {
                    problem |= element.LastPart.Number != sibling.LastPart.Number + 1;
                }
                else
                {
                    problem |= element.LastPart.Number != 1 || !PrefixMatchesParent(element);
                }
                stack[index].Last = element;
            }
            else
            {
                element.Parent = stack.Count > 0 ? stack[stack.Count - 1].Last : null;
                problem = element.LastPart.Number != 1 || !PrefixMatchesParent(element);
                stack.Add(new Level { Key = key, Form = element.Form, Last = element });
            }
            element.IlvlGUI = element.Type == eNumberingType.NumberingLabel && element.Paragraph.Ilvl.HasValue ? element.Paragraph.Ilvl.Value + 1 : stack.Count;
            SetFullPath(element);
            if (problem)
            {
                _problems.Add(element);
            }
        }

        /// <summary>
        /// Reads a single "i", "v", "x"... the other way when that makes it the next number of one
        /// of the given elements ("i" after "h" is a letter, "v" after "iv" a roman numeral).
        /// </summary>
        private static void ResolveRoman(NumberingElement element, IEnumerable<NumberingElement> previous)
        {
            NumberingElement.Part alternate = AlternatePart(element.LastPart);
            if (alternate == null)
            {
                return;
            }
            NumberingElement.Part current = element.LastPart;
            foreach (NumberingElement last in previous)
            {
                NumberingElement.Part lastPart = last.LastPart;
                if (lastPart.Kind == current.Kind && lastPart.Number + 1 == current.Number)
                {
                    return;
                }
                if (lastPart.Kind == alternate.Kind && lastPart.Number + 1 == alternate.Number)
                {
                    element.Parts[element.Parts.Count - 1] = alternate;
                    return;
                }
            }
        }

        private static bool SamePrefix(List<NumberingElement.Part> parts, List<NumberingElement.Part> other)
        {
            for (int i = 0; i < parts.Count - 1; i++)
            {
                if (!parts[i].SameValue(other[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A label of several parts ("2.1") starts with the parts of its parent ("2."), when the
        /// parent's parts are of the same kinds.
        /// </summary>
        private static bool PrefixMatchesParent(NumberingElement element)
        {
            NumberingElement parent = element.Parent;
            if (parent == null || element.Parts.Count < 2 || parent.Keyword != null || parent.Parts.Count >= element.Parts.Count)
            {
                return true;
            }
            for (int i = 0; i < parent.Parts.Count; i++)
            {
                if (parent.Parts[i].Kind != element.Parts[i].Kind)
                {
                    return true;
                }
                if (parent.Parts[i].Number != element.Parts[i].Number)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The full path: the label's own parts when they already start with the parent's, when
        /// the parent is the heading of a part ("Schedule 2") or when the label is a dotted number;
        /// else the parent's full path followed by the label's parts ("2.1(a)" under "Section 2.1").
        /// </summary>
        private static void SetFullPath(NumberingElement element)
        {
            NumberingElement parent = element.Parent;
            element.FullParts = new List<NumberingElement.Part>();
            if (parent != null && (parent.Keyword == null || !IsHeadingKeyWord(parent.Keyword)) && element.Keyword == null && !element.Parts[0].Dotted
                && !(parent.FullParts.Count < element.Parts.Count && parent.FullParts.Select((p, i) => p.SameValue(element.Parts[i])).All(b => b)))
            {
                element.FullParts.AddRange(parent.FullParts);
            }
            element.FullParts.AddRange(element.Parts);
            string path = NumberingElement.Render(element.FullParts);
            element.KeyBasedOnPatternFullPathNoParentDuplication = element.Keyword == null ? path : element.KeywordText + " " + path;
            element.PatternArrayRawNoPunctuationTypes = element.FullParts.Select(p => p.Kind).ToList();
        }

        /// <summary>
        /// Reads the list numbers typed in the paragraph after its label. A series starts with its
        /// first number ("(a)", "(i)", "(1)") and takes the later numbers of its kind; a number
        /// right after a numbering keyword ("paragraph (b)") is a reference, not a list number.
        /// </summary>
        private void ReadListNums(ParagraphIQ paragraph, string text, List<int> offsets, int labelEnd, NumberingElement parent)
        {
            var listNums = new Dictionary<int, NumberingElement>();
            var series = new Dictionary<string, NumberingElement>();
            foreach (Match match in InlineListNum.Matches(text, labelEnd))
            {
                string before = text.Substring(0, match.Index).TrimEnd();
                string previousWord = Regex.Match(before, @"[A-Za-z\-]+$").Value;
                if (GetKeyWord(previousWord) != null || HashtableReferenceKeyWords.ContainsKey(previousWord) || Regex.IsMatch(before, @"\d$"))
                {
                    continue;
                }
                NumberingElement.Part part = ParsePart(match.Groups["v"].Value, "()");
                if (part == null)
                {
                    continue;
                }
                var element = new NumberingElement { Parts = new List<NumberingElement.Part> { part } };
                ResolveRoman(element, series.Values);
                part = element.LastPart;
                bool letter = part.Kind == NumberingElement.KindLowerLetter || part.Kind == NumberingElement.KindUpperLetter;
                if (_ignoreWxyzInListNums && letter && part.Number >= 23 && part.Number <= 26)
                {
                    continue;
                }
                NumberingElement last;
                bool started = series.TryGetValue(part.Kind, out last);
                if (!started && part.Number != 1)
                {
                    continue;
                }
                element.Type = eNumberingType.ListLevelNumberingPatternMixed;
                element.T = match.Value;
                element.Paragraph = paragraph;
                element.PStyle = paragraph.StyleName ?? string.Empty;
                element.Indent = paragraph.Indent;
                element.PositionInParagraph = match.Index;
                element.Words = GetWords(paragraph, offsets, match.Index, match.Index + match.Length);
                element.Parent = parent;
                element.NumId = parent != null ? parent.NumId : 0;
                element.ListNumLevel = (parent != null ? parent.IlvlGUI : 0) + 1;
                element.IlvlGUI = element.ListNumLevel;
                element.ListNumListName = part.Kind;
                SetFullPath(element);
                if (started && part.Number != last.LastPart.Number + 1)
                {
                    _problems.Add(element);
                }
                series[part.Kind] = element;
                listNums[match.Index] = element;
                Add(element, paragraph);
            }
            if (listNums.Count > 0)
            {
                _listNums[paragraph] = listNums;
            }
        }

        private void Add(NumberingElement element, ParagraphIQ paragraph)
        {
            _allNumberingElementsIndex[element] = _allNumberingElements.Count;
            _allNumberingElements[element] = paragraph;
            string prefix = element.Keyword == null ? string.Empty : element.Keyword + " ";
            AddTo(_byPattern, prefix + NumberingElement.Render(element.FullParts).ToLowerInvariant(), element);
            AddTo(_byRawPattern, prefix + NumberingElement.RenderRaw(element.FullParts).ToLowerInvariant(), element);
        }

        private static void AddTo(Dictionary<string, List<NumberingElement>> dictionary, string key, NumberingElement element)
        {
            List<NumberingElement> elements;
            if (!dictionary.TryGetValue(key, out elements))
            {
                elements = new List<NumberingElement>();
                dictionary.Add(key, elements);
            }
            elements.Add(element);
        }

        #endregion
    }
}
