using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.IQ.Build;

namespace Symenex.Filters.SettingsAssistant
{
    /// <summary>
    /// Two descriptions are equal only if the first one is a DefinedTerms description and every
    /// pattern and formatting field is the same. Any other type is never equal, even to itself.
    /// </summary>
    public class DefinedTermsDescriptionsComparer : IEqualityComparer<DescriptionIQ>
    {
        public bool Equals(DescriptionIQ x, DescriptionIQ y)
        {
            return
                x.DescriptionType == eDescriptionType.DefinedTerms &&
                x.DescriptionType == y.DescriptionType
                && x.PatternPrefix == y.PatternPrefix
                && x.PatternSuffix == y.PatternSuffix
                && x.Capitalized == y.Capitalized
                && x.Uppercase == y.Uppercase
                && x.Bold == y.Bold
                && x.Underline == y.Underline
                && x.Italic == y.Italic;
        }

        public int GetHashCode(DescriptionIQ obj)
        {
            // Hashes by type alone, so all descriptions of one type fall into one bucket. This is
            // consistent with Equals.
            return obj.DescriptionType.GetHashCode();
        }

        /// <summary>
        /// Ranks are comparable only for formatting and capitalization. Do not use this to determine whether theyre the same. 
        /// </summary>
        /// <param name="description1"></param>
        /// <param name="description2"></param>
        /// <returns></returns>
        public static int CompareRanks(DescriptionIQ description1, DescriptionIQ description2)
        {
            // Ordered by the number of prefix entries, then by formatting rank, then by
            // capitalization rank. For example, Bold with Italic (rank 2) ranks above Bold alone
            // (rank 1) when the prefix counts are equal.
            if (description1.DictionaryPrefix.Count == description2.DictionaryPrefix.Count)
            {
                var formattingRank1 = GetFormattingRank(description1);
                var formattingRank2 = GetFormattingRank(description2);
                if (formattingRank1 == formattingRank2)
                {
                    var capRank1 = GetCapitalizedRank(description1);
                    var capRank2 = GetCapitalizedRank(description2);
                    if (capRank1 == capRank2)
                    {
                        return 0;
                    }
                    if (capRank1 < capRank2)
                    {
                        return -1;
                    }
                    return 1;
                }
                if (formattingRank1 < formattingRank2)
                {
                    return -1;
                }
                return 1;
            }
            if (description1.DictionaryPrefix.Count < description2.DictionaryPrefix.Count)
            {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Return 0-3 depending on how many of the properties B, I and U are set.
        /// </summary>
        /// <param name="descriptionIQ"></param>
        /// <returns></returns>
        static private int GetFormattingRank(DescriptionIQ descriptionIQ)
        {
            var rank = 0;
            if (descriptionIQ.Bold)
                rank = rank + 1;
            if (descriptionIQ.Italic)
                rank = rank + 1;
            if (descriptionIQ.Underline)
                rank = rank + 1;
            return rank;
        }

        /// <summary>
        /// If uppercase, rank is 1.
        /// If capitalized but not uppercase, rank is 0.
        /// If not capitalized, rank is -1.
        /// </summary>
        /// <param name="descriptionIQ"></param>
        /// <returns></returns>
        static private int GetCapitalizedRank(DescriptionIQ descriptionIQ)
        {
            if (descriptionIQ.Uppercase)
            {
                return 1;
            }
            if (descriptionIQ.Capitalized)
            {
                return 0;
            }
            return -1;
        }
    }
}
