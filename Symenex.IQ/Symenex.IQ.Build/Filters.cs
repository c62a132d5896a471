using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// Loads result trees from found word groups (each group one place in the document).
    /// </summary>
    public static partial class Filters
    {
        /// <summary>
        /// Each group goes under a parent named by its text (or by the description that
        /// dictionaryDescriptions gives for that text), as a copy of its words keeping its review
        /// state. Each category of groupWordsSided becomes a parent with a child per text and the
        /// groups under those. Parents and children found again are kept and marked as found.
        /// </summary>
        public static void LoadResults(DataResult dataResult, List<GroupWordsIQ> groupWords, SortedList<string, List<GroupWordsIQ>> groupWordsSided, Comparison<GroupWordsIQ> comparisonGroups, Dictionary<string, string> dictionaryDescriptions, Dispatcher dispatcher)
        {
            if (groupWords != null)
            {
                foreach (GroupWordsIQ groupWordsIQ in Sorted(groupWords, comparisonGroups))
                {
                    string description;
                    if (dictionaryDescriptions == null || !dictionaryDescriptions.TryGetValue(groupWordsIQ.TextAll, out description))
                    {
                        description = groupWordsIQ.Text;
                    }
                    GroupWordsIQ parent = CreateTextGroup(groupWordsIQ, description, dispatcher);
                    dataResult.AddGroupWordsIQ(ref parent);
                    AddInstance(parent, groupWordsIQ, dispatcher);
                    parent.SetReviewedByChildren();
                }
            }
            if (groupWordsSided != null)
            {
                foreach (KeyValuePair<string, List<GroupWordsIQ>> category in groupWordsSided)
                {
                    var parent = new GroupWordsIQ(category.Key, category.Key, dispatcher);
                    dataResult.AddGroupWordsIQ(ref parent);
                    foreach (GroupWordsIQ groupWordsIQ in Sorted(category.Value, comparisonGroups))
                    {
                        GroupWordsIQ child = CreateTextGroup(groupWordsIQ, groupWordsIQ.Text, dispatcher);
                        GroupWordsIQ existing;
                        if (parent.Children.TryGetValue(child, out existing))
                        {
                            existing.ExistsInCurrentResult = true;
                            child.Dispose();
                            child = existing;
                        }
                        else
                        {
                            parent.AddGroupWordsIQ(child);
                        }
                        AddInstance(child, groupWordsIQ, dispatcher);
                        child.SetReviewedByChildren();
                    }
                    parent.SetReviewedByChildren();
                }
            }
        }

        /// <summary>
        /// The proper nouns by category: a parent per category, a child per text, the places
        /// under those.
        /// </summary>
        public static void LoadResultsProperNouns(DataResult dataResult, SortedList<string, List<GroupWordsIQ>> groupWordsSided, Comparison<GroupWordsIQ> comparisonGroups, Dispatcher dispatcher)
        {
            LoadResults(dataResult, null, groupWordsSided, comparisonGroups, null, dispatcher);
        }

        private static List<GroupWordsIQ> Sorted(List<GroupWordsIQ> groupWords, Comparison<GroupWordsIQ> comparisonGroups)
        {
            var sorted = new List<GroupWordsIQ>(groupWords);
            if (comparisonGroups != null)
            {
                sorted.Sort(comparisonGroups);
            }
            return sorted;
        }

        private static GroupWordsIQ CreateTextGroup(GroupWordsIQ groupWordsIQ, string text, Dispatcher dispatcher)
        {
            return new GroupWordsIQ(text, groupWordsIQ.TextAll, dispatcher)
            {
                TextExtended = groupWordsIQ.TextExtended,
                TextAllExtended = groupWordsIQ.TextAllExtended,
                CharacterTranslation = groupWordsIQ.CharacterTranslation,
                Type = groupWordsIQ.Type,
            };
        }

        private static void AddInstance(GroupWordsIQ parent, GroupWordsIQ groupWordsIQ, Dispatcher dispatcher)
        {
            var instance = new GroupWordsIQ(groupWordsIQ.Words, groupWordsIQ.Type, dispatcher)
            {
                IsReviewed = groupWordsIQ.IsReviewed,
                TextExtended = groupWordsIQ.TextExtended,
                TextAllExtended = groupWordsIQ.TextAllExtended,
                CharacterTranslation = groupWordsIQ.CharacterTranslation,
            };
            GroupWordsIQ existing;
            if (parent.Children.TryGetValue(instance, out existing))
            {
                existing.ExistsInCurrentResult = true;
                existing.IsReviewed = instance.IsReviewed;
                instance.Dispose();
            }
            else
            {
                parent.AddGroupWordsIQ(instance);
            }
        }
    }
}
