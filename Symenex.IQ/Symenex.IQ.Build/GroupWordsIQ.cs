using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Symenex.IQ.Build.Numbering;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// A run of words found in the document: a term, a reference or an item of a result tree.
    /// </summary>
    public partial class GroupWordsIQ : IDisposable
    {
        /// <summary>
        /// How one span of the document lies against another.
        /// </summary>
        public enum eGroupWordIntersection
        {
            None,
            Exact,
            Inner,
            Outer,
            OuterLeft,
            OuterRight,
            OuterLeftAndRight,
        }

        public GroupWordsIQ(string text, string textAll, Dispatcher dispatcher) { throw new NotImplementedException(); }
        public GroupWordsIQ(TextExtendedIQ textExtended, TextExtendedIQ textAllExtended, Hashtable characterTranslation, Dispatcher dispatcher) { throw new NotImplementedException(); }
        public GroupWordsIQ(List<WordIQ> words, eGroupWordsIQType type, Dispatcher dispatcher) { throw new NotImplementedException(); }
        public GroupWordsIQ(WordIQ word, eGroupWordsIQType type, Dispatcher dispatcher) { throw new NotImplementedException(); }

        public event EventHandler<IQEventOperation> StateChanged;

        public Dispatcher Dispatcher { get; private set; }
        public List<WordIQ> Words { get { throw new NotImplementedException(); } }
        public WordIQ FirstWord { get { throw new NotImplementedException(); } }
        public WordIQ LastWord { get { throw new NotImplementedException(); } }
        public string Text { get; set; }
        public string TextAll { get; set; }
        public string TextFromWords { get { throw new NotImplementedException(); } }
        public TextExtendedIQ TextExtended { get; set; }
        public TextExtendedIQ TextAllExtended { get; set; }
        public Hashtable CharacterTranslation { get; set; }
        public int MaxLengthText { get; set; }
        public string TextSuffix { get; set; }
        public eGroupWordsIQType Type { get; set; }
        public string Identifier { get; set; }
        public DescriptionIQ ParentDescription { get; set; }
        public string DocumentName { get; set; }
        public int DocumentNumber { get; set; }
        public string LinkedId { get; set; }
        public eNumberingType NumberingType { get; set; }
        public List<WordIQ> ReferencePrefix { get; private set; }
        public bool AddedWord { get; set; }
        public bool HashCodeIsValid { get; set; }
        public bool IsReviewed { get; set; }
        public bool ExistsInCurrentResult { get; set; }
        public int RemoveResultChildrenCount { get; set; }
        public Comparison<GroupWordsIQ> ResultComparisonGroups { get; set; }
        public DataResult DataResult { get; set; }
        public GroupWordsIQ Parent { get; set; }
        public Dictionary<GroupWordsIQ, GroupWordsIQ> Children { get; private set; }
        public ObservableCollection<GroupWordsIQ> ChildrenWatch { get; private set; }
        public int LevelDeep { get; set; }
        public bool HasSymbols { get { throw new NotImplementedException(); } }
        public string RunsWordML { get { throw new NotImplementedException(); } }
        public string PatternContent { get { throw new NotImplementedException(); } }
        public int CharCount { get { throw new NotImplementedException(); } }
        public float WeightContent { get { throw new NotImplementedException(); } }
        public int WordCountContent { get { throw new NotImplementedException(); } }
        public string Position_Id { get { throw new NotImplementedException(); } }
        public string Position_Last_Id { get { throw new NotImplementedException(); } }
        public Dictionary<string, Dictionary<WordIQ, WordIQ>> DictionaryWordsNormalized { get { throw new NotImplementedException(); } }

        public void AddWord(WordIQ word) { throw new NotImplementedException(); }
        public void AddWord(WordIQ word, eGroupWordsIQType type) { throw new NotImplementedException(); }
        public void AddWords(List<WordIQ> words) { throw new NotImplementedException(); }
        public void AddWords(List<WordIQ> words, eGroupWordsIQType type) { throw new NotImplementedException(); }
        public void InsertWord(WordIQ word, int index) { throw new NotImplementedException(); }
        public bool Contains(WordIQ word) { throw new NotImplementedException(); }
        public int GetWordIndex(WordIQ word) { throw new NotImplementedException(); }
        public void TrimLeft() { throw new NotImplementedException(); }
        public void TrimRight() { throw new NotImplementedException(); }
        public void TrimPunctuationLeft() { throw new NotImplementedException(); }
        public void TrimPunctuationRight() { throw new NotImplementedException(); }
        public GroupWordsIQ CreateCopy() { throw new NotImplementedException(); }
        public void AddGroupWordsIQ(GroupWordsIQ child) { throw new NotImplementedException(); }
        public void RemoveGroupWordsIQ(GroupWordsIQ child, bool releaseFromGui) { throw new NotImplementedException(); }
        public void SetReviewedByChildren() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }

        public static bool CheckIfMatchItalicBoldUnderlineStyleNameHiddenFontColorFontHighlight(DescriptionIQ descriptionIQ, GroupWordsIQ groupWordsIQ) { throw new NotImplementedException(); }
        public static bool CheckIfMatchItalicBoldUnderlineStyleNameHiddenFontColorFontHighlight(DescriptionIQ descriptionIQ, List<WordIQ> words) { throw new NotImplementedException(); }
    }
}
