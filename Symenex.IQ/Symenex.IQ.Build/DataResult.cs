using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// The result tree of one filter: the parents (Results, each keyed by itself), each with its
    /// children. Changes to the tree run through the dispatcher of the host's view. A run resets
    /// the items (RunReset_ExistsInCurrentResults), adds what it finds again, and releases the
    /// items not found (RunReleaseFromGui_BasedOn_ExistsInCurrentResults).
    /// </summary>
    public partial class DataResult : IDisposable
    {
        public DataResult(string id, Dispatcher dispatcher)
        {
            Id = id;
            Dispatcher = dispatcher;
            FirstLoad = true;
            Results = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
            ResultsWatch = new ObservableCollection<GroupWordsIQ>();
        }

        public string Id { get; private set; }
        public Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Title shown above the tree.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// True until the owner has loaded the result once.
        /// </summary>
        public bool FirstLoad { get; set; }

        /// <summary>
        /// Drops, when the result is released, the items left without children: those that had
        /// children and those without words of their own.
        /// </summary>
        public bool RemoveChildless { get; set; }

        /// <summary>
        /// Number of levels, from the parents down, on which childless items are dropped (at
        /// least the parents).
        /// </summary>
        public int RemoveResultChildrenCount { get; set; }

        /// <summary>
        /// Order of the parents in ResultsWatch (null: the order they are added in).
        /// </summary>
        public Comparison<GroupWordsIQ> ResultComparisonGroups { get; set; }

        /// <summary>
        /// Menu commands by tree level: per label, the action and its can-execute check, both
        /// Function_Bool_1P_GroupWordsIQ.
        /// </summary>
        public Dictionary<int, Dictionary<string, object[]>> DataDelegates { get; set; }

        /// <summary>
        /// The parents, each keyed by itself.
        /// </summary>
        public Dictionary<GroupWordsIQ, GroupWordsIQ> Results { get; private set; }

        /// <summary>
        /// The parents as the view shows them, in ResultComparisonGroups order.
        /// </summary>
        public ObservableCollection<GroupWordsIQ> ResultsWatch { get; private set; }

        /// <summary>
        /// Adds a parent and marks it as found. When an equal parent is there already, that one
        /// is kept: it takes the new one's children and review state, and groupWordsIQ is set to
        /// it. Returns the parent held.
        /// </summary>
        public GroupWordsIQ AddGroupWordsIQ(ref GroupWordsIQ groupWordsIQ)
        {
            GroupWordsIQ added = groupWordsIQ;
            GroupWordsIQ.Invoke(Dispatcher, () =>
            {
                GroupWordsIQ existing;
                if (Results.TryGetValue(added, out existing))
                {
                    if (!ReferenceEquals(existing, added))
                    {
                        foreach (GroupWordsIQ child in added.Children.Values.ToList())
                        {
                            existing.AddGroupWordsIQ(child);
                        }
                        existing.IsReviewed = added.IsReviewed;
                        added = existing;
                    }
                }
                else
                {
                    added.Parent = null;
                    Results.Add(added, added);
                    GroupWordsIQ.InsertSorted(ResultsWatch, added, ResultComparisonGroups);
                    added.SetTree(this, 0);
                }
                added.ExistsInCurrentResult = true;
            });
            groupWordsIQ = added;
            return added;
        }

        /// <summary>
        /// Removes an item from its level (a parent from the results, a child from its parent)
        /// through the given dispatcher.
        /// </summary>
        public void RemoveGroupWordsIQ(GroupWordsIQ groupWordsIQ, Dispatcher dispatcher)
        {
            GroupWordsIQ.Invoke(dispatcher ?? Dispatcher, () => Remove(groupWordsIQ));
        }

        /// <summary>
        /// Removes an item from its level; with RemoveChildless, the parents it leaves childless go
        /// too.
        /// </summary>
        public void RemoveGroupWordsIQFromLevel(GroupWordsIQ groupWordsIQ)
        {
            GroupWordsIQ.Invoke(Dispatcher, () =>
            {
                GroupWordsIQ parent = groupWordsIQ.Parent;
                Remove(groupWordsIQ);
                while (RemoveChildless && parent != null && parent.IsChildless)
                {
                    GroupWordsIQ next = parent.Parent;
                    Remove(parent);
                    parent = next;
                }
            });
        }

        /// <summary>
        /// Removes the parent (level 0) the item belongs to, or the item itself when it is one.
        /// </summary>
        public void RemoveGroupWordsIQFromLevelZero(GroupWordsIQ groupWordsIQ)
        {
            RemoveGroupWordsIQFromLevel(AncestorAtLevel(groupWordsIQ, 0));
        }

        /// <summary>
        /// Removes the child (level 1) the item belongs to, or the item itself when it is a child
        /// or a parent.
        /// </summary>
        public void RemoveGroupWordsIQFromLevelOne(GroupWordsIQ groupWordsIQ)
        {
            RemoveGroupWordsIQFromLevel(AncestorAtLevel(groupWordsIQ, 1));
        }

        /// <summary>
        /// Marks the items as not found. scope is null, the DataObjectIQ or a Hashtable for all
        /// items, or the paragraphs (IEnumerable of ParagraphIQ) being processed again: then only
        /// the items with words in them.
        /// </summary>
        public void RunReset_ExistsInCurrentResults(object scope)
        {
            var paragraphs = scope as IEnumerable<ParagraphIQ>;
            HashSet<ParagraphIQ> paragraphsSet = paragraphs == null ? null : new HashSet<ParagraphIQ>(paragraphs);
            GroupWordsIQ.Invoke(Dispatcher, () =>
            {
                foreach (GroupWordsIQ parent in Results.Values)
                {
                    parent.ResetExistsInCurrentResult(paragraphsSet);
                }
            });
        }

        /// <summary>
        /// Drops the items not found since the reset, at every level, then (RemoveChildless) the
        /// childless ones.
        /// </summary>
        public void RunReleaseFromGui_BasedOn_ExistsInCurrentResults()
        {
            GroupWordsIQ.Invoke(Dispatcher, () =>
            {
                foreach (GroupWordsIQ parent in Results.Values.ToList())
                {
                    if (parent.ExistsInCurrentResult)
                    {
                        parent.ReleaseChildren();
                    }
                    else
                    {
                        Remove(parent);
                    }
                }
                if (RemoveChildless)
                {
                    foreach (GroupWordsIQ parent in Results.Values.ToList())
                    {
                        parent.PruneChildless(Math.Max(1, RemoveResultChildrenCount) - 1);
                        if (parent.IsChildless)
                        {
                            Remove(parent);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Disposes the items and empties the tree.
        /// </summary>
        public void Dispose()
        {
            GroupWordsIQ.Invoke(Dispatcher, () =>
            {
                foreach (GroupWordsIQ parent in Results.Values.ToList())
                {
                    parent.Dispose();
                }
                Results.Clear();
                ResultsWatch.Clear();
            });
            DataDelegates = null;
        }

        private void Remove(GroupWordsIQ groupWordsIQ)
        {
            if (groupWordsIQ.Parent != null)
            {
                groupWordsIQ.Parent.RemoveGroupWordsIQ(groupWordsIQ, false);
            }
            else if (Results.Remove(groupWordsIQ))
            {
                ResultsWatch.Remove(groupWordsIQ);
            }
        }

        private static GroupWordsIQ AncestorAtLevel(GroupWordsIQ groupWordsIQ, int level)
        {
            var line = new List<GroupWordsIQ>();
            for (GroupWordsIQ item = groupWordsIQ; item != null; item = item.Parent)
            {
                line.Insert(0, item);
            }
            return line[Math.Min(level, line.Count - 1)];
        }
    }
}
