/*
 * Moves candidate word groups into categories by testing Prefix_Suffix side-filter triggers
 * against each group's text. For each group, categories are tried in dictionary order. Within a
 * category, a trigger row must first match its prefix against the end of the group's text, or its
 * suffix against the end of its right-surround text. It must then pass a named regex applied to
 * text chosen by the row's processing scope. The first category that matches receives the group,
 * which is removed from groupWords.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions;

namespace Symenex.Filters.PreProcessors
{
    public partial class TermsUsedNotDefined : IPreProcessor
    {
        #region Class methods

        /// <summary>
        /// groupWords is both input and output: matched groups leave it and are appended under
        /// their category key in termsByCategory, which gets a new list on first use. Each
        /// Prefix_Suffix value in dictionaryTriggers must be a List&lt;string[]&gt; whose rows hold
        /// the pattern at index 0, a scope name at index 2 and a sideFiltersRegexes key at index 3.
        /// </summary>
        private static void ApplySidedFiltersPrefixSuffix(string rootFunction, int level, List<GroupWordsIQ> groupWords, 
            SortedList<string, List<GroupWordsIQ>> termsByCategory, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryTriggers, 
            Dictionary<string, string> sideFiltersRegexes) 
        {
            // Walking backwards lets RemoveAt(i) drop the current group while shifting only groups
            // that were already visited.
            for (int i = groupWords.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ groupWord = groupWords[i];
                if (groupWord.Words.Count == 0)
                    continue;
                
                Common.LogGroupWord(rootFunction, level, groupWord, "ApplySidedFiltersPrefixSuffix", "##StartingProcess##_PrefixSuffix_candidate");

                // Stays empty until a category's triggers match; a non-empty value both files the
                // group and stops the category loop.
                string category = string.Empty;
                foreach (var kvp in dictionaryTriggers)
                {
                    foreach (var kvpTriggers in kvp.Value)
                    {
                        if (kvpTriggers.Key != eSideFilterTriggersCollectionType.Prefix_Suffix)
                            continue;

                        var triggersCollection = kvpTriggers.Value as List<string[]>;
                        bool breakFor = false;
                        for (int j = 0; j < triggersCollection.Count; j++)
                        {
                            // SECOND -> In table Side_Filter_Triggers, for triggers of type PREFIX_SUFFIX we have the Pattern_Suffix field informed in the following way:
                            // If the Pattern_Suffix contains the character '|', then we assume it has a prefix and suffix parts, if not we assume it has ONLY prefix part.
                            // Each part could be empty, but if the '|' exists we always have two parts, prefix part is before '|' and suffix part is after '|'.
                            // For each part, we test the intended prefix or/and suffix against the corresponding term using the '.EndsWith(...)' method to determine whether we have a match with our term or not.

                            var parts = triggersCollection[j][0].Split('|');
                            // Worked splits: "abc|xyz" gives prefix "abc" and suffix "xyz", "abc|"
                            // gives only a prefix, "|xyz" only a suffix, and "abc" with no bar
                            // only a prefix; an empty pattern leaves both parts empty, so that row
                            // never matches.
                            string prefixPart = string.Empty;
                            string suffixPart = string.Empty;
                            if (parts.Length > 0)
                            {
                                if (parts.Length == 1 && parts[0].Length > 0)
                                    prefixPart = parts[0];
                                else if (parts.Length > 1)
                                {
                                    if (parts[0].Length > 0)
                                        prefixPart = parts[0];
                                    if (parts[1].Length > 0)
                                        suffixPart = parts[1];
                                }

                                // THIRD -> A trigger could have prefix and suffix defined, but only requires one to match the term(s).

                                string text = Common.GetTextForProcessing(groupWord, 0, groupWord.Words.Count - 1, eSideFilterRegexProcessingScope.Text);
                                string textForProcessingRightSurround = Common.GetTextForProcessing(groupWord, 0, groupWord.Words.Count - 1, eSideFilterRegexProcessingScope.RightSurround);

                                bool match = false;
                                // Taken together, the three branches set match when the prefix
                                // ends the text or the suffix ends the right-surround text; an
                                // empty part never counts as a match.
                                if (!String.IsNullOrEmpty(prefixPart) && !String.IsNullOrEmpty(suffixPart) && text.EndsWith(prefixPart) && textForProcessingRightSurround.EndsWith(suffixPart))
                                    match = true;
                                else if (!String.IsNullOrEmpty(prefixPart) && text.EndsWith(prefixPart))
                                    match = true;
                                else if (!String.IsNullOrEmpty(suffixPart) && textForProcessingRightSurround.EndsWith(suffixPart))
                                    match = true;

                                if (match)
                                {
                                    eSideFilterRegexProcessingScope processingScope;
                                    // An unparseable scope name sets match to false and reaches
                                    // the break below, ending the scan of this category's
                                    // remaining rows without assigning a category.
                                    if (Enum.TryParse(triggersCollection[j][2], out processingScope))
                                    {
                                        string textForProcessing = string.Empty;

                                        // With "processingScope = PreviousWords5" we match against the previous 30 characters.
                                        switch (processingScope)
                                        {
                                            case eSideFilterRegexProcessingScope.PreviousWords5:
                                                // For example, a 50-character text yields its last
                                                // 30 characters through Substring(20), while a
                                                // 12-character text is used whole because the start
                                                // is clamped at 0.
                                                textForProcessing = text.Substring(Math.Max(0, text.Length - 30));
                                                break;
                                            case eSideFilterRegexProcessingScope.Text:
                                            case eSideFilterRegexProcessingScope.FirstWord:
                                                textForProcessing = text;
                                                break;
                                            // RightSurround and LastWord reuse the right-surround
                                            // text already built for the suffix test instead of
                                            // building it again.
                                            case eSideFilterRegexProcessingScope.RightSurround:
                                            case eSideFilterRegexProcessingScope.LastWord:
                                                textForProcessing = textForProcessingRightSurround;
                                                break;
                                            default:
                                                textForProcessing = Common.GetTextForProcessing(groupWord, 0, groupWord.Words.Count - 1, processingScope);
                                                break;
                                        }
                                        var regularExpressionKey = triggersCollection[j][3];
                                        if (!string.IsNullOrEmpty(regularExpressionKey))
                                        {
                                            // The key must exist in sideFiltersRegexes, because
                                            // the dictionary indexer throws for a missing key;
                                            // this regex is the final test after the prefix or
                                            // suffix check.
                                            var match2 = Regex.Match(textForProcessing, sideFiltersRegexes[regularExpressionKey]);
                                            if (match2.Success)
                                                match = true;
                                            else
                                                match = false;
                                        }
                                        else
                                            match = false;
                                        // A regex hit sets breakFor and falls through to the break
                                        // that ends the row loop; a miss or an empty key uses
                                        // continue to try the next row.
                                        if (match)
                                            breakFor = true;
                                        else
                                            continue;
                                    }
                                    else
                                        match = false;
                                    break;
                                }
                            }
                        }

                        // Only a row that passed its regex assigns the category; rows that matched
                        // just on prefix or suffix leave it empty.
                        if (breakFor)
                            category = kvp.Key;
                        
                        // e.g. "TermsUsedNotDefined_Collection_LegislationWithInstances"
                        if (!string.IsNullOrEmpty(category))
                        {
                            // Create list of terms for the category if not there already
                            if (!termsByCategory.ContainsKey(category))
                                termsByCategory.Add(category, new List<GroupWordsIQ>());

                            termsByCategory[category].Add(groupWord);
                            Common.LogAddGroupWordToCategory(rootFunction, level, groupWord, "ApplySidedFiltersPrefixSuffix", "ApplySidedFiltersPrefixSuffix", category);
                            groupWords.RemoveAt(i);
                            Common.LogDeleteGroupWord(rootFunction, level, groupWord, "ApplySidedFiltersPrefixSuffix", "ApplySidedFiltersPrefixSuffix");
                        }
                    }
                    // Stops trying further categories, so a group goes to the first category, in
                    // dictionary enumeration order, whose triggers match.
                    if (!string.IsNullOrEmpty(category))
                        break;
                }
            }
        }
        
        #endregion
    }
}
