using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Symenex.IQ.Build.Numbering
{
    /// <summary>
    /// Reading labels: "1.", "1.1", "2.3(a)", "(a)", "iv)", "A.", "Article 5", "Schedule 2", and the
    /// keyword lists from the product data.
    /// </summary>
    public partial class NumberingEngine
    {
        /// <summary>Product data key of the numbering keywords ("Section", "Clause", "Schedule"...).</summary>
        internal const string DATA_NUMBERING_KEYWORDS = "NumberingKeyWords";

        /// <summary>Product data key of the numbering keywords that name a part of the document ("Schedule", "Part"...).</summary>
        internal const string DATA_HEADING_KEYWORDS = "HeadingKeyWords";

        /// <summary>Product data key of the phrases that introduce a reference, the default of the run's list.</summary>
        internal const string DATA_REFERENCE_KEYWORDS = "rd_reference_phrases";

        private const string Token = @"[A-Za-z]{1,4}|\d{1,3}";

        private static readonly Regex RomanNumeral = new Regex("^(?=[ivxlcdm])m{0,3}(cm|cd|d?c{0,3})(xc|xl|l?x{0,3})(ix|iv|v?i{0,3})$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>A label without keyword at the start of a text.</summary>
        private static readonly Regex PureLabel = new Regex(
            @"^(?:(?<n>\d{1,3}(?:\.\d{1,3})*)(?<nd>\.)?|\((?<p>" + Token + @")\)|(?<r>" + Token + @")\)|(?<d>[A-Za-z]{1,4})\.)(?<t>(?:\((?:" + Token + @")\))*)(?=[ \t\u00A0\v\r]|$)",
            RegexOptions.Compiled);

        /// <summary>A keyword and a number at the start of a text, e.g. "Article 5" or "SCHEDULE IV".</summary>
        private static readonly Regex KeywordLabel = new Regex(
            @"^(?<kw>[A-Za-z][A-Za-z\-]*)[ \u00A0]+(?<n>\d{1,3}(?:\.\d{1,3})*|[IVXLCDM]{1,6}|[ivxlcdm]{1,6}|[A-Z])(?<t>(?:\((?:" + Token + @")\))*)(?<end>\.?)(?=[ \t\u00A0\v\r:\-\u2013\u2014.]|$)",
            RegexOptions.Compiled);

        /// <summary>The title after a keyword label that starts its paragraph: "Section 2.1 Purchase. The Buyer...".</summary>
        private static readonly Regex RunInHeading = new Regex(@"^[ \u00A0]+\p{Lu}", RegexOptions.Compiled);

        /// <summary>A number as references write it: "5", "5.2", "5.2(a)(iv)", "(b)", "IV", "A".</summary>
        private static readonly Regex ReferenceNumber = new Regex(
            @"^(?:(?<n>\d{1,3}(?:\.\d{1,3})*)|\((?<p>" + Token + @")\)|(?<w>[IVXLCDM]{1,6}|[A-Z]))(?<t>(?:\((?:" + Token + @")\))*)$",
            RegexOptions.Compiled);

        private static Hashtable _hashtableNumberingKeyWords;
        private static Hashtable _hashtableReferenceKeyWords;
        private static Hashtable _hashtableHeadingKeyWords;

        /// <summary>
        /// The words that name a numbered part of a document ("section", "clause", "article",
        /// "schedule"...), from the product data, with their plurals ("sections", "annexes",
        /// "appendices"); any case matches. Each value is the keyword's singular form.
        /// </summary>
        public static Hashtable HashtableNumberingKeyWords
        {
            get { return _hashtableNumberingKeyWords ?? (_hashtableNumberingKeyWords = LoadKeyWords(DATA_NUMBERING_KEYWORDS)); }
        }

        /// <summary>
        /// The phrases that introduce a reference, from the product data (the default list of the
        /// run data "rd_reference_phrases"); any case matches.
        /// </summary>
        public static Hashtable HashtableReferenceKeyWords
        {
            get { return _hashtableReferenceKeyWords ?? (_hashtableReferenceKeyWords = LoadKeyWords(DATA_REFERENCE_KEYWORDS)); }
        }

        /// <summary>
        /// The keyword (singular, lower case) names a part of the document with a heading of its
        /// own ("schedule", "part"), never a clause: "Schedule 2" is no clause 2.
        /// </summary>
        internal static bool IsHeadingKeyWord(string keyword)
        {
            return (_hashtableHeadingKeyWords ?? (_hashtableHeadingKeyWords = LoadKeyWords(DATA_HEADING_KEYWORDS))).ContainsKey(keyword);
        }

        /// <summary>A roman numeral such as "iv" or "XII", in either case.</summary>
        public static bool CheckIfRomanCandidate(string text)
        {
            return !string.IsNullOrEmpty(text) && RomanNumeral.IsMatch(text.Trim());
        }

        /// <summary>The keyword in its singular form ("sections" gives "section"), null if the word is none.</summary>
        internal static string GetKeyWord(string word)
        {
            if (string.IsNullOrEmpty(word) || !HashtableNumberingKeyWords.ContainsKey(word))
            {
                return null;
            }
            return HashtableNumberingKeyWords[word].ToString().ToLowerInvariant();
        }

        private static Hashtable LoadKeyWords(string key)
        {
            var hashtable = new Hashtable(StringComparer.OrdinalIgnoreCase);
            object data = DataObjectIQ.GetData(key);
            var dictionary = data as IDictionary;
            if (dictionary != null)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    string value = entry.Value as string;
                    hashtable[entry.Key.ToString()] = string.IsNullOrEmpty(value) ? entry.Key.ToString() : value;
                }
            }
            else if (data is IEnumerable<string>)
            {
                foreach (string word in (IEnumerable<string>)data)
                {
                    hashtable[word] = word;
                }
            }
            // Each singular also stands for its plurals, which take it as value.
            foreach (string word in hashtable.Keys.Cast<string>().ToList())
            {
                string singular = (string)hashtable[word];
                foreach (string plural in new[] { word + "s", word + "es", word.EndsWith("ix", StringComparison.OrdinalIgnoreCase) ? word.Substring(0, word.Length - 2) + "ices" : null })
                {
                    if (plural != null && !hashtable.ContainsKey(plural))
                    {
                        hashtable[plural] = singular;
                    }
                }
            }
            return hashtable;
        }

        /// <summary>
        /// Reads the label at the start of text; null if there is none. length is the label's
        /// length in characters.
        /// </summary>
        internal static NumberingElement ParseLabel(string text, out int length)
        {
            length = 0;
            Match match = KeywordLabel.Match(text);
            string keyword = match.Success ? GetKeyWord(match.Groups["kw"].Value) : null;
            if (keyword != null && (match.Groups["end"].Length > 0 || IsHeadingEnd(text, match) || match.Groups["kw"].Value.ToUpperInvariant() == match.Groups["kw"].Value
                || RunInHeading.IsMatch(text.Substring(match.Length))))
            {
                var parts = ParseParts(match.Groups["n"].Value, string.Empty, match.Groups["t"].Value);
                if (parts == null)
                {
                    return null;
                }
                length = match.Length;
                return new NumberingElement
                {
                    Keyword = keyword,
                    KeywordText = match.Groups["kw"].Value,
                    Parts = parts,
                    T = match.Value
                };
            }
            match = PureLabel.Match(text);
            if (!match.Success)
            {
                return null;
            }
            List<NumberingElement.Part> pureParts;
            if (match.Groups["n"].Success)
            {
                // A bare number ("10 days...") is a label only before a tab.
                if (!match.Groups["nd"].Success && match.Groups["t"].Length == 0 && match.Groups["n"].Value.IndexOf('.') < 0
                    && (match.Length >= text.Length || text[match.Length] != '\t'))
                {
                    return null;
                }
                pureParts = ParseParts(match.Groups["n"].Value, match.Groups["nd"].Value, match.Groups["t"].Value);
            }
            else
            {
                string form = match.Groups["p"].Success ? "()" : match.Groups["r"].Success ? ")" : ".";
                string value = match.Groups["p"].Success ? match.Groups["p"].Value : match.Groups["r"].Success ? match.Groups["r"].Value : match.Groups["d"].Value;
                NumberingElement.Part first = ParsePart(value, form);
                pureParts = first == null ? null : ParseParts(null, null, match.Groups["t"].Value);
                if (pureParts != null)
                {
                    pureParts.Insert(0, first);
                }
            }
            if (pureParts == null)
            {
                return null;
            }
            length = match.Length;
            return new NumberingElement { Parts = pureParts, T = match.Value };
        }

        /// <summary>
        /// Reads the number of a reference, e.g. "5.2(a)" or "(b)"; null if text is not one.
        /// </summary>
        internal static List<NumberingElement.Part> ParseReferenceNumber(string text)
        {
            Match match = ReferenceNumber.Match(text ?? string.Empty);
            if (!match.Success)
            {
                return null;
            }
            if (match.Groups["n"].Success)
            {
                return ParseParts(match.Groups["n"].Value, string.Empty, match.Groups["t"].Value);
            }
            NumberingElement.Part first = ParsePart(match.Groups["p"].Success ? match.Groups["p"].Value : match.Groups["w"].Value, match.Groups["p"].Success ? "()" : string.Empty);
            List<NumberingElement.Part> parts = first == null ? null : ParseParts(null, null, match.Groups["t"].Value);
            if (parts != null)
            {
                parts.Insert(0, first);
            }
            return parts;
        }

        /// <summary>A heading label ends the paragraph's first line or is followed by a tab.</summary>
        private static bool IsHeadingEnd(string text, Match match)
        {
            int end = match.Index + match.Length;
            return end >= text.Length || text[end] == '\t' || text[end] == '\v' || text[end] == '\r' || text[end] == ':'
                || text[end] == '\u2013' || text[end] == '\u2014' || text[end] == '-';
        }

        /// <summary>
        /// Parts of a dotted number (each followed by "." but the last, which takes lastForm) and
        /// of bracketed tails such as "(a)(i)".
        /// </summary>
        private static List<NumberingElement.Part> ParseParts(string dotted, string lastForm, string tails)
        {
            var parts = new List<NumberingElement.Part>();
            if (!string.IsNullOrEmpty(dotted))
            {
                string[] numbers = dotted.Split('.');
                for (int i = 0; i < numbers.Length; i++)
                {
                    NumberingElement.Part part = ParsePart(numbers[i], i < numbers.Length - 1 ? "." : lastForm);
                    if (part == null)
                    {
                        return null;
                    }
                    parts.Add(part);
                }
            }
            foreach (Match tail in Regex.Matches(tails ?? string.Empty, @"\((" + Token + @")\)"))
            {
                NumberingElement.Part part = ParsePart(tail.Groups[1].Value, "()");
                if (part == null)
                {
                    return null;
                }
                parts.Add(part);
            }
            return parts;
        }

        /// <summary>
        /// One part: a number, a letter ("b", "aa") or a roman numeral ("iv"). A single "i" reads
        /// as roman and "v", "x"... as letters until the numbering around them says otherwise.
        /// </summary>
        internal static NumberingElement.Part ParsePart(string value, string form)
        {
            if (value.All(char.IsDigit))
            {
                return new NumberingElement.Part { Value = value, Kind = NumberingElement.KindNumeric, Form = form, Number = int.Parse(value) };
            }
            bool lower = value.All(char.IsLower);
            if (!lower && !value.All(char.IsUpper))
            {
                return null;
            }
            bool roman = CheckIfRomanCandidate(value);
            bool sameLetter = value.All(c => c == value[0]);
            if (roman && (value.Length > 1 || value[0] == 'i' || value[0] == 'I'))
            {
                return new NumberingElement.Part { Value = value, Kind = lower ? NumberingElement.KindLowerRoman : NumberingElement.KindUpperRoman, Form = form, Number = RomanValue(value) };
            }
            if (!sameLetter)
            {
                return null;
            }
            return new NumberingElement.Part { Value = value, Kind = lower ? NumberingElement.KindLowerLetter : NumberingElement.KindUpperLetter, Form = form, Number = LetterValue(value) };
        }

        /// <summary>The part read the other way: a roman numeral as a letter or a letter as a roman numeral.</summary>
        internal static NumberingElement.Part AlternatePart(NumberingElement.Part part)
        {
            if (part.Value.Length != 1 || !CheckIfRomanCandidate(part.Value))
            {
                return null;
            }
            bool lower = char.IsLower(part.Value[0]);
            bool roman = part.Kind == NumberingElement.KindLowerRoman || part.Kind == NumberingElement.KindUpperRoman;
            return new NumberingElement.Part
            {
                Value = part.Value,
                Form = part.Form,
                Kind = roman ? (lower ? NumberingElement.KindLowerLetter : NumberingElement.KindUpperLetter) : (lower ? NumberingElement.KindLowerRoman : NumberingElement.KindUpperRoman),
                Number = roman ? LetterValue(part.Value) : RomanValue(part.Value)
            };
        }

        private static int LetterValue(string value)
        {
            return char.ToLowerInvariant(value[0]) - 'a' + 1 + 26 * (value.Length - 1);
        }

        private static int RomanValue(string value)
        {
            const string digits = "ivxlcdm";
            int[] values = { 1, 5, 10, 50, 100, 500, 1000 };
            int total = 0;
            string lower = value.ToLowerInvariant();
            for (int i = 0; i < lower.Length; i++)
            {
                int current = values[digits.IndexOf(lower[i])];
                int next = i + 1 < lower.Length ? values[digits.IndexOf(lower[i + 1])] : 0;
                total += current < next ? -current : current;
            }
            return total;
        }
    }
}
