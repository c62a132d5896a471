using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Symenex.IQ.Build.Numbering;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// A run of words found in the document: a term, a reference or an item of a result tree.
    /// An item of a tree knows its parent, its children (keyed by equality) and its DataResult.
    /// Two groups are equal when their given texts and their words are equal; the hash code is
    /// kept until HashCodeIsValid is set to false, so a group keeps its place in a dictionary
    /// while its words change.
    /// </summary>
    public partial class GroupWordsIQ : IDisposable
    {
        /// <summary>
        /// How a span of the document (the first) lies against another (the second).
        /// </summary>
        public enum eGroupWordIntersection
        {
            /// <summary>The spans do not overlap.</summary>
            None,
            /// <summary>Same start and same end.</summary>
            Exact,
            /// <summary>The first lies inside the second.</summary>
            Inner,
            /// <summary>The first covers the second and shares one of its ends.</summary>
            Outer,
            /// <summary>The first starts before the second and ends inside it.</summary>
            OuterLeft,
            /// <summary>The first starts inside the second and ends after it.</summary>
            OuterRight,
            /// <summary>The first starts before and ends after the second.</summary>
            OuterLeftAndRight,
        }

        private readonly List<WordIQ> _words = new List<WordIQ>();
        private string _text;
        private string _textAll;
        private int _hashCode;
        private bool _hadChildren;
        private bool _disposed;

        private GroupWordsIQ(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
            Type = eGroupWordsIQType.Default;
            Children = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
            ChildrenWatch = new ObservableCollection<GroupWordsIQ>();
            ReferencePrefix = new List<WordIQ>();
            ExistsInCurrentResult = true;
            RemoveResultChildrenCount = -1;
        }

        /// <summary>
        /// A group shown by its text (a caption, a term); textAll is its full text. An empty text
        /// counts as none: the text is then read from the words added later.
        /// </summary>
        public GroupWordsIQ(string text, string textAll, Dispatcher dispatcher)
            : this(dispatcher)
        {
            Text = text;
            TextAll = textAll;
        }

        /// <summary>
        /// A group whose texts are read from its words through the character translation.
        /// </summary>
        public GroupWordsIQ(TextExtendedIQ textExtended, TextExtendedIQ textAllExtended, Hashtable characterTranslation, Dispatcher dispatcher)
            : this(dispatcher)
        {
            TextExtended = textExtended;
            TextAllExtended = textAllExtended;
            CharacterTranslation = characterTranslation;
        }

        /// <summary>
        /// A group of the given words (the list is copied).
        /// </summary>
        public GroupWordsIQ(List<WordIQ> words, eGroupWordsIQType type, Dispatcher dispatcher)
            : this(dispatcher)
        {
            AddWords(words, type);
        }

        public GroupWordsIQ(WordIQ word, eGroupWordsIQType type, Dispatcher dispatcher)
            : this(dispatcher)
        {
            AddWord(word, type);
        }

        /// <summary>
        /// Raised with DISPOSE when the group starts disposing and with Disposed when it is done.
        /// </summary>
        public event EventHandler<IQEventOperation> StateChanged;

        public Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// The words, in order; the list itself, so changes to it change the group.
        /// </summary>
        public List<WordIQ> Words
        {
            get { return _words; }
        }

        public WordIQ FirstWord
        {
            get { return _words.Count > 0 ? _words[0] : null; }
        }

        public WordIQ LastWord
        {
            get { return _words.Count > 0 ? _words[_words.Count - 1] : null; }
        }

        /// <summary>
        /// The text shown: the text given (unless empty), else the text of the words (translated through
        /// CharacterTranslation when one is set); cut to MaxLengthText when that is set.
        /// </summary>
        public string Text
        {
            get
            {
                string text = _text ?? TranslatedTextFromWords();
                if (MaxLengthText > 0 && text.Length > MaxLengthText)
                {
                    text = text.Substring(0, MaxLengthText) + "...";
                }
                return text;
            }
            set { _text = string.IsNullOrEmpty(value) ? null : value; }
        }

        /// <summary>
        /// The full text: the full text given (unless empty), else the text of the words as for
        /// Text, not cut.
        /// </summary>
        public string TextAll
        {
            get { return _textAll ?? TranslatedTextFromWords(); }
            set { _textAll = string.IsNullOrEmpty(value) ? null : value; }
        }

        public TextExtendedIQ TextExtended { get; set; }
        public TextExtendedIQ TextAllExtended { get; set; }

        /// <summary>
        /// Character map applied to the words' text when the texts are read from the words.
        /// </summary>
        public Hashtable CharacterTranslation { get; set; }

        /// <summary>
        /// Longest Text shown (0: no limit).
        /// </summary>
        public int MaxLengthText { get; set; }

        public string TextSuffix { get; set; }
        public eGroupWordsIQType Type { get; set; }

        /// <summary>
        /// Where a definition stands: "IL" in line, "SE" in a section, "TB" in a table.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// The description the group was found for.
        /// </summary>
        public DescriptionIQ ParentDescription { get; set; }

        public string DocumentName { get; set; }
        public int DocumentNumber { get; set; }
        public string LinkedId { get; set; }
        public eNumberingType NumberingType { get; set; }

        /// <summary>
        /// The words of the key word that precedes a reference (e.g. "clause").
        /// </summary>
        public List<WordIQ> ReferencePrefix { get; private set; }

        /// <summary>
        /// Set when a word is added; the caller clears it to see whether the group grows.
        /// </summary>
        public bool AddedWord { get; set; }

        /// <summary>
        /// False makes the next GetHashCode compute the hash code again from the current words.
        /// </summary>
        public bool HashCodeIsValid { get; set; }

        public bool IsReviewed { get; set; }

        /// <summary>
        /// False after DataResult.RunReset_ExistsInCurrentResults until the item is found again;
        /// items still false are dropped by RunReleaseFromGui_BasedOn_ExistsInCurrentResults. A
        /// new group is true.
        /// </summary>
        public bool ExistsInCurrentResult { get; set; }

        /// <summary>
        /// How many levels below this item childless items are pruned (-1: as the DataResult says).
        /// </summary>
        public int RemoveResultChildrenCount { get; set; }

        /// <summary>
        /// Order of the children in ChildrenWatch (null: the order they are added in).
        /// </summary>
        public Comparison<GroupWordsIQ> ResultComparisonGroups { get; set; }

        public DataResult DataResult { get; set; }
        public GroupWordsIQ Parent { get; set; }

        /// <summary>
        /// Depth in the result tree: 0 for a parent, 1 for its children ...
        /// </summary>
        public int LevelDeep { get; set; }

        /// <summary>
        /// The children, each keyed by itself.
        /// </summary>
        public Dictionary<GroupWordsIQ, GroupWordsIQ> Children { get; private set; }

        /// <summary>
        /// The children as the view shows them, changed through the dispatcher.
        /// </summary>
        public ObservableCollection<GroupWordsIQ> ChildrenWatch { get; private set; }

        /// <summary>
        /// Adds a child; an equal child already there is replaced by it at the same place.
        /// </summary>
        public void AddGroupWordsIQ(GroupWordsIQ child)
        {
            Invoke(ViewDispatcher, () =>
            {
                GroupWordsIQ existing;
                int index = -1;
                if (Children.TryGetValue(child, out existing))
                {
                    if (ReferenceEquals(existing, child))
                    {
                        return;
                    }
                    index = ChildrenWatch.IndexOf(existing);
                    Children.Remove(existing);
                    if (index >= 0)
                    {
                        ChildrenWatch.RemoveAt(index);
                    }
                }
                child.Parent = this;
                child.SetTree(DataResult, LevelDeep + 1);
                Children.Add(child, child);
                if (index >= 0)
                {
                    ChildrenWatch.Insert(index, child);
                }
                else
                {
                    InsertSorted(ChildrenWatch, child, ResultComparisonGroups);
                }
                _hadChildren = true;
            });
        }

        /// <summary>
        /// Removes a child, through the dispatcher when throughDispatcher is set.
        /// </summary>
        public void RemoveGroupWordsIQ(GroupWordsIQ child, bool throughDispatcher)
        {
            Action remove = () =>
            {
                GroupWordsIQ existing;
                if (Children.TryGetValue(child, out existing))
                {
                    Children.Remove(existing);
                    ChildrenWatch.Remove(existing);
                }
            };
            if (throughDispatcher)
            {
                Invoke(ViewDispatcher, remove);
            }
            else
            {
                remove();
            }
        }

        /// <summary>
        /// A group with children is reviewed when all its children are.
        /// </summary>
        public void SetReviewedByChildren()
        {
            if (Children.Count > 0)
            {
                IsReviewed = Children.Values.All(child => child.IsReviewed);
            }
        }

        /// <summary>
        /// A copy with the same words, texts and settings, outside any result tree.
        /// </summary>
        public GroupWordsIQ CreateCopy()
        {
            var copy = new GroupWordsIQ(_text, _textAll, Dispatcher)
            {
                Type = Type,
                TextExtended = TextExtended,
                TextAllExtended = TextAllExtended,
                CharacterTranslation = CharacterTranslation,
                MaxLengthText = MaxLengthText,
                TextSuffix = TextSuffix,
                Identifier = Identifier,
                ParentDescription = ParentDescription,
                DocumentName = DocumentName,
                DocumentNumber = DocumentNumber,
                LinkedId = LinkedId,
                NumberingType = NumberingType,
                IsReviewed = IsReviewed,
            };
            copy._words.AddRange(_words);
            copy.ReferencePrefix.AddRange(ReferencePrefix);
            return copy;
        }

        /// <summary>
        /// Tells the subscribers, disposes the children that still belong to this group and drops
        /// the subscribers. The words stay.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            OnStateChanged(eOperation.DISPOSE);
            foreach (GroupWordsIQ child in Children.Values.ToList())
            {
                if (ReferenceEquals(child.Parent, this))
                {
                    child.Dispose();
                }
            }
            OnStateChanged(eOperation.Disposed);
            StateChanged = null;
        }

        public override bool Equals(object obj)
        {
            var other = obj as GroupWordsIQ;
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (ReferenceEquals(other, null) || _words.Count != other._words.Count
                || !string.Equals(_text, other._text, StringComparison.Ordinal)
                || !string.Equals(_textAll, other._textAll, StringComparison.Ordinal))
            {
                return false;
            }
            for (int i = 0; i < _words.Count; i++)
            {
                if (!Equals(_words[i], other._words[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Equal groups (as Equals: same texts given and same words), so that an item shown in a
        /// view matches the copy of it that an ignored or reviewed entry keeps.
        /// </summary>
        public static bool operator ==(GroupWordsIQ first, GroupWordsIQ second)
        {
            return ReferenceEquals(first, second) || (!ReferenceEquals(first, null) && first.Equals(second));
        }

        public static bool operator !=(GroupWordsIQ first, GroupWordsIQ second)
        {
            return !(first == second);
        }

        public override int GetHashCode()
        {
            if (!HashCodeIsValid)
            {
                unchecked
                {
                    int hash = 17;
                    hash = hash * 31 + (_text == null ? 0 : _text.GetHashCode());
                    hash = hash * 31 + (_textAll == null ? 0 : _textAll.GetHashCode());
                    foreach (WordIQ word in _words)
                    {
                        hash = hash * 31 + (word == null ? 0 : word.GetHashCode());
                    }
                    _hashCode = hash;
                }
                HashCodeIsValid = true;
            }
            return _hashCode;
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// True when the item has no children left: it had some, or it has no words of its own.
        /// </summary>
        internal bool IsChildless
        {
            get { return Children.Count == 0 && (_hadChildren || _words.Count == 0); }
        }

        private Dispatcher ViewDispatcher
        {
            get { return Dispatcher ?? (DataResult != null ? DataResult.Dispatcher : null); }
        }

        /// <summary>
        /// Sets the result and the depth of this item and of all below it.
        /// </summary>
        internal void SetTree(DataResult dataResult, int levelDeep)
        {
            DataResult = dataResult;
            LevelDeep = levelDeep;
            foreach (GroupWordsIQ child in Children.Values)
            {
                child.SetTree(dataResult, levelDeep + 1);
            }
        }

        /// <summary>
        /// Marks this item and those below it as not found yet; with paragraphs, only those with
        /// words in them (an item without words goes with the items below it). Returns whether
        /// this item was marked.
        /// </summary>
        internal bool ResetExistsInCurrentResult(HashSet<ParagraphIQ> paragraphs)
        {
            bool inScope = paragraphs == null || (_words.Count == 0 && Children.Count == 0)
                || _words.Any(word => word.Sentence != null && paragraphs.Contains(word.Sentence.Paragraph));
            foreach (GroupWordsIQ child in Children.Values)
            {
                inScope |= child.ResetExistsInCurrentResult(paragraphs);
            }
            if (inScope)
            {
                ExistsInCurrentResult = false;
            }
            return inScope;
        }

        /// <summary>
        /// Drops the children not found again, at every level.
        /// </summary>
        internal void ReleaseChildren()
        {
            foreach (GroupWordsIQ child in Children.Values.ToList())
            {
                if (child.ExistsInCurrentResult)
                {
                    child.ReleaseChildren();
                }
                else
                {
                    RemoveGroupWordsIQ(child, false);
                }
            }
        }

        /// <summary>
        /// Drops childless items down to the given number of levels below this one.
        /// </summary>
        internal void PruneChildless(int levels)
        {
            if (RemoveResultChildrenCount >= 0)
            {
                levels = Math.Min(levels, RemoveResultChildrenCount);
            }
            if (levels <= 0)
            {
                return;
            }
            foreach (GroupWordsIQ child in Children.Values.ToList())
            {
                child.PruneChildless(levels - 1);
                if (child.IsChildless)
                {
                    RemoveGroupWordsIQ(child, false);
                }
            }
        }

        private void OnStateChanged(eOperation operation)
        {
            EventHandler<IQEventOperation> handler = StateChanged;
            if (handler != null)
            {
                handler(this, new IQEventOperation(operation));
            }
        }

        /// <summary>
        /// Runs a change of a result tree on the dispatcher's thread (directly without one).
        /// </summary>
        internal static void Invoke(Dispatcher dispatcher, Action action)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // The (priority, delegate) overload is the one mono's WindowsBase has too.
                dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
        }

        /// <summary>
        /// Inserts an item after the last one that does not sort after it (at the end without a
        /// comparison).
        /// </summary>
        internal static void InsertSorted(ObservableCollection<GroupWordsIQ> items, GroupWordsIQ item, Comparison<GroupWordsIQ> comparison)
        {
            int index = items.Count;
            if (comparison != null)
            {
                while (index > 0 && comparison(items[index - 1], item) > 0)
                {
                    index--;
                }
            }
            items.Insert(index, item);
        }
    }
}
