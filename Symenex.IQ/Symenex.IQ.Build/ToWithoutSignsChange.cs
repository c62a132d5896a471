using System.Linq;
using System.Text.RegularExpressions;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// Writes signs out as words ("&amp;" as "and", "%" as "percent", "$" as "dollar"...), so
    /// terms compare and sort by what they say.
    /// </summary>
    public partial class ToWithoutSignsChange
    {
        private static readonly string[,] Signs =
        {
            { "&", "and" }, { "%", "percent" }, { "$", "dollar" }, { "\u20AC", "euro" }, { "\u00A3", "pound" },
            { "\u00A5", "yen" }, { "\u00A2", "cent" }, { "\u00A7", "section" }, { "\u00B6", "paragraph" },
            { "@", "at" }, { "+", "plus" }, { "#", "number" }, { "\u00B0", "degrees" }, { "=", "equals" }
        };

        private static readonly Regex Spaces = new Regex(@"\s{2,}", RegexOptions.Compiled);

        /// <summary>
        /// A copy of words with the signs of the text at index (of every text for -1) written out,
        /// spaced from the words around them ("R&amp;D" gives "R and D"); null for no words or an
        /// index outside them.
        /// </summary>
        public Words Change(Words words, int index)
        {
            if (words == null || index < -1 || index >= words.Count)
            {
                return null;
            }
            return new Words(words.Select((textExtended, i) => index == -1 || i == index
                ? TextExtendedIQ.FromStringWithNoFormatting(Change(textExtended.Text))
                : textExtended));
        }

        private static string Change(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            string changed = text;
            for (int i = 0; i < Signs.GetLength(0); i++)
            {
                if (changed.Contains(Signs[i, 0]))
                {
                    changed = changed.Replace(Signs[i, 0], " " + Signs[i, 1] + " ");
                }
            }
            return changed == text ? text : Spaces.Replace(changed, " ").Trim();
        }
    }
}
