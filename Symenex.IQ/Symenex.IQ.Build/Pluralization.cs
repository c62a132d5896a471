using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// Singular and plural forms of terms (English rules: -s, -es, -y/-ies, and plural markers
    /// such as "(s)" written after a term).
    /// </summary>
    public partial class Pluralization
    {
        /// <summary>
        /// Singularize: the forms to search for a defined term; a form that is itself another
        /// defined term is left out. Deterministic: every form, to find the defined term a found
        /// term belongs to.
        /// </summary>
        public enum PluralizationType
        {
            Singularize,
            Deterministic,
        }

        /// <summary>
        /// The term's forms, each as its words (spaces included), the term itself first: with
        /// its last word in the singular when it is plural, else in the plural; or, for a term
        /// ending in a plural marker such as "Party(ies)", the term without the marker and with
        /// it applied.
        /// </summary>
        public static List<List<string>> GetForms(List<string> words, ICollection<string> definedTexts, PluralizationType pluralizationType)
        {
            var forms = new List<List<string>> { words };
            string text = string.Concat(words);
            string marker = Terms.ListPluralTokens.FirstOrDefault(token => text.EndsWith(token, StringComparison.OrdinalIgnoreCase) && text.Length > token.Length);
            if (marker != null)
            {
                string stem = text.Substring(0, text.Length - marker.Length);
                List<string> stemWords = RemoveTrailingText(words, marker.Length);
                string ending = marker.Substring(1, marker.Length - 2);
                string last = stemWords.Count > 0 ? stemWords[stemWords.Count - 1] : string.Empty;
                string plural = ending == "ies" && last.EndsWith("y", StringComparison.OrdinalIgnoreCase)
                    ? last.Substring(0, last.Length - 1) + "ies"
                    : last + ending;
                forms.Add(stemWords);
                forms.Add(ReplaceLast(stemWords, plural));
                if (stem.Length == 0)
                {
                    forms.RemoveRange(1, 2);
                }
            }
            else
            {
                int index = words.FindLastIndex(word => word.Length > 0 && char.IsLetter(word[word.Length - 1]));
                if (index >= 0)
                {
                    string singular = Singular(words[index]);
                    var formWords = new List<string>(words);
                    formWords[index] = singular != words[index] ? singular : Plural(words[index]);
                    forms.Add(formWords);
                }
            }
            var result = new List<List<string>>();
            var seen = new HashSet<string>();
            foreach (List<string> form in forms)
            {
                string formText = string.Concat(form);
                if (!seen.Add(formText))
                {
                    continue;
                }
                if (pluralizationType == PluralizationType.Singularize && result.Count > 0 && definedTexts != null && definedTexts.Contains(formText))
                {
                    continue;
                }
                result.Add(form);
            }
            return result;
        }

        /// <summary>
        /// The plural of a word ("Party" gives "Parties", "Box" "Boxes", "Buyer" "Buyers"), in
        /// capitals when the word is.
        /// </summary>
        public static string Plural(string word)
        {
            string lower = word.ToLowerInvariant();
            string plural;
            if (lower.Length > 1 && lower.EndsWith("y") && "aeiou".IndexOf(lower[lower.Length - 2]) < 0)
            {
                plural = word.Substring(0, word.Length - 1) + "ies";
            }
            else if (lower.EndsWith("s") || lower.EndsWith("x") || lower.EndsWith("z") || lower.EndsWith("ch") || lower.EndsWith("sh"))
            {
                plural = word + "es";
            }
            else
            {
                plural = word + "s";
            }
            return IsUpper(word) ? plural.ToUpperInvariant() : plural;
        }

        /// <summary>
        /// The singular of a plural word ("Parties" gives "Party", "Boxes" "Box", "Services"
        /// "Service"); a word not in a plural form is returned as it is.
        /// </summary>
        public static string Singular(string word)
        {
            string lower = word.ToLowerInvariant();
            if (lower.Length > 3 && lower.EndsWith("ies"))
            {
                return word.Substring(0, word.Length - 3) + (IsUpper(word) ? "Y" : "y");
            }
            if (lower.Length > 3 && (lower.EndsWith("sses") || lower.EndsWith("xes") || lower.EndsWith("zes") || lower.EndsWith("ches") || lower.EndsWith("shes")))
            {
                return word.Substring(0, word.Length - 2);
            }
            if (lower.Length > 1 && lower.EndsWith("s") && !lower.EndsWith("ss") && !lower.EndsWith("us") && !lower.EndsWith("is"))
            {
                return word.Substring(0, word.Length - 1);
            }
            return word;
        }

        private static bool IsUpper(string word)
        {
            return word.Any(char.IsLetter) && !word.Any(char.IsLower);
        }

        private static List<string> RemoveTrailingText(List<string> words, int length)
        {
            var result = new List<string>(words);
            while (length > 0 && result.Count > 0)
            {
                string last = result[result.Count - 1];
                result.RemoveAt(result.Count - 1);
                if (last.Length > length)
                {
                    result.Add(last.Substring(0, last.Length - length));
                }
                length -= last.Length;
            }
            return result;
        }

        private static List<string> ReplaceLast(List<string> words, string last)
        {
            var result = new List<string>(words);
            if (result.Count > 0)
            {
                result[result.Count - 1] = last;
            }
            return result;
        }
    }
}
