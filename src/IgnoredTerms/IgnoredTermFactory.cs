/*
 * Turns stored ignored-item text back into IgnoredTerm objects, and creates new ones when the user
 * ignores a term. GetIgnoredItems cuts the text into successive escaped FilterTag blocks and hands
 * each body to GetIgnoredItem, which reads the Id, Term, ParentTerm and PositionedParagraphId
 * values through the base GetValue with the escaped tag pairs. When ignoring a GroupWordsIQ, the
 * term and parent texts are reduced to 64-bit hash strings, and a paragraph id is derived from the
 * matching instances in CachedDataResult. Callers set FilterTag, CachedDataResult and
 * IsUseCombinedParentText before these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions.IgnoredItem;
using WordDocument = Microsoft.Office.Interop.Word.Document;

namespace Symenex.Filters.IgnoredTerms
{
    /// <summary>
    /// This class is not abstract.
    /// </summary>
    public class IgnoredTermFactory : IgnoredItemFactory
    {
        private readonly IFilter _filter;
        /// <summary>
        /// Must equal the filter tag the XML creator used when writing, or GetIgnoredItems finds no
        /// blocks.
        /// </summary>
        public string FilterTag { get; set; }

        #region Private Properties -- buffers

        /// <summary>
        /// Tags are kept in escaped form because the stored text is markup escaped as text.
        /// "&amp;lt;Term&amp;gt;" is not a substring of "&amp;lt;ParentTerm&amp;gt;", since the
        /// character before "Term" differs, so the two pairs never overlap.
        /// </summary>
        protected readonly string TermStartTag = string.Format("{0}Term{1}", "&lt;", "&gt;");
        protected readonly string TermEndTag = string.Format("{0}/Term{1}", "&lt;", "&gt;");
        protected readonly string ParentTermStartTag = string.Format("{0}ParentTerm{1}", "&lt;", "&gt;");

        protected readonly string ParentTermEndTag = string.Format("{0}/ParentTerm{1}", "&lt;", "&gt;");

        #endregion

        public IgnoredTermFactory()
        {
        }

        public IgnoredTermFactory(IFilter filter)
        {
            _filter = filter;
        }

        /// <summary>
        /// Source of instances for the paragraph id; when null, GetAllInstances returns an empty
        /// list.
        /// </summary>
        public DataResult CachedDataResult { get; set; }

        /// <summary>
        /// Chooses Common.GetCombinedParentText over cleaned, trimmed TextAll for parent text, both
        /// when recording the parent term and when matching in the single-parent branch of
        /// GetAllInstances.
        /// </summary>
        public bool IsUseCombinedParentText { get; set; }


        public override IgnoredItem GetIgnoredItem(string ignoredErrorXml)
        {
            // The Guid constructor throws if the extracted Id text is not in a GUID format.
            var guid = new Guid(GetValue(ignoredErrorXml, IdStartTag, IdEndTag));
            string term = GetValue(ignoredErrorXml, TermStartTag, TermEndTag);
            string parentTerm = GetValue(ignoredErrorXml, ParentTermStartTag, ParentTermEndTag);
            string positionedParagraphId = GetValue(ignoredErrorXml, PositionedParagraphIdStartTag,
                                                          PositionedParagraphIdEndTag);

            // Term texts are stored exactly as read, so items written from hashed terms stay
            // hashed; the ignore date and user are not set here.
            var ignoredItem = new IgnoredTerm(guid)
                                  {
                                      Term = new Term(term),
                                      ParentTerm = new Term(parentTerm),
                                      SerializedPositionedParagraphId = positionedParagraphId
                                  };
            return ignoredItem;
        }

        public IgnoredTerm CreateIgnoredTerm(string paragraphId, Term term, Term parentTerm, string userWhoIgnoredError)
        {
            // Each call gets a fresh Guid and the current local time.
            return new IgnoredTerm(Guid.NewGuid())
                       {
                           Term = term,
                           ParentTerm = parentTerm,
                           SerializedPositionedParagraphId = paragraphId,
                           DateWhenItemWasIgnored = DateTime.Now,
                           UserWhoIgnoredItem = userWhoIgnoredError
                       };
        }

        internal virtual IgnoredTerm CreateIgnoredTerm(GroupWordsIQ termToIgnore, WordDocument document, DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, System.Windows.Threading.Dispatcher dispatcher)
        {
            // The term's own text, with invalid XML characters removed and then trimmed, before
            // hashing below.
            string combinedParentText = Common.RemoveInvalidXmlChars(termToIgnore.TextAll).Trim();

            var term = new Term(combinedParentText);
            var parentTerm = new Term(string.Empty);
            string paraId = string.Empty;

            // With a parent, the parent text is recorded and a paragraph id is computed only when
            // FirstWord is set. Without a parent, the parent term stays empty and the paragraph id
            // still needs FirstWord.
            if (termToIgnore.Parent != null)
            {
                if(termToIgnore.FirstWord != null)
                {
                    paraId = GetSerializedPositionedParagraphId(termToIgnore, dataObjectIQ, documentIQ, dispatcher);
                }

                if (termToIgnore.Parent != null)
                {
                    combinedParentText = IsUseCombinedParentText ? Common.GetCombinedParentText(termToIgnore.Parent) : Common.RemoveInvalidXmlChars(termToIgnore.Parent.TextAll).Trim();
                    parentTerm.Text = combinedParentText;
                }
            }
            else if (termToIgnore.FirstWord != null)
            {
                // For undefined sections
                paraId = GetSerializedPositionedParagraphId(termToIgnore, dataObjectIQ, documentIQ, dispatcher);
            }
            

            // Stored items keep only the decimal string of GetHashCode64, while empty text stays
            // empty instead of being hashed. IgnoredTermList.Delete recomputes this same hash from
            // cleaned, trimmed text, so the cleaning steps here and there must match.
            term.Text = string.IsNullOrEmpty(term.Text)
                            ? string.Empty
                            : term.Text.GetHashCode64().ToString();
            parentTerm.Text = string.IsNullOrEmpty(parentTerm.Text)
                                  ? string.Empty
                                  : parentTerm.Text.GetHashCode64().ToString();
            // The user name is read from the document's Parent object.
            return CreateIgnoredTerm(paraId, term, parentTerm, document.Parent.UserName);
        }

        public string GetSerializedPositionedParagraphId(GroupWordsIQ termToIgnore, DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, System.Windows.Threading.Dispatcher dispatcher)
        {
            // All matching instances from the cache are passed with the term to
            // Common.GetSerializedPositionedParagraphId, which produces the id.
            List<GroupWordsIQ> instances = GetAllInstances(termToIgnore, dataObjectIQ, documentIQ, dispatcher);

            string myCurrentDateTime = Common.GetSerializedPositionedParagraphId(termToIgnore, instances);
            return myCurrentDateTime;
        }

        /// <summary>
        /// Searches the cached results at the depth that matches the term: by grandparent then
        /// parent, by parent only, or at the top level.
        /// </summary>
        private List<GroupWordsIQ> GetAllInstances(GroupWordsIQ termToIgnore, DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, System.Windows.Threading.Dispatcher dispatcher)
        {
            var instances = new List<GroupWordsIQ>();
            if (CachedDataResult == null)
            {
                return instances;
            }

            DataResult dataResult = CachedDataResult;

            string complexTermText, complexTextToMatch, parentText, code, val3, val4, val5;
            // A grandparent exists, so the first top-level result whose cleaned text equals the
            // grandparent's is found, then its first child equal to the parent, and that child's
            // child keys are collected. The search stops after the first match at each level.
            if (termToIgnore.Parent != null && termToIgnore.Parent.Parent != null)
            {
                // Keys are copied with ToList before iterating over them.
                foreach (GroupWordsIQ complexText in dataResult.Results.Keys.ToList())
                {
                    complexTermText = Common.RemoveInvalidXmlChars(complexText.TextAll).Trim();
                    complexTextToMatch = Common.RemoveInvalidXmlChars(termToIgnore.Parent.Parent.TextAll).Trim();
                    if (complexTermText == complexTextToMatch)
                    {
                        // There may be multiple groups within
                        foreach (GroupWordsIQ child in complexText.Children.Keys)
                        {
                            parentText = Common.RemoveInvalidXmlChars(child.TextAll).Trim();
                            code = Common.RemoveInvalidXmlChars(termToIgnore.Parent.TextAll).Trim();
                            if (parentText == code)
                            {
                                foreach (KeyValuePair<GroupWordsIQ, GroupWordsIQ> ignoredErrorInfo in child.Children)
                                {
                                    instances.Add(ignoredErrorInfo.Key);
                                }
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            else if (termToIgnore.Parent != null )
            {
                foreach (GroupWordsIQ complexText in dataResult.Results.Keys.ToList())
                {
                    // Both sides use the same text mode, so the comparison follows
                    // IsUseCombinedParentText exactly as CreateIgnoredTerm recorded the parent.
                    val3 = IsUseCombinedParentText ? Common.GetCombinedParentText(complexText) : Common.RemoveInvalidXmlChars(complexText.TextAll).Trim();
                    val4 = IsUseCombinedParentText ? Common.GetCombinedParentText(termToIgnore.Parent) : Common.RemoveInvalidXmlChars(termToIgnore.Parent.TextAll).Trim();

                    if (val3 == val4)
                    {
                        foreach(KeyValuePair<GroupWordsIQ, GroupWordsIQ> child in complexText.Children)
                        {
                            instances.Add(child.Key);
                        }
                        // Only the first top-level match contributes its children.
                        break;
                    }
                }
            }
            else
            {
                // Top-level term: every result whose cleaned text equals the term's is added, not
                // just the first.
                foreach(GroupWordsIQ complexText in dataResult.Results.Keys.ToList())
                {
                    val5 = Common.RemoveInvalidXmlChars(complexText.TextAll).Trim();
                    complexTermText = Common.RemoveInvalidXmlChars(termToIgnore.TextAll).Trim();

                    if (val5 == complexTermText)
                    {
                        instances.Add(complexText);
                    }
                }
            }
            return instances;
        }

        public override IEnumerable<IgnoredItem> GetIgnoredItems(string ignoredItemXml)
        {
            var ignoredItemList = new List<IgnoredTerm>();
            string ignoredItemStartTag = string.Format("{0}{1}{2}", "&lt;", FilterTag, "&gt;");
            string ignoredItemEndTag = string.Format("{0}/{1}{2}", "&lt;", FilterTag, "&gt;");
            // Each start tag is expected to have its end tag later in the text, since the body
            // length is computed from both indexes.
            int ignoredItemStartTagIndex = ignoredItemXml.IndexOf(ignoredItemStartTag, StringComparison.Ordinal);
            int ignoredItemEndTagIndex = ignoredItemXml.IndexOf(ignoredItemEndTag, StringComparison.Ordinal);
            string newVal = ignoredItemXml;
            // Trace for "A&lt;T&gt;x&lt;/T&gt;B" with tag "T": the start tag is at 1 with length 9
            // and the end tag at 11, so the body is Substring(10, 1) = "x". newVal becomes the
            // text from 21, which is "B", and the loop ends because no further start tag is found.
            while (ignoredItemStartTagIndex != -1)
            {
                string ignoredTerm = newVal.Substring(ignoredItemStartTagIndex + ignoredItemStartTag.Length,
                                                      ignoredItemEndTagIndex - (ignoredItemStartTagIndex + ignoredItemStartTag.Length));
                ignoredItemList.Add(GetIgnoredItem(ignoredTerm) as IgnoredTerm);
                // The already-read prefix is cut off, so the next indexes are relative to the
                // shortened string.
                newVal = newVal.Substring(ignoredItemEndTag.Length + ignoredItemEndTagIndex);
                ignoredItemStartTagIndex = newVal.IndexOf(ignoredItemStartTag, StringComparison.Ordinal);
                ignoredItemEndTagIndex = newVal.IndexOf(ignoredItemEndTag, StringComparison.Ordinal);
            }
            return ignoredItemList;
        }
    }
}
