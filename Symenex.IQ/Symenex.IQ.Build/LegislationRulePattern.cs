using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// Recognises rule numbers such as "Rule 10b-5" or "144A" and hyphenated designations such as
    /// "Form 10-K" or "Regulation S-K", which point to legislation rather than to the document.
    /// </summary>
    public static partial class LegislationRulePattern
    {
        private static readonly Regex Rule = new Regex(@"^(?:rules?\s+\S.*|\d+[a-z]+\d*-\d+[a-z]?(?:\([a-z0-9]+\))*|\d{2,4}[A-Z](?:\([a-z0-9]+\))*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly Regex RuleWord = new Regex(@"^rules?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>Each part is upper case letters, digits, or digits with lower case letters: "10-K", "S-K", "10b-5".</summary>
        private static readonly Regex HyphenPattern = new Regex(@"^(?:[A-Z]{1,5}|\d{1,5}[a-z]{0,2}\d{0,3})(?:-(?:[A-Z]{1,5}|\d{1,5}[a-z]{0,2}\d{0,3}))+$", RegexOptions.Compiled);

        /// <summary>
        /// The text is a rule: it starts with "Rule" ("Rule 506(b)"), or it is a rule number such
        /// as "10b-5" or "144A".
        /// </summary>
        public static bool IsItRule(string text)
        {
            return !string.IsNullOrEmpty(text) && Rule.IsMatch(text.Trim());
        }

        /// <summary>
        /// The word comes right after a rule: the content word before it is "Rule" or a rule
        /// number ("Rule 12b-2 (b)").
        /// </summary>
        public static bool IsFollowingAfterRule(WordIQ wordIQ)
        {
            WordIQ previous = wordIQ == null ? null : wordIQ.PreviousParagraphWord;
            while (previous != null && (previous.WordType == eWordType.Space || previous.WordType == eWordType.Tab))
            {
                previous = previous.PreviousParagraphWord;
            }
            if (previous == null)
            {
                return false;
            }
            return RuleWord.IsMatch(previous.Text) || IsItRule(GetCompound(previous)) || (previous.Text == ")" && IsFollowingAfterRuleBracket(previous));
        }

        /// <summary>
        /// The word is part of a hyphenated designation such as "10-K", "S-K" or "10b-5" (the
        /// words joined by hyphens without spaces).
        /// </summary>
        public static bool IsWordPartOfHyphenPattern(WordIQ wordIQ)
        {
            if (wordIQ == null || wordIQ.WordType == eWordType.Space || wordIQ.WordType == eWordType.Tab)
            {
                return false;
            }
            string compound = GetCompound(wordIQ);
            return compound.IndexOf('-') > 0 && compound.Any(char.IsLetter) && HyphenPattern.IsMatch(compound);
        }

        /// <summary>"(b)" after a rule number: looks past the bracket to what comes before it.</summary>
        private static bool IsFollowingAfterRuleBracket(WordIQ closing)
        {
            WordIQ open = closing.PreviousParagraphWord == null ? null : closing.PreviousParagraphWord.PreviousParagraphWord;
            return open != null && open.Text == "(" && IsFollowingAfterRule(open);
        }

        /// <summary>The run of letters, digits and hyphens, without spaces, that holds the word.</summary>
        private static string GetCompound(WordIQ wordIQ)
        {
            if (!IsCompoundPart(wordIQ))
            {
                return wordIQ.Text;
            }
            WordIQ first = wordIQ;
            while (first.PreviousParagraphWord != null && IsCompoundPart(first.PreviousParagraphWord))
            {
                first = first.PreviousParagraphWord;
            }
            var sb = new StringBuilder();
            for (WordIQ word = first; word != null && IsCompoundPart(word); word = word.NextParagraphWord)
            {
                sb.Append(word.Text);
            }
            return sb.ToString();
        }

        private static bool IsCompoundPart(WordIQ wordIQ)
        {
            return wordIQ.WordType == eWordType.Word || wordIQ.WordType == eWordType.Number || wordIQ.WordType == eWordType.Hyphen;
        }
    }
}
