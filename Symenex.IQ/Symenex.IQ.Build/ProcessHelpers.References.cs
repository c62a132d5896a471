using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Symenex.IQ.Build.Numbering;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// References: a numbering keyword and a number ("Clause 5.2(a)", "Schedule 2",
    /// "paragraph (b)"), found in the text and mapped to the document's numbering elements.
    /// </summary>
    public static partial class ProcessHelpers
    {
        /// <summary>Words that may stand between the numbers of a list of references ("5.1, 5.2 and 5.3").</summary>
        private static readonly HashSet<string> ReferenceListConnectors = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ",", "and", "or", "to", "through", "&", "-", "\u2013" };

        /// <summary>Words between a reference and the part it lies in ("paragraph 3 of Schedule 2").</summary>
        private static readonly HashSet<string> LocatorWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "of", "in", "to", "under" };

        /// <summary>
        /// The references in the paragraphs that are not excluded, in document order, each
        /// mapping to itself. A reference is the words of a number: any number right after a
        /// numbering keyword ("5" in "Clause 5", "(b)" in "paragraph (b)"), which becomes its
        /// ReferencePrefix, and a number shaped like a clause number anywhere ("5.2", "5(a)").
        /// After a plural keyword the further numbers of the list are references too ("6" in
        /// "Clauses 5 and 6"). Numbers inside a legislation found, the paragraph's own label and
        /// amounts ("2.5%", "$1.5") are not references.
        /// </summary>
        public static Dictionary<GroupWordsIQ, GroupWordsIQ> GetReferences(List<ParagraphIQ> paragraphs, Dictionary<int, bool> dictionaryParagraphsExclusions, Dispatcher dispatcher, List<GroupWordsIQ> legislationsFound)
        {
            var references = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
            var legislationWords = new HashSet<WordIQ>((legislationsFound ?? new List<GroupWordsIQ>()).Where(g => g.Words != null).SelectMany(g => g.Words));
            foreach (ParagraphIQ paragraph in paragraphs ?? new List<ParagraphIQ>())
            {
                if (Abort)
                {
                    break;
                }
                if (dictionaryParagraphsExclusions != null && dictionaryParagraphsExclusions.ContainsKey(paragraph.Position.ParagraphPositionHash))
                {
                    continue;
                }
                NumberingElement label = paragraph.Document.NumberingEngine.GetNumberingElement(paragraph);
                var taken = new HashSet<WordIQ>(label != null ? label.Words : new List<WordIQ>());
                foreach (WordIQ word in paragraph.WordsAll)
                {
                    if (taken.Contains(word) || legislationWords.Contains(word))
                    {
                        continue;
                    }
                    WordIQ keyword = GetKeyWordBefore(word);
                    List<WordIQ> number = ReadNumberWords(word);
                    if (number.Count == 0 || (keyword == null && !IsClauseShaped(number)) || IsAmount(number))
                    {
                        continue;
                    }
                    var reference = new GroupWordsIQ(number, eGroupWordsIQType.Numbering, dispatcher);
                    if (keyword != null)
                    {
                        reference.ReferencePrefix.Add(keyword);
                    }
                    references[reference] = reference;
                    taken.UnionWith(number);
                    if (keyword != null && !string.Equals(keyword.Text, NumberingEngine.GetKeyWord(keyword.Text), StringComparison.OrdinalIgnoreCase))
                    {
                        for (List<WordIQ> next = ReadListedNumber(number[number.Count - 1]); next.Count > 0; next = ReadListedNumber(next[next.Count - 1]))
                        {
                            var listed = new GroupWordsIQ(next, eGroupWordsIQType.Numbering, dispatcher);
                            references[listed] = listed;
                            taken.UnionWith(next);
                        }
                    }
                }
            }
            return references;
        }

        /// <summary>
        /// The reference right after the given words (a reference phrase such as "Clause" or
        /// "as set out in"): the spaces after them and a number ("Clause" gives " 5.2"), or a
        /// keyword and a number; null if none follows or the number is the paragraph's own label.
        /// The keyword found becomes its ReferencePrefix.
        /// </summary>
        public static GroupWordsIQ GetFollowingReference(GroupWordsIQ groupWordsIQ, Dispatcher dispatcher)
        {
            if (groupWordsIQ == null || groupWordsIQ.LastWord == null || groupWordsIQ.LastWord.NextParagraphWord == null)
            {
                return null;
            }
            WordIQ first = groupWordsIQ.LastWord.NextParagraphWord;
            WordIQ start = SkipSpaces(first);
            WordIQ keyword = start != null && start.WordType == eWordType.Word && NumberingEngine.GetKeyWord(start.Text) != null ? start : null;
            List<WordIQ> number = ReadNumberWords(keyword != null ? SkipSpaces(keyword.NextParagraphWord) : start);
            NumberingElement label = number.Count == 0 ? null : first.Paragraph.Document.NumberingEngine.GetNumberingElement(first.Paragraph);
            if (number.Count == 0 || (first == start && keyword == null) || (label != null && label.Words.Contains(number[0])))
            {
                return null;
            }
            var reference = new GroupWordsIQ(WordsBetween(first, number[number.Count - 1]), eGroupWordsIQType.Numbering, dispatcher);
            keyword = keyword ?? (NumberingEngine.GetKeyWord(groupWordsIQ.LastWord.Text) != null ? groupWordsIQ.LastWord : null);
            if (keyword != null)
            {
                reference.ReferencePrefix.Add(keyword);
            }
            return reference;
        }

        /// <summary>
        /// The numbering elements the reference points to; null if none. A keyword matches the
        /// headings with it ("Schedule 2", "Article 5") first; one that names a part of the
        /// document ("Schedule") matches nothing else. A number in brackets
        /// ("paragraph (b)") is first looked up under the clause the reference stands in and its
        /// parents ("5.2(b)", then "5(b)"), then as a full path.
        /// </summary>
        public static List<NumberingElement> CheckReferences(
            GroupWordsIQ reference,
            Dictionary<string, List<NumberingElement>> numberingElementsByRawPatternNoPunctuation,
            Dictionary<string, List<NumberingElement>> numberingElementsByPattern,
            Dictionary<NumberingElement, int> allNumberingElementsIndexByNumberingElement,
            List<NumberingElement> allNumberingElementsIndexKeys,
            Dispatcher dispatcher)
        {
            string keyword;
            List<NumberingElement.Part> parts = GetReferenceParts(reference, out keyword);
            if (parts == null)
            {
                return null;
            }
            string pattern = NumberingElement.Render(parts).ToLowerInvariant();
            string raw = NumberingElement.RenderRaw(parts).ToLowerInvariant();
            List<NumberingElement> found = null;
            if (keyword != null)
            {
                found = Find(numberingElementsByPattern, keyword + " " + pattern) ?? Find(numberingElementsByRawPatternNoPunctuation, keyword + " " + raw);
                if (found == null && NumberingEngine.IsHeadingKeyWord(keyword))
                {
                    return null;
                }
            }
            if (found == null && !parts[0].Dotted)
            {
                ParagraphIQ paragraph = reference.FirstWord.Sentence.Paragraph;
                for (NumberingElement context = paragraph.Document.NumberingEngine.GetContextElement(paragraph); found == null && context != null; context = context.Parent)
                {
                    found = Find(numberingElementsByPattern, NumberingElement.Render(context.FullParts.Concat(parts).ToList()).ToLowerInvariant());
                }
            }
            found = found ?? Find(numberingElementsByPattern, pattern) ?? Find(numberingElementsByRawPatternNoPunctuation, raw);
            return found == null ? null : new List<NumberingElement>(found);
        }

        /// <summary>
        /// Gives a reference without keyword ("5.2" in "Clauses 5.1 and 5.2") the keyword of the
        /// reference before it, when only list words ("," "and" "or" "to") stand between them in
        /// the same paragraph. A reference whose first word is a keyword takes that word.
        /// </summary>
        public static void ProcessReferenceForPreceedingKeyWord(GroupWordsIQ previousReference, GroupWordsIQ reference, Hashtable hashtableNumberingKeyWords)
        {
            if (reference.ReferencePrefix.Count > 0 || reference.FirstWord == null)
            {
                return;
            }
            if (hashtableNumberingKeyWords.ContainsKey(reference.FirstWord.Text))
            {
                reference.ReferencePrefix.Add(reference.FirstWord);
                return;
            }
            List<WordIQ> prefix = previousReference.ReferencePrefix.Count > 0 ? previousReference.ReferencePrefix
                : previousReference.FirstWord != null && hashtableNumberingKeyWords.ContainsKey(previousReference.FirstWord.Text) ? new List<WordIQ> { previousReference.FirstWord } : null;
            if (prefix == null || previousReference.LastWord == null || previousReference.LastWord.Sentence.Paragraph != reference.FirstWord.Sentence.Paragraph)
            {
                return;
            }
            WordIQ word = previousReference.LastWord.NextParagraphWord;
            while (word != null && word != reference.FirstWord && (word.WordType == eWordType.Space || ReferenceListConnectors.Contains(word.Text)))
            {
                word = word.NextParagraphWord;
            }
            if (word == reference.FirstWord)
            {
                reference.ReferencePrefix.AddRange(prefix);
            }
        }

        /// <summary>
        /// Drops the elements whose full path does not end as the reference does: with the same
        /// last value ("(b)" for "5.2(b)").
        /// </summary>
        public static void RemoveElementsWhoseEndPathDoNotMatch(List<NumberingElement> numberingElements, GroupWordsIQ reference)
        {
            string keyword;
            List<NumberingElement.Part> parts = GetReferenceParts(reference, out keyword);
            if (parts == null)
            {
                return;
            }
            string last = parts[parts.Count - 1].Value;
            numberingElements.RemoveAll(e => e.FullParts.Count == 0 || !string.Equals(e.FullParts[e.FullParts.Count - 1].Value, last, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Narrows the elements by the part the reference (or the list it starts) says they lie in
        /// ("paragraph 3 of Schedule 2", "clauses 4 and 5 of this Part"): keeps those under a heading with that keyword
        /// (and number), none when it lies in another text ("section 5 of the Companies Act").
        /// Without such words the elements stay as they are; null stays null.
        /// </summary>
        public static List<NumberingElement> FilterByLocatorTrigger(List<NumberingElement> numberingElements, GroupWordsIQ reference, NumberingEngine numberingEngine)
        {
            if (numberingElements == null || reference.LastWord == null)
            {
                return numberingElements;
            }
            WordIQ last = reference.LastWord;
            for (List<WordIQ> next = ReadListedNumber(last); next.Count > 0; next = ReadListedNumber(last))
            {
                last = next[next.Count - 1];
            }
            WordIQ word = SkipSpaces(last.NextParagraphWord);
            if (word == null || !LocatorWords.Contains(word.Text))
            {
                return numberingElements;
            }
            word = SkipSpaces(word.NextParagraphWord);
            bool self = word != null && string.Equals(word.Text, "this", StringComparison.OrdinalIgnoreCase);
            if (self || (word != null && string.Equals(word.Text, "the", StringComparison.OrdinalIgnoreCase)))
            {
                word = SkipSpaces(word.NextParagraphWord);
            }
            string keyword = word != null && word.WordType == eWordType.Word ? NumberingEngine.GetKeyWord(word.Text) : null;
            if (keyword == null)
            {
                return self || !NamesAnotherText(word) ? numberingElements : new List<NumberingElement>();
            }
            List<WordIQ> number = ReadNumberWords(SkipSpaces(word.NextParagraphWord));
            List<NumberingElement.Part> parts = number.Count > 0 ? NumberingEngine.ParseReferenceNumber(string.Concat(number.Select(w => w.Text))) : null;
            string value = parts != null ? NumberingElement.Render(parts) : null;
            if (value == null)
            {
                NumberingElement container = FindAncestor(numberingEngine.GetContextElement(reference.FirstWord.Sentence.Paragraph), keyword, null);
                if (container == null)
                {
                    return numberingElements;
                }
                value = NumberingElement.Render(container.Parts);
            }
            return numberingElements.Where(e => FindAncestor(e.Parent, keyword, value) != null).ToList();
        }

        /// <summary>
        /// Drops the references whose number is the label or the full path of one of the
        /// elements, written in any of the ways keys use; with a keyword that names a part of the
        /// document, that of a heading with it.
        /// </summary>
        public static void RemoveReferencesThatExists(Dictionary<GroupWordsIQ, GroupWordsIQ> references, List<NumberingElement> allNumberingElements)
        {
            var labels = new HashSet<string>();
            foreach (NumberingElement element in allNumberingElements)
            {
                string prefix = element.Keyword == null ? string.Empty : element.Keyword + " ";
                labels.Add(prefix + NumberingElement.Render(element.Parts).ToLowerInvariant());
                labels.Add(NumberingElement.Render(element.Parts).ToLowerInvariant());
                labels.Add(NumberingElement.Render(element.FullParts).ToLowerInvariant());
                labels.Add(NumberingElement.RenderRaw(element.FullParts).ToLowerInvariant());
            }
            foreach (GroupWordsIQ reference in references.Keys.ToList())
            {
                string keyword;
                List<NumberingElement.Part> parts = GetReferenceParts(reference, out keyword);
                string prefix = keyword != null && NumberingEngine.IsHeadingKeyWord(keyword) ? keyword + " " : string.Empty;
                if (parts != null && (labels.Contains(prefix + NumberingElement.Render(parts).ToLowerInvariant()) || labels.Contains(prefix + NumberingElement.RenderRaw(parts).ToLowerInvariant())))
                {
                    references.Remove(reference);
                }
            }
        }

        #region Reading references

        /// <summary>
        /// The parts of the reference's number and its keyword (singular, lower case; from its
        /// first word, its ReferencePrefix or the word before it, null without one).
        /// </summary>
        private static List<NumberingElement.Part> GetReferenceParts(GroupWordsIQ reference, out string keyword)
        {
            keyword = null;
            var words = reference.Words.SkipWhile(w => w.WordType == eWordType.Space).ToList();
            if (words.Count > 0 && words[0].WordType == eWordType.Word && NumberingEngine.GetKeyWord(words[0].Text) != null)
            {
                keyword = NumberingEngine.GetKeyWord(words[0].Text);
                words = words.Skip(1).SkipWhile(w => w.WordType == eWordType.Space).ToList();
            }
            else if (reference.ReferencePrefix.Count > 0)
            {
                keyword = NumberingEngine.GetKeyWord(reference.ReferencePrefix[0].Text);
            }
            else
            {
                WordIQ before = words.Count > 0 ? GetKeyWordBefore(words[0]) : null;
                keyword = before != null ? NumberingEngine.GetKeyWord(before.Text) : null;
            }
            return NumberingEngine.ParseReferenceNumber(string.Concat(words.TakeWhile(w => w.WordType != eWordType.Space).Select(w => w.Text)));
        }

        /// <summary>The numbering keyword right before the word, with only spaces between; null if none.</summary>
        private static WordIQ GetKeyWordBefore(WordIQ word)
        {
            WordIQ previous = word.PreviousParagraphWord;
            if (previous == null || previous.WordType != eWordType.Space)
            {
                return null;
            }
            previous = previous.PreviousParagraphWord;
            return previous != null && previous.WordType == eWordType.Word && NumberingEngine.GetKeyWord(previous.Text) != null ? previous : null;
        }

        /// <summary>A number shaped like a clause number: dotted ("5.2") or with brackets ("5(a)").</summary>
        private static bool IsClauseShaped(List<WordIQ> number)
        {
            return number[0].WordType == eWordType.Number && (number.Count > 1 || number[0].Text.IndexOf('.') > 0);
        }

        /// <summary>A number with a currency or other sign before it or a percent sign after it.</summary>
        private static bool IsAmount(List<WordIQ> number)
        {
            WordIQ before = number[0].PreviousParagraphWord;
            WordIQ after = number[number.Count - 1].NextParagraphWord;
            return (before != null && before.WordType == eWordType.Symbol) || (after != null && after.Text == "%");
        }

        private static WordIQ SkipSpaces(WordIQ word)
        {
            while (word != null && word.WordType == eWordType.Space)
            {
                word = word.NextParagraphWord;
            }
            return word;
        }

        private static List<WordIQ> WordsBetween(WordIQ first, WordIQ last)
        {
            var words = new List<WordIQ>();
            for (WordIQ word = first; word != null; word = word.NextParagraphWord)
            {
                words.Add(word);
                if (word == last)
                {
                    break;
                }
            }
            return words;
        }

        /// <summary>
        /// The words of a reference number starting at word: "5.2", "(b)", "IV" or "A", with any
        /// bracketed parts that follow ("5.2(a)(iv)"); empty if there is none.
        /// </summary>
        private static List<WordIQ> ReadNumberWords(WordIQ word)
        {
            var words = new List<WordIQ>();
            if (word == null)
            {
                return words;
            }
            if (word.WordType == eWordType.Number || word.WordType == eWordType.Word)
            {
                words.Add(word);
            }
            else if (!ReadBracket(word, words))
            {
                return words;
            }
            while (ReadBracket(words[words.Count - 1].NextParagraphWord, words))
            {
            }
            if (NumberingEngine.ParseReferenceNumber(string.Concat(words.Select(w => w.Text))) == null)
            {
                words.Clear();
            }
            return words;
        }

        /// <summary>Adds "(", a number or letters, ")" starting at word.</summary>
        private static bool ReadBracket(WordIQ word, List<WordIQ> words)
        {
            WordIQ value = word == null || word.Text != "(" ? null : word.NextParagraphWord;
            WordIQ close = value == null ? null : value.NextParagraphWord;
            if (close == null || close.Text != ")" || (value.WordType != eWordType.Number && value.WordType != eWordType.Word))
            {
                return false;
            }
            words.Add(word);
            words.Add(value);
            words.Add(close);
            return true;
        }

        /// <summary>The next number of a list of references after last ("5.1, 5.2 and 5.3"); empty if none.</summary>
        private static List<WordIQ> ReadListedNumber(WordIQ last)
        {
            WordIQ word = last.NextParagraphWord;
            bool connector = false;
            while (word != null && (word.WordType == eWordType.Space || ReferenceListConnectors.Contains(word.Text)))
            {
                connector |= word.WordType != eWordType.Space;
                word = word.NextParagraphWord;
            }
            return connector ? ReadNumberWords(word) : new List<WordIQ>();
        }

        /// <summary>
        /// The capitalised name starting at word names another text: two words or more ("Companies
        /// Act 2006", "Shareholders' Agreement") or a word such as "Act" or "Regulations".
        /// </summary>
        private static bool NamesAnotherText(WordIQ word)
        {
            int count = 0;
            bool trigger = false;
            for (; word != null && (word.WordType == eWordType.Space || word.Text == "'" || word.Text == "\u2019" || word.Capitalized || word.CapitalizedMixed || word.Uppercase); word = word.NextParagraphWord)
            {
                if (word.WordType == eWordType.Word)
                {
                    count++;
                    trigger |= DataObjectIQ.UsedNotDefinedSingleInstanceExceptionTriggers.ContainsKey(word.Text);
                }
            }
            return count > 1 || trigger;
        }

        /// <summary>The element or its nearest parent that is a heading with keyword (and value); null if none.</summary>
        private static NumberingElement FindAncestor(NumberingElement element, string keyword, string value)
        {
            for (; element != null; element = element.Parent)
            {
                if (element.Keyword == keyword && (value == null || string.Equals(NumberingElement.Render(element.Parts), value, StringComparison.OrdinalIgnoreCase)))
                {
                    return element;
                }
            }
            return null;
        }

        private static List<NumberingElement> Find(Dictionary<string, List<NumberingElement>> dictionary, string key)
        {
            List<NumberingElement> elements;
            return dictionary != null && dictionary.TryGetValue(key, out elements) && elements.Count > 0 ? elements : null;
        }

        #endregion
    }
}
