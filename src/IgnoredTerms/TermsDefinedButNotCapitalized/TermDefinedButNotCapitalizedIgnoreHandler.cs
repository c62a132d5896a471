/*
 * Handles an ignore request for a term flagged as defined but not capitalized. The handler records
 * the term in the ignore list through the injected factory, removes it from its result level,
 * refreshes the view and always reports success. A term with symbols is first copied into a new
 * group before it is stored.
 */
#region Using Directives

using System.Collections;
using Unity;
using Symenex.IQ.Build;

#endregion

namespace Symenex.Filters.IgnoredTerms.TermsDefinedButNotCapitalized
{
    public class TermDefinedButNotCapitalizedIgnoreHandler : TermIgnoreHandler
    {
        public TermDefinedButNotCapitalizedIgnoreHandler(IgnoredTermFactory ignoredErrorFactory) : base(ignoredErrorFactory)
        {}

        public override bool Ignore(GroupWordsIQ groupWordsIQ)
        {
            AddTermToIgnoreList(groupWordsIQ);
            groupWordsIQ.DataResult.RemoveGroupWordsIQFromLevel(groupWordsIQ);
            Common.RefreshView(groupWordsIQ, false);

            return true;
        }

        void AddTermToIgnoreList(GroupWordsIQ termToIgnore)
        {
            // For a term with symbols, a new group is built from the same runs with default space
            // and hyphen comparison plus the side filters' character map. The original words are
            // added under the IgnoredNoSymbols type, so the copy is stored instead of the term.
            if (termToIgnore.HasSymbols)
            {
                var ignoredText1 = new TextExtendedIQ(termToIgnore.RunsWordML, eCompareTypeSpacesHyphenes.Default);
                var ignoredText2 = new TextExtendedIQ(termToIgnore.RunsWordML, eCompareTypeSpacesHyphenes.Default);
                var characterMapTable = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.CharacterMap]["CharacterMap"][eSideFilterTriggersCollectionType.chars];
                var ignoredTerm = new GroupWordsIQ(ignoredText1, ignoredText2, characterMapTable, Dispatcher);

                ignoredTerm.AddWords(termToIgnore.Words, eGroupWordsIQType.IgnoredNoSymbols);

                var ignoredError = _ignoredErrorFactory.CreateIgnoredTerm(ignoredTerm, (Microsoft.Office.Interop.Word.Document)Document, DataObjectIQ, DocumentIQ, Dispatcher);

                IgnoredTermList.Add(ignoredError);
            }
            else
            {
                var ignoredError = _ignoredErrorFactory.CreateIgnoredTerm(termToIgnore, (Microsoft.Office.Interop.Word.Document)Document, DataObjectIQ, DocumentIQ, Dispatcher);

                IgnoredTermList.Add(ignoredError);
            }
        }
    }
}
