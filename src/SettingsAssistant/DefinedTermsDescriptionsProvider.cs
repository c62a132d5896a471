/*
 * Builds every formatting variant of a defined-term description for the settings assistant. There
 * are 19 enclosing pairs: 3 brackets, 12 bracket-and-quote nestings and 4 quote pairs. There are
 * 14 flag combinations: 2 capitalization states times the 7 bold, underline and italic
 * combinations that have at least one set. That gives 266 descriptions.
 */
using Symenex.IQ.Build;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.Filters.SettingsAssistant
{
    public class DefinedTermsDescriptionsProvider : IDefinedTermsDescriptionsProvider
    {
        /// <summary>
        /// Each entry holds its opening character at index 0 and its closing character at index 1.
        /// </summary>
        readonly string[] arrOfBrackets = new string[] { "{}", "[]", "()" };
        readonly string[] arrOfQuotes = new string[] { "\"\"", "“”", "''", "‘’" };

        public List<DescriptionIQ> GetAllEnclosingDescriptionsWithFormatting(DataObjectIQ dataObjectIQ)
        {
            var result = from enclosing in GetPossibleEnclosing()
                         from isFullCapitalized in new[] { true, false }
                         from isBold in new[] { true, false }
                         from isUnderline in new[] { true, false }
                         from isItalic in new[] { true, false }
                         where isBold || isUnderline || isItalic
                         select CreateDescription(dataObjectIQ, enclosing.Item1, enclosing.Item2, isFullCapitalized, isBold, isUnderline, isItalic);
            return result.ToList();
        }

        private DescriptionIQ CreateDescription(DataObjectIQ dataObjectIQ, string prefix, string suffix, bool isFullCapitalized, bool isBold, bool isUnderline, bool isItalic)
        {
            // Passes "*" between prefix and suffix, plus !isFullCapitalized beside
            // isFullCapitalized, so exactly one of those two flags is true.
            return new DescriptionIQ(dataObjectIQ, prefix, suffix, "*", string.Empty, !isFullCapitalized, isFullCapitalized, isBold, isUnderline, isItalic, eDescriptionType.ClientProvided, eDescriptionSubType.None, false, string.Empty, string.Empty, string.Empty);
        }

        private IEnumerable<Tuple<string, string>> GetPossibleEnclosing()
        {
            List<Tuple<string,string>> enclosingList = new List<Tuple<string, string>>();

            foreach (var bracket in arrOfBrackets)
            {
                // Each bracket is added alone, then around each quote pair: "()" with "“”" gives
                // the prefix (“ and the suffix ”).
                enclosingList.Add(new Tuple<string, string>(bracket[0].ToString(), bracket[1].ToString()));
                foreach (var quotes in arrOfQuotes)
                {
                    string prefix = bracket[0] + quotes[0].ToString();
                    string suffix = quotes[1] + bracket[1].ToString();
                    enclosingList.Add(new Tuple<string, string>(prefix, suffix));
                }
            }
            // Bare quote pairs come after all bracket forms, so the list holds five entries per
            // bracket followed by four quote entries.
            foreach (var quotes in arrOfQuotes)
            {
                enclosingList.Add(new Tuple<string, string>(quotes[0].ToString(), quotes[1].ToString()));
            }

            return enclosingList;
        }
    }
}
