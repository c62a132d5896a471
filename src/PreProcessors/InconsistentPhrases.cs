/*
 * Finds wordings in a document that nearly match phrases repeated elsewhere, and loads them,
 * grouped by family, into a cached result list. Process stores the document, data object and
 * dispatcher in properties that the helpers read, then runs the full pass only while the cached
 * DataResult reports FirstLoad. DetectConsistentPhrases collects runs of words repeated across
 * paragraphs, and GetCoreFamilies groups them into families through GetCore and CoreCompareResult.
 * For each family and each standard phrase, DetectHostingGroups and
 * MatchHostingParagraphWithGroupWordsIQ gather nearby passages, PopulateResultGroup files them
 * under wording variants, and CombineResultReduceOverlap drops children already covered by longer
 * variants.
 */
using Unity;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Threading;

namespace Symenex.Filters.PreProcessors
{
    /// <summary>
    /// Exposes a name through Id, four other pre-processor ids through PreProcessors and a fixed
    /// RunScope; all matching work is reached through Process.
    /// </summary>
    public class InconsistentPhrases : IPreProcessor
    {
        #region Properties

        /// <summary>
        /// Assigned at the start of Process; the helpers call the position, length and weight
        /// comparers and GetGroupWords through this name, so they need Process to have run first.
        /// </summary>
        public DocumentIQ DocumentIQ { get; set; }

        /// <summary>
        /// Assigned in Process and read for the run settings, the cached result list and the
        /// character map kept under SideFilters.
        /// </summary>
        public DataObjectIQ DataObjectIQ { get; set; }

        /// <summary>
        /// Process does not set this property.
        /// </summary>
        public object Document { get; set; }

        /// <summary>
        /// Assigned in Process and handed to every GroupWordsIQ the helpers create.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Returns the runtime type name, so a subclass reports its own name.
        /// </summary>
        public string Id { get { return GetType().Name; } }

        /// <summary>
        /// Builds a new array on every read, so a caller that changes the returned array does not
        /// affect later reads.
        /// </summary>
        public String[] PreProcessors
        {
            get
            {
                return new String[]{
                    "LocateTermsDefinitions",
                    "LocateSection",
                    "LocateTermsInstances",
                    "LoadDefinitionParagraphsPP"};
            }
        }

        /// <summary>
        /// Returns the same scope value on every read; Process does not consult it.
        /// </summary>
        public eRunScope RunScope { get { return eRunScope.ClearAndLoadAllSelected; } }
        #endregion

        #region Methods

        /// <summary>
        /// Reads all nine tuning values before touching the cache, so a bad run-data entry fails
        /// before any result is built.
        /// </summary>
        public void Process(DocumentIQ documentIQ, List<ParagraphIQ> paragraphsIQ, DataObjectIQ dataObjectIq, Dispatcher dispatcher)
        {
            DocumentIQ = documentIQ;
            Dispatcher = dispatcher;
            DataObjectIQ = dataObjectIq;
            // Each int setting is unboxed directly: a null value throws NullReferenceException,
            // and a boxed value of another type throws InvalidCastException.
            int intMaxLengthDescription = (int)DataObjectIQ.GetRunData("rd_intMaxLengthDescription");
            // Must be a non-null list, because LoadResultsInconsistentPhrases loops over its Count
            // and searches each standard phrase as its own family.
            List<String> stringsBasePhrase = (List<String>)DataObjectIQ.GetRunData("rd_standard_phrases");
            // The word count, word weight and trigger count become the minimum word count, minimum
            // weight and minimum number of occurrences that DetectConsistentPhrases and
            // GetCoreFamilies require of a repeated run.
            int intConsistentWordCount = (int)DataObjectIQ.GetRunData("rd_intConsistentWordCount");
            int intConsistentWordWeight = (int)DataObjectIQ.GetRunData("rd_intConsistentWordWeight");
            int intConsistentTriggerOccuranceCount = (int)DataObjectIQ.GetRunData("rd_intConsistentTriggerOccuranceCount");
            // Sensitivities are percentages of a phrase's weight. The inconsistent pair drives
            // passage matching. The result-grouping pair is passed to DetectConsistentPhrases and
            // then used by GetCoreFamilies when it builds families.
            int intInconsistentMatchingSensitivity = (int)DataObjectIQ.GetRunData("rd_intInconsistentMatchingSensitivity");
            int intInconsistentFillerSensitivity = (int)DataObjectIQ.GetRunData("rd_intInconsistentFillerSensitivity");
            int intResultGroupingMatchingSensitivity = (int)DataObjectIQ.GetRunData("rd_intResultGroupingMatchingSensitivity");
            int intResultGroupingFillerSensitivity = (int)DataObjectIQ.GetRunData("rd_intResultGroupingFillerSensitivity");

            // The list is created before it is read back, so GetCachedInconsistentPhrasesList has
            // a list to return both here and inside LoadResultsInconsistentPhrases.
            Common.CreateAndCacheInconsistentPhrasesList(DataObjectIQ, dispatcher);
            DataResult dataresult = Common.GetCachedInconsistentPhrasesList(DataObjectIQ);

            // The full scan runs only while FirstLoad is true. The flag is cleared only after the
            // scan returns, so if the scan throws, the next Process call runs it again.
            if (dataresult.FirstLoad == true)
            {
                LoadResultsInconsistentPhrases(documentIQ, stringsBasePhrase, intMaxLengthDescription, intConsistentWordCount, intConsistentWordWeight, intConsistentTriggerOccuranceCount, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity, intResultGroupingMatchingSensitivity, intResultGroupingFillerSensitivity);
                dataresult.FirstLoad = false;
            }
        }

        /// <summary>
        /// Builds every result for one document. It first builds the families of repeated phrases
        /// found in the document, then one family for each standard phrase. Each family is filled
        /// by the per-phrase overload, trimmed by CombineResultReduceOverlap, and added to the
        /// cached DataResult only if it has enough variant children.
        /// </summary>
        private void LoadResultsInconsistentPhrases(DocumentIQ documentIQ, List<String> stringsBasePhrase, int intMaxLengthDescription, int intConsistentMinimumWordCount, int intConsistentMinimumWordWeight, int intConsistentOcurranceTrigger, int intInconsistentMatchingSensitivity, int intInconsistentFillerSensitivity, int intResultGroupingtMatchingSensitivity, int intResultGroupingFillerSensitivity)
        {
            // Read again here so that each kept family is added to the same cached list whose
            // FirstLoad flag Process checked.
            DataResult dataResult = Common.GetCachedInconsistentPhrasesList(DataObjectIQ);

            var sb = new StringBuilder(String.Concat(DateTime.Now.ToString(), Environment.NewLine));

            // Holds words too frequent to seed a search. Elsewhere such words are attached behind
            // a word, as numerals and hyphens are, and trimmed from the ends of groups.
            Hashtable hashtableAutomaticExtension = new Hashtable();

            foreach (var enumerator in documentIQ.DictionaryWords)
            {
                // A word key with more than 200 recorded instances is stored with its count; 250
                // instances qualifies, while exactly 200 does not.
                if (enumerator.Value.Count > 200)
                {
                    hashtableAutomaticExtension.Add(enumerator.Key, enumerator.Value.Count);
                }
            }

            // Alias of the document's normalized word index. Every DetectHostingGroups call below
            // shares it, and it is cleared only after all families and standard phrases are done.
            Dictionary<string, Dictionary<WordIQ, WordIQ>> wordsUniqueNormalized = documentIQ.DictionaryWordsNormalized;
            // The result maps each family key (a seed phrase text) to a map from each member
            // phrase text to its occurrences. Each occurrence group maps to the id of the
            // paragraph that was being scanned when it was recorded.
            var familyResult = DetectConsistentPhrases(documentIQ, intConsistentMinimumWordCount, intConsistentMinimumWordWeight, intConsistentOcurranceTrigger, intResultGroupingtMatchingSensitivity, intResultGroupingFillerSensitivity, hashtableAutomaticExtension, Dispatcher);

            #region Load Filter Results with Inconsistent

            foreach (var enumeratorPhrasesCandidates in familyResult)
            {
                // A null value in this map tells the per-phrase overload to search with the
                // group's own words instead of a list of strings.
                var dictionaryPhrases = new Dictionary<GroupWordsIQ, List<string>>();
                // Maps each representative to all identical occurrences of its text. The overload
                // files these as consistent uses and never reports them as inconsistent.
                var dictionaryConsistentPhrases = new Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, string>>();

                // Named after the family key; its children become the wording variants that
                // PopulateResultGroup builds.
                GroupWordsIQ groupWordFamily = new GroupWordsIQ(enumeratorPhrasesCandidates.Key, enumeratorPhrasesCandidates.Key, Dispatcher);
                groupWordFamily.RemoveResultChildrenCount = 0;

                // Gives the family its extended text and character map from one occurrence before
                // any variants are added.
                InitializeTextExtended(enumeratorPhrasesCandidates, groupWordFamily);

                foreach (var enumeratorPhrases in enumeratorPhrasesCandidates.Value)
                {
                    // Need to pick only one (the first one real of i.e. Documents of Unknown Confidentiality)
                    // Find First and Last Words that follows between Dictionaries.
                    List<GroupWordsIQ> listGroupWordsPositions = enumeratorPhrases.Value.Keys.ToList();
                    // Sorting by document position makes the earliest occurrence the single
                    // representative searched for this phrase text.
                    listGroupWordsPositions.Sort(DocumentIQ.GetComparisonGroupPosition());
                    GroupWordsIQ groupWord = listGroupWordsPositions[0];
                    listGroupWordsPositions.Clear();

                    // Both maps receive the representative together, so in this loop every key of
                    // dictionaryPhrases is also a key of dictionaryConsistentPhrases.
                    if (!dictionaryPhrases.ContainsKey(groupWord))
                    {
                        dictionaryPhrases.Add(groupWord, null);
                        dictionaryConsistentPhrases.Add(groupWord, enumeratorPhrases.Value);
                    }

                }
                // Fills groupWordFamily with variants; standard phrases below go through the same
                // overload.
                LoadResultsInconsistentPhrases(groupWordFamily, wordsUniqueNormalized, dictionaryPhrases, dictionaryConsistentPhrases, intMaxLengthDescription, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity, hashtableAutomaticExtension, Dispatcher);

                // A document family is kept only with two or more variant children; a standard
                // phrase below is kept with one.
                if ((groupWordFamily.Children != null) && (groupWordFamily.Children.Count > 1))
                {
                    // Overlap is reduced before the family is handed over by ref, so the stored
                    // family no longer holds variants that the reduction left empty.
                    CombineResultReduceOverlap(groupWordFamily);
                    dataResult.AddGroupWordsIQ(ref groupWordFamily);
                }
            }
            // Clears the nested occurrence maps once every family has been built. The result
            // children were created as new GroupWordsIQ instances, not taken from these maps.
            foreach (var enumeratorPhrasesCandidates in familyResult)
            {
                foreach (var enumeratorConsistents in enumeratorPhrasesCandidates.Value)
                {
                    enumeratorConsistents.Value.Clear();
                }
                enumeratorPhrasesCandidates.Value.Clear();
            }
            familyResult.Clear();
            familyResult = null;

            // Each configured standard phrase is searched as its own family, whether or not a
            // document family matched it.
            for (int i = 0; i < stringsBasePhrase.Count; i++)
            {
                String stringBasePhrase = stringsBasePhrase[i];
                var dictionaryPhrases = new Dictionary<GroupWordsIQ, List<string>>();
                var dictionaryConsistentPhrases = new Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, string>>();

                // Two separate groups share the phrase text. One collects the result variants; the
                // other is the search key, whose word list comes from parsing the string.
                GroupWordsIQ groupWordFamily = new GroupWordsIQ(stringBasePhrase, stringBasePhrase, Dispatcher);
                groupWordFamily.RemoveResultChildrenCount = 0;
                GroupWordsIQ groupWordIQ = new GroupWordsIQ(stringBasePhrase, stringBasePhrase, Dispatcher);
                groupWordIQ.RemoveResultChildrenCount = 0;

                if (!dictionaryPhrases.ContainsKey(groupWordIQ))
                    dictionaryPhrases.Add(groupWordIQ, WordIQ.ParseStringIntoWordStrings(stringBasePhrase));

                // dictionaryConsistentPhrases stays empty on this path. Every match whose text
                // equals the phrase therefore goes to the consistent bucket, and every other
                // passing match goes to the inconsistent bucket.
                LoadResultsInconsistentPhrases(groupWordFamily, wordsUniqueNormalized, dictionaryPhrases, dictionaryConsistentPhrases, intMaxLengthDescription, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity, hashtableAutomaticExtension, Dispatcher);

                if ((groupWordFamily.Children != null) && (groupWordFamily.Children.Count > 0))
                {
                    CombineResultReduceOverlap(groupWordFamily);
                    dataResult.AddGroupWordsIQ(ref groupWordFamily);
                }
            }

            // Cleared only after the standard phrases, which are the last users of the index in
            // this method.
            wordsUniqueNormalized.Clear();
            wordsUniqueNormalized = null;


            #endregion
        }

        /// <summary>
        /// Takes the first occurrence group found across the family's phrase maps, in dictionary
        /// enumeration order. If that group has symbols, the family gets two TextExtendedIQ objects
        /// built from its runs with spaces and hyphenation ignored, plus the character map;
        /// otherwise all three stay null.
        /// </summary>
        private static void InitializeTextExtended(KeyValuePair<String, Dictionary<String, Dictionary<GroupWordsIQ, String>>> enumeratorPhrasesCandidates, GroupWordsIQ groupWordFamily)
        {
            // Looks up the character map of the characters side filter by name and trigger type.
            // The per-phrase overload and PopulateResultGroup repeat the same lookup.
            Hashtable hashtableCharacterTranslation = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.Characters]["CharacterMap"][eSideFilterTriggersCollectionType.TriggerChangeHistory];
            TextExtendedIQ textExtended;
            TextExtendedIQ textExtendedAll;

            GroupWordsIQ groupWordIQHelperIdentical = null;
            foreach (var enumeratorPhrases in enumeratorPhrasesCandidates.Value)
            {
                // The search stops at the first phrase that holds any occurrence group.
                List<GroupWordsIQ> listGroupWordsPositions = enumeratorPhrases.Value.Keys.ToList();
                if (listGroupWordsPositions.Count > 0)
                {
                    groupWordIQHelperIdentical = listGroupWordsPositions[0];
                    break;
                }
            }

            // A family with no occurrence group, or whose chosen group has no symbols, gets null
            // extended texts and no character map, so the three fields always agree.
            if ((groupWordIQHelperIdentical != null) && groupWordIQHelperIdentical.HasSymbols)
            {
                // Two separate objects are built so that TextExtended and TextAllExtended never
                // share one instance.
                textExtended = new TextExtendedIQ(groupWordIQHelperIdentical.RunsWordML, eCompareTypeSpacesHyphenes.IgnoreSpacesHyphenations);
                textExtendedAll = new TextExtendedIQ(groupWordIQHelperIdentical.RunsWordML, eCompareTypeSpacesHyphenes.IgnoreSpacesHyphenations);
            }
            else
            {
                textExtended = null;
                textExtendedAll = null;
            }
            groupWordFamily.TextExtended = textExtended;
            groupWordFamily.TextAllExtended = textExtendedAll;
            groupWordFamily.CharacterTranslation = (textExtended != null) ? hashtableCharacterTranslation : null;
        }



        /// <summary>
        /// This routine loops through the results and checks for overlapping text. If the <c>groupWordIQBase</c> is
        /// fully combined of <c>groupWordIQCore</c> then the <c>groupWordIQCore</c> will delete the duplicate children
        /// from the <c>groupWordIQBase</c>.
        /// _Arguments:
        /// The rule used is it goes thru each result and checks for the longest one first, then assigns the rest as
        /// child. FYI - the clean up of the groupWordIQFamily needs to be done in a separate routine, the process started
        /// from here just cleans up the child from the single result level only.
        /// </summary>
        /// <param name="groupFamily"> </param>
        private void CombineResultReduceOverlap(GroupWordsIQ groupFamily)
        {
            // Works on a snapshot of the variant keys so that variants can be removed from the
            // family while looping.
            List<GroupWordsIQ> groupWordIQNonCleaned = groupFamily.Children.Keys.ToList();
            // After sorting by text length, each variant is compared with every other. When its
            // TextAll is strictly longer and contains the other's, ReduceOverlap strips the
            // shorter variant's children that cover the same span. For example, "the Seller shall"
            // contains "Seller shall", so a child of "Seller shall" with the same first and last
            // positions as a child of the longer variant is removed.
            groupWordIQNonCleaned.Sort(DocumentIQ.GetComparisonGroupTextLength());
            for (int i = groupWordIQNonCleaned.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ groupWordIQ = groupWordIQNonCleaned[i];
                string stringTextAll = groupWordIQ.TextAll;

                for (int j = 0; j < groupWordIQNonCleaned.Count; j++)
                {
                    GroupWordsIQ groupWordICompare = groupWordIQNonCleaned[j];
                    string stringCompareAll = groupWordICompare.TextAll;
                    // String Contains is an ordinal, case-sensitive test, and equal lengths never
                    // reduce; a variant is therefore never trimmed against itself or against
                    // another variant of the same length.
                    if ((stringTextAll.Length > stringCompareAll.Length) && stringTextAll.Contains(stringCompareAll))
                        ReduceOverlap(groupWordIQ, groupWordICompare);

                }
            }
            // Variants left without children after the reduction are removed from the family and
            // disposed; variants that kept at least one child stay.
            for (int i = 0; i < groupWordIQNonCleaned.Count; i++)
            {
                GroupWordsIQ groupWordIQ = groupWordIQNonCleaned[i];
                if (groupWordIQ.Children.Count == 0)
                {
                    groupFamily.RemoveGroupWordsIQ(groupWordIQ, true);
                    groupWordIQ.Dispose();
                    groupWordIQ = null;
                }
            }
        }

        /// <summary>
        /// Removes from the shorter variant (groupWordIQCore) each child whose Position_Id and
        /// Position_Last_Id both equal those of a child of the longer variant (groupWordIQBase),
        /// provided that longer child contains both its first and last words. Both child lists are
        /// snapshots, so removals from groupWordIQCore.Children do not disturb the loops.
        /// </summary>
        private static void ReduceOverlap(GroupWordsIQ groupWordIQBase, GroupWordsIQ groupWordIQCore)
        {
            List<GroupWordsIQ> groupFamilyKeyChildren = groupWordIQBase.Children.Keys.ToList();
            List<GroupWordsIQ> groupFamilyValueChildren = groupWordIQCore.Children.Keys.ToList();
            for (int i = 0; i < groupFamilyKeyChildren.Count; i++)
            {
                GroupWordsIQ groupWordIQ = groupFamilyKeyChildren[i];
                for (int j = groupFamilyValueChildren.Count - 1; j >= 0; j--)
                {
                    GroupWordsIQ groupWordICompare = groupFamilyValueChildren[j];
                    if ((groupWordIQ.Position_Id == groupWordICompare.Position_Id) && (groupWordIQ.Position_Last_Id == groupWordICompare.Position_Last_Id))
                        if (groupWordIQ.Contains(groupWordICompare.FirstWord))
                            if (groupWordIQ.Contains(groupWordICompare.LastWord))
                            {
                                groupWordIQCore.RemoveGroupWordsIQ(groupWordICompare, true);
                                groupWordICompare.Dispose();
                                groupWordICompare = null;
                            }
                }
            }
        }

        /// <summary>
        /// This routine passes control to the finds all the locations for the candidate phrase work and filters
        /// the necessary results based upon the set user filter settings. Having this part as a separate method
        /// is to allow the <c>LocateTerms</c> routine to call multiple families.
        /// </summary>
        /// <param name="groupWordFamily"></param>
        /// <param name="wordsUniqueNormalized">Document words's normalized</param>
        /// <param name="dictionaryPhrases"></param>
        /// <param name="dictionaryConsistentPhrases"></param>
        /// <param name="intMaxLengthDescription"></param>
        /// <param name="intInconsistentMatchingSensitivity"></param>
        /// <param name="intInconsistentFillerSensitivity"></param>
        /// <param name="hashtableAutomaticExtension"></param>
        /// <param name="dispatcher"></param>
        private void LoadResultsInconsistentPhrases(GroupWordsIQ groupWordFamily,
                                                   Dictionary<String, Dictionary<WordIQ, WordIQ>> wordsUniqueNormalized,
                                                   Dictionary<GroupWordsIQ, List<String>> dictionaryPhrases,
                                                   Dictionary<GroupWordsIQ, Dictionary<GroupWordsIQ, String>> dictionaryConsistentPhrases,
                                                   int intMaxLengthDescription,
                                                   int intInconsistentMatchingSensitivity,
                                                   int intInconsistentFillerSensitivity,
                                                   Hashtable hashtableAutomaticExtension,
                                                   Dispatcher dispatcher)
        {

            // The same character-map lookup as in InitializeTextExtended; it is attached only to
            // result children that get extended text.
            Hashtable hashtableCharacterTranslation = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.Characters]["CharacterMap"][eSideFilterTriggersCollectionType.TriggerChangeHistory];

            // Callers may pass null for the frequent-word table; an empty table makes every
            // ContainsKey check below return false.
            if (hashtableAutomaticExtension == null)
                hashtableAutomaticExtension = new Hashtable();

            foreach (var enumeratorPhrases in dictionaryPhrases)
            {
                // Dictionary holds GroupWordsIQ inconsistent available for each GroupWordsIQ ~ enumeratorPhrases.Key
                Dictionary<string, GroupWordsIQ> dictionarySortingHelper = new Dictionary<string, GroupWordsIQ>();

                GroupWordsIQ groupWordIQHelper = enumeratorPhrases.Key;
                List<string> listStrings = enumeratorPhrases.Value;
                // For each phrase, paragraphs found too light to host it are remembered here, so
                // DetectHostingGroups rejects them without weighing them again.
                Hashtable hashtableParagraphsExcluded = new Hashtable();
                Hashtable hashtableAlreadyVisited = new Hashtable();
                // The phrase weight is the denominator of every percentage test below. Float
                // division by zero gives infinity or NaN rather than an exception.
                float singlePhraseWordWeight = 0;
                string stringText = String.Empty;

                #region Populate unique (using hashtable) Inconsistency Paragraphs candidates

                // Dictionary holds all GroupWordsIQ inconsistent available for this combination of words - Purposedly !NOT: for each enumeratorPhrases.Key!
                if (listStrings == null)
                {
                    // A representative taken from the document: its trimmed TextAll is the text
                    // that counts as consistent, and its own WeightContent is the phrase weight.
                    stringText = groupWordIQHelper.TextAll.Trim();
                    singlePhraseWordWeight = groupWordIQHelper.WeightContent;
                    for (int i = 0; i < groupWordIQHelper.Words.Count; i++)
                    {
                        WordIQ wordIQ = groupWordIQHelper.Words[i];
                        string stringWordText = groupWordIQHelper.Words[i].TextNormalized;

                        // Numerals, hyphens and frequent words are not searched for, so a passage
                        // can be found only through the phrase's content words.
                        if ((wordIQ.WordType != eWordType.Numeral) && (wordIQ.WordType != eWordType.Hyphen))
                            if (!hashtableAutomaticExtension.ContainsKey(stringWordText))
                                DetectHostingGroups(stringWordText, singlePhraseWordWeight, intInconsistentMatchingSensitivity, hashtableAutomaticExtension, wordsUniqueNormalized, hashtableParagraphsExcluded, dictionarySortingHelper, dispatcher);
                    }
                }
                else
                {
                    // A standard phrase: its parsed pieces are joined with no separator, so
                    // stringText is the trimmed concatenation of the pieces.
                    StringBuilder stringBuilder = new StringBuilder();
                    for (int i = 0; i < listStrings.Count; i++)
                    {
                        stringBuilder.Append(listStrings[i]);
                    }
                    stringText = stringBuilder.ToString().Trim();
                    singlePhraseWordWeight = GetWeightContent(listStrings);

                    for (int i = 0; i < listStrings.Count; i++)
                    {
                        string stringPhrase = listStrings[i].ToLower().Trim();
                        // Because && binds tighter than ||, a piece is searched when it is longer
                        // than one character, when it is a single non-punctuation character, or
                        // when it is a frequent word. A lone comma is skipped, while a lone letter
                        // is searched.
                        if ((stringPhrase.Length > 1) || ((stringPhrase.Trim().Length == 1) && (!Char.IsPunctuation(stringPhrase[0])) || hashtableAutomaticExtension.ContainsKey(stringPhrase)))
                            DetectHostingGroups(stringPhrase, singlePhraseWordWeight, intInconsistentMatchingSensitivity, hashtableAutomaticExtension, wordsUniqueNormalized, hashtableParagraphsExcluded, dictionarySortingHelper, dispatcher);
                    }
                }
                #endregion

                // Matches are split into two temporary label groups: wordings that differ from the
                // phrase, and uses equal to it. Both are disposed once their children have been
                // filed into the family.
                var groupResultMatchedNotConsistent = new GroupWordsIQ(Symenex.Filters.Properties.Resources.LABEL_INCONSISTENT_USES, Symenex.Filters.Properties.Resources.LABEL_INCONSISTENT_USES, dispatcher);
                var groupResultMatchedConsistent = new GroupWordsIQ(Symenex.Filters.Properties.Resources.LABEL_CONSISTENT_USES, Symenex.Filters.Properties.Resources.LABEL_CONSISTENT_USES, dispatcher);

                #region Process and Move to groupIQ...
                foreach (var keyPairedPhraseWordIQIncosisent in dictionarySortingHelper)
                {
                    // Each per-paragraph helper is disposed at the end of its iteration. The
                    // candidates that MatchHostingParagraphWithGroupWordsIQ returns are separate
                    // groups it creates, not this helper.
                    using (GroupWordsIQ groupWordIQHelperPartialPhrases = keyPairedPhraseWordIQIncosisent.Value)
                    {
                        // Prior to Matching - Cleanum - Remove symbols, spaces finishes at the end around Paragraphs
                        while ((groupWordIQHelperPartialPhrases.Words.Count > 0)
                                && ((groupWordIQHelperPartialPhrases.Words[groupWordIQHelperPartialPhrases.Words.Count - 1].WordType != eWordType.Word)
                                    || hashtableAutomaticExtension.Contains(groupWordIQHelperPartialPhrases.Words[groupWordIQHelperPartialPhrases.Words.Count - 1].Text)))
                        {
                            groupWordIQHelperPartialPhrases.Words.RemoveAt(groupWordIQHelperPartialPhrases.Words.Count - 1);
                        }

                        // First - it must have a minimum weight to proceed with the matching
                        float singleGroupWordIQHelperPartialPhrasesWeightContent = groupWordIQHelperPartialPhrases.WeightContent;
                        // The helper's weight must reach the sensitivity as a percentage of the
                        // phrase weight. For example, 18 against 24 gives 75, which passes a
                        // sensitivity of 70 but fails 80.
                        if (((singleGroupWordIQHelperPartialPhrasesWeightContent / singlePhraseWordWeight) * 100) >= intInconsistentMatchingSensitivity)
                        {
                            // Returns candidate passages cut from the paragraph around the
                            // helper's words; an empty list means no candidate met the weight and
                            // filler tests.
                            List<GroupWordsIQ> groupWorkIQResult = MatchHostingParagraphWithGroupWordsIQ(groupWordIQHelperPartialPhrases, singlePhraseWordWeight, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity, dispatcher);
                            if ((groupWorkIQResult != null) && (groupWorkIQResult.Count > 0))
                            {
                                for (int i = 0; i < groupWorkIQResult.Count; i++)
                                {
                                    GroupWordsIQ groupWordIQPartialPhrases = groupWorkIQResult[i];

                                    // Clearing the mess of the boundaries...
                                    while ((groupWordIQPartialPhrases.Words != null) && (groupWordIQPartialPhrases.Words.Count > 0)
                                            && ((groupWordIQPartialPhrases.Words[groupWordIQPartialPhrases.Words.Count - 1].WordType != eWordType.Word)
                                                || hashtableAutomaticExtension.Contains(groupWordIQPartialPhrases.Words[groupWordIQPartialPhrases.Words.Count - 1].Text)))
                                    {
                                        groupWordIQPartialPhrases.Words.RemoveAt(groupWordIQPartialPhrases.Words.Count - 1);
                                    }

                                    #region Move to groupResult... - Inconsistent

                                    // A candidate trimmed down to no words is skipped.
                                    if ((groupWordIQPartialPhrases.Words != null) && (groupWordIQPartialPhrases.Words.Count > 0))
                                    {
                                        // A passage is an inconsistent use when its text differs
                                        // from the phrase and it is not recorded as an identical
                                        // occurrence of this representative. The ContainsKey test
                                        // relies on GroupWordsIQ equality to recognise that
                                        // occurrence.
                                        if ((groupWordIQPartialPhrases.TextAll.CompareTo(stringText) != 0)
                                                && ((dictionaryConsistentPhrases.ContainsKey(groupWordIQHelper) == false)
                                                    || (dictionaryConsistentPhrases[groupWordIQHelper].ContainsKey(groupWordIQPartialPhrases) == false)))
                                        {
                                            // This test is strictly greater-than. A passage
                                            // exactly at the sensitivity, such as weight 21 of 30
                                            // at a sensitivity of 70, is dropped here even though
                                            // it passed the earlier at-least tests.
                                            if ((groupWordIQPartialPhrases.WeightContent * 100) / singlePhraseWordWeight > intInconsistentMatchingSensitivity)
                                            {
                                                // The result child is a new group, named after and
                                                // keyed by the passage's TextAll, that holds the
                                                // passage's words.
                                                GroupWordsIQ groupLevelInconsistent = new GroupWordsIQ(groupWordIQPartialPhrases.TextAll, groupWordIQPartialPhrases.TextAll, dispatcher);
                                                groupLevelInconsistent.AddWords(groupWordIQPartialPhrases.Words, eGroupWordsIQType.Inconsistent);

                                                TextExtendedIQ textExtended;
                                                TextExtendedIQ textExtendedAll;
                                                // Extended text is built only for passages with
                                                // symbols, and the character map is attached only
                                                // together with it.
                                                if (groupWordIQPartialPhrases.HasSymbols)
                                                {
                                                    textExtended = new TextExtendedIQ(groupWordIQPartialPhrases.RunsWordML, eCompareTypeSpacesHyphenes.IgnoreSpacesHyphenations);
                                                    textExtendedAll = new TextExtendedIQ(groupWordIQPartialPhrases.RunsWordML, eCompareTypeSpacesHyphenes.IgnoreSpacesHyphenations);
                                                }
                                                else
                                                {
                                                    textExtended = null;
                                                    textExtendedAll = null;
                                                }
                                                groupLevelInconsistent.TextExtended = textExtended;
                                                groupLevelInconsistent.TextAllExtended = textExtendedAll;
                                                groupLevelInconsistent.CharacterTranslation = (textExtended != null) ? hashtableCharacterTranslation : null;
                                                groupLevelInconsistent.Type = eGroupWordsIQType.Inconsistent;
                                                // Receives the configured maximum description
                                                // length, the same limit GetExtendedDescription
                                                // extends text toward.
                                                groupLevelInconsistent.MaxLengthText = intMaxLengthDescription;
                                                groupResultMatchedNotConsistent.AddGroupWordsIQ(groupLevelInconsistent);
                                            }
                                        }
                                        else
                                            if ((groupWordIQPartialPhrases.TextAll.CompareTo(stringText) == 0)
                                                && (dictionaryConsistentPhrases.ContainsKey(groupWordIQHelper) == false))
                                        {
                                            GroupWordsIQ groupLevelInconsistent = new GroupWordsIQ(groupWordIQPartialPhrases.TextAll, groupWordIQPartialPhrases.TextAll, dispatcher);
                                            groupLevelInconsistent.AddWords(groupWordIQPartialPhrases.Words, eGroupWordsIQType.Inconsistent);
                                            TextExtendedIQ textExtended;
                                            TextExtendedIQ textExtendedAll;
                                            if (groupWordIQPartialPhrases.HasSymbols)
                                            {
                                                textExtended = new TextExtendedIQ(groupWordIQPartialPhrases.RunsWordML, eCompareTypeSpacesHyphenes.IgnoreSpacesHyphenations);
                                                textExtendedAll = new TextExtendedIQ(groupWordIQPartialPhrases.RunsWordML, eCompareTypeSpacesHyphenes.IgnoreSpacesHyphenations);
                                            }
                                            else
                                            {
                                                textExtended = null;
                                                textExtendedAll = null;
                                            }
                                            groupLevelInconsistent.TextExtended = textExtended;
                                            groupLevelInconsistent.TextAllExtended = textExtendedAll;
                                            groupLevelInconsistent.CharacterTranslation = (textExtended != null) ? hashtableCharacterTranslation : null;
                                            groupLevelInconsistent.Type = eGroupWordsIQType.Inconsistent;
                                            groupLevelInconsistent.MaxLengthText = intMaxLengthDescription;
                                            groupResultMatchedConsistent.AddGroupWordsIQ(groupLevelInconsistent);
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }
                #endregion

                // The helpers were already disposed by their using blocks; clearing drops the
                // paragraph keys before the next phrase.
                dictionarySortingHelper.Clear();

                #region Transfer Populate groupResult - Consistent
                // For a document representative, the consistent bucket is filled from its recorded
                // identical occurrences instead of from matched passages.
                if (dictionaryConsistentPhrases.ContainsKey(groupWordIQHelper) == true)
                {
                    foreach (var enumerator in dictionaryConsistentPhrases[groupWordIQHelper])  // Mind here references - if used will be moved away from memory, we cannot use it anymore.
                    {
                        // Each occurrence is rebuilt as a new group, so the occurrence objects
                        // stay in dictionaryConsistentPhrases and are only read here.
                        GroupWordsIQ groupLevelConsistent = new GroupWordsIQ(enumerator.Key.TextAll, enumerator.Key.TextAll, dispatcher);
                        groupLevelConsistent.AddWords(enumerator.Key.Words, eGroupWordsIQType.Inconsistent);
                        TextExtendedIQ textExtended;
                        TextExtendedIQ textExtendedAll;
                        if (enumerator.Key.HasSymbols)
                        {
                            textExtended = new TextExtendedIQ(enumerator.Key.RunsWordML, eCompareTypeSpacesHyphenes.IgnoreSpacesHyphenations);
                            textExtendedAll = new TextExtendedIQ(enumerator.Key.RunsWordML, eCompareTypeSpacesHyphenes.IgnoreSpacesHyphenations);
                        }
                        else
                        {
                            textExtended = null;
                            textExtendedAll = null;
                        }
                        groupLevelConsistent.TextExtended = textExtended;
                        groupLevelConsistent.TextAllExtended = textExtendedAll;
                        groupLevelConsistent.CharacterTranslation = (textExtended != null) ? hashtableCharacterTranslation : null;
                        groupLevelConsistent.Type = eGroupWordsIQType.Inconsistent;
                        groupLevelConsistent.MaxLengthText = intMaxLengthDescription;
                        groupResultMatchedConsistent.AddGroupWordsIQ(groupLevelConsistent);
                    }
                }
                #endregion
                #region Populate groupResult...
                // Consistent children are filed first, so their variants exist before any
                // inconsistent variant is added. Each call regroups children by text directly
                // under the family; the label groups themselves are not attached.
                PopulateResultGroup(groupWordFamily, groupResultMatchedConsistent.Children, intMaxLengthDescription, dispatcher);
                if ((groupResultMatchedNotConsistent.Children != null) && (groupResultMatchedNotConsistent.Children.Count > 0))
                    PopulateResultGroup(groupWordFamily, groupResultMatchedNotConsistent.Children, intMaxLengthDescription, dispatcher);

                // Hints: (1) the children was transfered into the family group, if its going to be disposed is going to dispose too. (2) it was not transfered relese memory to be used
                groupResultMatchedNotConsistent.Dispose();
                groupResultMatchedNotConsistent = null;
                groupResultMatchedConsistent.Dispose();
                groupResultMatchedConsistent = null;
                #endregion



                // Both per-phrase tables are emptied before the next phrase builds fresh ones.
                hashtableParagraphsExcluded.Clear();
                hashtableAlreadyVisited.Clear();
            }
        }

        /// <summary>
        /// This method populates the new instance of the result <see cref="GroupWordsIQ"/>
        /// that is build from the filter results
        /// </summary>
        /// <param name="groupResult"></param>
        /// <param name="dictionaryToPopulate"></param>
        /// <param name="intMaxLengthDescription"></param>
        /// <param name="dispatcher"></param>
        private void PopulateResultGroup(GroupWordsIQ groupResult, Dictionary<GroupWordsIQ, GroupWordsIQ> dictionaryToPopulate, int intMaxLengthDescription, Dispatcher dispatcher)
        {
            // Groups the given children by their current Text under groupResult. For each child, a
            // variant named after that text is created, or an equal variant already in
            // groupResult.Children is reused, and the child is moved beneath it.
            Hashtable hashtableCharacterTranslation = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.Characters]["CharacterMap"][eSideFilterTriggersCollectionType.TriggerChangeHistory];

            foreach (KeyValuePair<GroupWordsIQ, GroupWordsIQ> enumerator in dictionaryToPopulate)
            {
                // Step 1: Create the variants or use the ones already created and stored under groupResult.

                GroupWordsIQ groupWordIQ;

                // The name is read before the child's Text is overwritten below, so variants are
                // keyed by the passage text and not by its extended description.
                string stringName = enumerator.Key.Text;

                groupWordIQ = new GroupWordsIQ(stringName, stringName, dispatcher);
                TextExtendedIQ textExtended;
                TextExtendedIQ textExtendedAll;
                if (enumerator.Key.HasSymbols)
                {
                    textExtended = new TextExtendedIQ(enumerator.Key.RunsWordML, eCompareTypeSpacesHyphenes.IgnoreSpacesHyphenations);
                    textExtendedAll = new TextExtendedIQ(enumerator.Key.RunsWordML, eCompareTypeSpacesHyphenes.IgnoreSpacesHyphenations);
                }
                else
                {
                    textExtended = null;
                    textExtendedAll = null;
                }
                groupWordIQ.TextExtended = textExtended;
                groupWordIQ.TextAllExtended = textExtendedAll;
                groupWordIQ.CharacterTranslation = (textExtended != null) ? hashtableCharacterTranslation : null;
                // When an equal key already exists, the stored variant is used and the one just
                // built is left unattached.
                if (!groupResult.Children.ContainsKey(groupWordIQ))
                    groupResult.AddGroupWordsIQ(groupWordIQ);
                else
                    groupWordIQ = groupResult.Children[groupWordIQ];
                groupWordIQ.RemoveResultChildrenCount = 0;

                GroupWordsIQ groupWordIQChild = enumerator.Key;
                groupWordIQChild.RemoveResultChildrenCount = 0;

                //Store
                groupWordIQChild.Text = GetExtendedDescription(groupWordIQChild, intMaxLengthDescription, dispatcher);

                // Step 2: Move if there are any and notify
                groupWordIQ.AddGroupWordsIQ(groupWordIQChild);
            }
        }

        /// <summary>
        /// This routine is used to get the extended description if it exist otherwise the
        /// default <c>TextAll</c> property is returned.
        /// </summary>
        /// <param name="groupWordsIQBase"></param>
        /// <param name="intMaxLengthDescription"></param>
        /// <param name="dispatcher"></param>
        /// <returns></returns>
        private string GetExtendedDescription(GroupWordsIQ groupWordsIQBase, int intMaxLengthDescription, Dispatcher dispatcher)
        {
            string result = string.Empty;
            // Get difference of char witdth
            var difference = intMaxLengthDescription - groupWordsIQBase.CharCount;
            // A passage already at or over the maximum length is returned as its TextAll without
            // widening.
            if (difference <= 0)
            {
                result = groupWordsIQBase.TextAll;
            }
            else
            {
                #region Attempt to Extend Text
                // The widening works on a helper group built from the passage's words; the helper
                // is disposed right after its TextAll is read.
                using (GroupWordsIQ groupWordsIQHelper = new GroupWordsIQ(groupWordsIQBase.Words, eGroupWordsIQType.Identical, dispatcher))
                {
                    if (difference > 0)
                    {
                        // The first pass grows backward, but only up to the maximum minus half the
                        // shortfall, which leaves room for words after the passage. For example, a
                        // maximum of 100 and a passage of 40 characters give a shortfall of 60, so
                        // earlier words are added while the total stays under 70.
                        while ((groupWordsIQHelper.FirstWord.PreviousParagraphWord != null) && (groupWordsIQHelper.CharCount + groupWordsIQHelper.FirstWord.PreviousParagraphWord.CharactersList.Count < (intMaxLengthDescription - (difference / 2))))
                        {
                            groupWordsIQHelper.InsertWord(groupWordsIQHelper.FirstWord.PreviousParagraphWord, 0);
                        }
                    }
                    if (difference > 0)
                    {
                        // The second pass grows forward while the total stays under the full
                        // maximum, and stops when NextParagraphWord is null.
                        while ((groupWordsIQHelper.LastWord.NextParagraphWord != null) && (groupWordsIQHelper.CharCount + groupWordsIQHelper.LastWord.NextParagraphWord.CharactersList.Count < intMaxLengthDescription))
                        {
                            groupWordsIQHelper.AddWord(groupWordsIQHelper.LastWord.NextParagraphWord);
                        }
                    }
                    if (difference > 0)
                    {
                        // A final backward pass uses whatever room the forward pass left, as
                        // happens when the passage sits near the end of its paragraph.
                        while ((groupWordsIQHelper.FirstWord.PreviousParagraphWord != null) && (groupWordsIQHelper.CharCount + groupWordsIQHelper.FirstWord.PreviousParagraphWord.CharactersList.Count < intMaxLengthDescription))
                        {
                            groupWordsIQHelper.InsertWord(groupWordsIQHelper.FirstWord.PreviousParagraphWord, 0);
                        }
                    }
                    result = groupWordsIQHelper.TextAll;
                }
                #endregion
            }
            return result;
        }

        private int GetWeightContent(List<String> listStrings)
        {
            // Sums the untrimmed lengths of pieces that are not blank, skipping any
            // single-character piece that is a control, punctuation or separator character. For
            // example, "The", " ", "Buyer" and "," weigh 3 + 5 = 8, while " Buyer" would count as
            // 6 because its leading space is included.
            int singlePhraseWordWeight = 0;
            for (int i = 0; i < listStrings.Count; i++)
            {
                if (listStrings[i].Trim().Length > 0)
                {
                    int chars = listStrings[i].Length;
                    if (chars > 1 || (chars == 1 && !Char.IsControl(listStrings[i][0]) && !Char.IsPunctuation(listStrings[i][0]) && !Char.IsSeparator(listStrings[i][0])))
                        singlePhraseWordWeight += chars;
                }
            }
            return singlePhraseWordWeight;
        }

        /// <summary>
        /// For one search word, gathers every paragraph that contains it into
        /// dictionarySortingHelper, with one helper group per paragraph id holding the phrase's
        /// words found there so far. Repeated calls for the other words of the same phrase add to
        /// the same helpers.
        /// </summary>
        private void DetectHostingGroups(string stringWordText, float singlePhraseWordWeight, int intInconsistentMatchingSensitivity, Hashtable hashtableAutomaticExtension, Dictionary<String, Dictionary<WordIQ, WordIQ>> wordsUniqueNormalized, Hashtable hashtableParagraphsExcluded, Dictionary<String, GroupWordsIQ> dictionarySortingHelper, Dispatcher dispatcher)
        {
            // Step 1: Improves, get the non repetitive keys of the document
            if (wordsUniqueNormalized.ContainsKey(stringWordText))
            {
                // The instances are snapshotted into a list, one entry per occurrence of the
                // normalized word anywhere in the document.
                List<WordIQ> listWordIQIncompatibilities = wordsUniqueNormalized[stringWordText].Keys.ToList();
                for (int j = 0; j < listWordIQIncompatibilities.Count; j++)
                {
                    WordIQ wordIQInstance = listWordIQIncompatibilities[j];
                    ParagraphIQ paragraphIQ = wordIQInstance.Sentence.Paragraph;
                    // A paragraph is identified by its Position.Id, the key used for both the
                    // exclusion table and the helper groups.
                    string stringParagraphPosition_Id = paragraphIQ.Position.Id;

                    if (!hashtableParagraphsExcluded.ContainsKey(stringParagraphPosition_Id))
                    {
                        // The weight test runs only the first time a paragraph is met. For
                        // example, a paragraph of weight 10 against a phrase of 40 is 25 percent
                        // and is excluded at a sensitivity of 60, while a paragraph at least as
                        // heavy as the phrase is never excluded.
                        if (!dictionarySortingHelper.ContainsKey(stringParagraphPosition_Id))
                        {
                            float paragraphIQWeightContent = paragraphIQ.WeightContent;
                            if (paragraphIQWeightContent < singlePhraseWordWeight)
                                if (((paragraphIQWeightContent / singlePhraseWordWeight) * 100) < intInconsistentMatchingSensitivity)
                                {
                                    hashtableParagraphsExcluded.Add(stringParagraphPosition_Id, null);
                                    continue;
                                }
                        }

                        // Create a wrapper GroupWordsIQHelper for a single WordIQ - for using the HashSet Header so as not to keep repeat analysing words
                        if (!dictionarySortingHelper.ContainsKey(stringParagraphPosition_Id))
                            dictionarySortingHelper.Add(stringParagraphPosition_Id, new GroupWordsIQ(wordIQInstance, eGroupWordsIQType.Identical, dispatcher));
                        else
                            dictionarySortingHelper[stringParagraphPosition_Id].AddWord(wordIQInstance);

                        // Find the Forward Numerals and Hyphenes... merge with this container.
                        for (WordIQ wordIQNext = wordIQInstance.NextSentenceWord; ((wordIQNext != null) && ((wordIQNext.WordType == eWordType.Numeral) || (wordIQNext.WordType == eWordType.Hyphen) || hashtableAutomaticExtension.ContainsKey(wordIQNext.TextNormalized))); wordIQNext = wordIQNext.NextSentenceWord)
                            dictionarySortingHelper[stringParagraphPosition_Id].AddWord(wordIQNext);
                    }
                }
            }
        }

        /// <summary>
        /// Filters found paragraphs texts to remove content missmatching.
        /// </summary>
        /// <param name="groupWordIQHelper"></param>
        /// <param name="singleGroupWordIQIdenticalWeight"></param>
        /// <param name="intInconsistentMatchingSensitivity"></param>
        /// <param name="intInconsistentFillerSensitivity"></param>
        /// <param name="dispatcher"></param>
        /// <returns></returns>
        private List<GroupWordsIQ> MatchHostingParagraphWithGroupWordsIQ(GroupWordsIQ groupWordIQHelper, float singleGroupWordIQIdenticalWeight, int intInconsistentMatchingSensitivity, int intInconsistentFillerSensitivity, Dispatcher dispatcher)
        {
            // Candidates that pass a test are added to this list and become the caller's to
            // handle; a candidate that fails is disposed inside this method.
            List<GroupWordsIQ> resultGroupWordHelperStrict = new List<GroupWordsIQ>(); // All GroupWordsIQ helpers that are 'almost good'.. need further filtering

            // Important - Evaluate if the Words in the help has weight. Do the match WordIQ aganist WordIQ. FYI - Not only groups
            float singleGroupWordIQHelperWeightContent = groupWordIQHelper.WeightContent;

            // A helper with no weight returns an empty list without any matching.
            if (singleGroupWordIQHelperWeightContent > 0)
            {
                List<WordIQ> list = groupWordIQHelper.Words;
                // Sorting by position puts the helper's words in document order, so wordIQLast is
                // the helper word that ends the search for every sequence.
                list.Sort(DocumentIQ.GetComparisonWordPosition());
                WordIQ wordIQFirst = list[0], wordIQNext;
                WordIQ wordIQLast = list[list.Count - 1];

                List<GroupWordsIQ> listGroupsPerIdentical = DocumentIQ.GetGroupWords(list, dispatcher);// Divides the group of identicals in sequences / simultaneidade

                int intFillerCharacters;
                int intPhraseIdentical;
                float singleGroupWordIQPartialPhrasesWeightContent;
                GroupWordsIQ groupWordIQPartialPhrases = null;

                wordIQNext = wordIQFirst;
                // Match per phrase sequence
                for (int i = 0; i < listGroupsPerIdentical.Count; i++)
                {
                    #region Prepare nonconsistent and Prepare strict list
                    // Each sequence starts a fresh, unnamed candidate with both character counters
                    // at zero.
                    groupWordIQPartialPhrases = new GroupWordsIQ(String.Empty, String.Empty, dispatcher);
                    intFillerCharacters = 0;
                    intPhraseIdentical = 0;

                    wordIQNext = listGroupsPerIdentical[i].FirstWord;

                    // Match word by Word of sequence
                    for (bool boolLastWordIQFound = false;
                         (wordIQNext != null) && !boolLastWordIQFound;
                         wordIQNext = wordIQNext.NextParagraphWord)
                    {
                        // The walk follows paragraph words from the sequence's first word. It ends
                        // after adding the helper's last word (recognised by equal hash codes), at
                        // the paragraph's end, or at a break below.
                        if (wordIQNext.GetHashCode().Equals(wordIQLast.GetHashCode()))
                            boolLastWordIQFound = true;

                        groupWordIQPartialPhrases.AddWord(wordIQNext);

                        // Only Word-type entries are counted: characters of words outside the
                        // helper count as filler, characters of helper words count as identical,
                        // and symbols or numerals count as neither.
                        if (wordIQNext.WordType == eWordType.Word)
                        {
                            if (!groupWordIQHelper.Contains(wordIQNext))
                                intFillerCharacters += wordIQNext.CharactersList.Count;
                            else
                                intPhraseIdentical += wordIQNext.CharactersList.Count;
                        }

                        singleGroupWordIQPartialPhrasesWeightContent = groupWordIQPartialPhrases.WeightContent;
                        // The candidate is closed once its weight passes 100 percent plus the
                        // sensitivity's shortfall from 100. At a sensitivity of 80 the limit is
                        // 120 percent, so with a phrase weight of 40 a candidate heavier than 48
                        // stops the walk.
                        if ((singleGroupWordIQPartialPhrasesWeightContent * 100) / singleGroupWordIQIdenticalWeight > 100 + (100 - intInconsistentMatchingSensitivity))
                        {
                            // Trailing words that are not helper words are dropped, so the
                            // candidate ends on a matched word.
                            while (!groupWordIQHelper.Contains(groupWordIQPartialPhrases.LastWord))
                                groupWordIQPartialPhrases.Words.RemoveAt(groupWordIQPartialPhrases.Words.Count - 1);

                            // The check receives the identical-character count, not the trimmed
                            // weight, and accepts the candidate when that count reaches the
                            // matching sensitivity as a percentage of the phrase weight; a
                            // rejected candidate is disposed.
                            if (!CheckInconsistentFillerCriteria(groupWordIQPartialPhrases, intPhraseIdentical, singleGroupWordIQIdenticalWeight, intInconsistentMatchingSensitivity, resultGroupWordHelperStrict))
                                groupWordIQPartialPhrases.Dispose();

                            // Clearing the variable ends this method's hold on the candidate, so
                            // the end-of-sequence check below skips it.
                            groupWordIQPartialPhrases = null;
                            break;
                        }
                        else
                        {
                            // Filler is measured against the phrase weight. With a phrase weight
                            // of 40 and a filler sensitivity of 20, the limit is 30 percent: 13
                            // filler characters give 32.5 percent and stop the walk, while 12 give
                            // exactly 30 and it goes on.
                            if (((intFillerCharacters * 100) / singleGroupWordIQIdenticalWeight) > (intInconsistentFillerSensitivity * 1.5))
                            {
                                while (!groupWordIQHelper.Contains(groupWordIQPartialPhrases.LastWord))
                                    groupWordIQPartialPhrases.Words.RemoveAt(groupWordIQPartialPhrases.Words.Count - 1);

                                if (((intFillerCharacters * 100) / singleGroupWordIQIdenticalWeight) > intInconsistentFillerSensitivity)
                                {
                                    if (!CheckInconsistentFillerCriteria(groupWordIQPartialPhrases, intPhraseIdentical, singleGroupWordIQIdenticalWeight, intInconsistentMatchingSensitivity, resultGroupWordHelperStrict))
                                        groupWordIQPartialPhrases.Dispose();

                                    groupWordIQPartialPhrases = null;
                                    break;
                                }
                            }
                        }
                    }
                    #endregion

                    #region Last Evaluate If Last valid
                    // A candidate not closed during the walk is judged here. It is trimmed to end
                    // on a helper word, must reach the matching sensitivity by weight, and is then
                    // checked with intInconsistentFillerSensitivity as the threshold argument.
                    if ((groupWordIQPartialPhrases != null) && (groupWordIQPartialPhrases.Words != null) && (groupWordIQPartialPhrases.Words.Count > 0))
                    {
                        while (!groupWordIQHelper.Contains(groupWordIQPartialPhrases.LastWord))
                            groupWordIQPartialPhrases.Words.RemoveAt(groupWordIQPartialPhrases.Words.Count - 1);

                        singleGroupWordIQPartialPhrasesWeightContent = groupWordIQPartialPhrases.WeightContent;
                        if (((singleGroupWordIQPartialPhrasesWeightContent * 100) / singleGroupWordIQIdenticalWeight) >= intInconsistentMatchingSensitivity)
                        {
                            if (!CheckInconsistentFillerCriteria(groupWordIQPartialPhrases, intPhraseIdentical, singleGroupWordIQIdenticalWeight, intInconsistentFillerSensitivity, resultGroupWordHelperStrict))
                                groupWordIQPartialPhrases.Dispose();

                            groupWordIQPartialPhrases = null;
                        }
                    }
                    #endregion
                }
            }
            return resultGroupWordHelperStrict;
        }
        /// <summary>
        /// This routine checks if any of the conditions pertain to the necessary requirements needed
        /// to proceed with the inconsitent phrase part.
        /// </summary>
        /// <param name="groupWordIQHelperPartialPhrases"></param>
        /// <param name="singleGroupWordIQHelperPartialPhrasesWeight"></param>
        /// <param name="singleGroupWordIQIdenticalWeight"></param>
        /// <param name="intInconsistentMatchingSensitivity"></param>
        /// <param name="returnResult"></param>
        /// <returns></returns>
        private bool CheckInconsistentFillerCriteria(GroupWordsIQ groupWordIQHelperPartialPhrases, float singleGroupWordIQHelperPartialPhrasesWeight, float singleGroupWordIQIdenticalWeight, int intInconsistentMatchingSensitivity, List<GroupWordsIQ> returnResult)
        {
            // Accepts the group by adding it to returnResult when weight × 100 / identical weight
            // reaches the threshold; 24 against 30 gives 80 and passes a threshold of 80. The
            // group is never disposed here; callers dispose it on false.
            bool boolResult = false;
            if ((singleGroupWordIQHelperPartialPhrasesWeight * 100) / singleGroupWordIQIdenticalWeight >= intInconsistentMatchingSensitivity)
            {
                returnResult.Add(groupWordIQHelperPartialPhrases);
                boolResult = true;
            }
            return boolResult;
        }


        /// <summary>
        /// This routine detects the sequences of identical words within the available paragraphs which gravitates to a maximum length of phrase of 1. The final selection of all available phrases
        /// to be presented will be based upon the count (minimum occurrences) criteria given by the user. It is decided that for the present proposal the length of the text retrieved will be used
        /// to detect the definition in order to avoid the use of second page (limitation).
        /// </summary>
        /// <param name="documentIQ"></param>
        /// <param name="intIdenticalWordCount"></param>
        /// <param name="intConsistentMinimumWordWeight"></param>
        /// <param name="intIdenticalOccurenceCount"></param>
        /// <param name="intInconsistentMatchingSensitivity"></param>
        /// <param name="intInconsistentFillerSensitivity"></param>
        /// <param name="hashtableAutomaticExtension"></param>
        /// <param name="dispatcher"></param>
        /// <returns></returns>
        private Dictionary<string, Dictionary<string, Dictionary<GroupWordsIQ, string>>> DetectConsistentPhrases(DocumentIQ documentIQ, int intIdenticalWordCount, int intConsistentMinimumWordWeight, int intIdenticalOccurenceCount, int intInconsistentMatchingSensitivity, int intInconsistentFillerSensitivity, Hashtable hashtableAutomaticExtension, Dispatcher dispatcher)
        {
            // Collects occurrence groups keyed by their TextAll, each mapped to the id of the
            // paragraph being scanned when it was recorded.
            Dictionary<string, Dictionary<GroupWordsIQ, String>> dictionaryResult = new Dictionary<string, Dictionary<GroupWordsIQ, String>>();
            // For each location id of a word instance, holds the runs still growing while the
            // current paragraph is scanned; it is emptied after each paragraph.
            Dictionary<String, List<GroupWordsIQ>> dictionaryLocalHelpers = new Dictionary<String, List<GroupWordsIQ>>();

            // Lookups use a word's exact Text, not its normalized form as the per-phrase search
            // does.
            Dictionary<String, Dictionary<WordIQ, WordIQ>> documentWords = documentIQ.DictionaryWords;

            for (int i = 0; i < documentIQ.StoriesParagraphsAll.Count; i++)
            {
                // Run starts are tracked per scanned paragraph, so this table is new for each one.
                Hashtable hashtableAlreadyWords = new Hashtable();
                String paragraphId = documentIQ.StoriesParagraphsAll[i].Position.Id;
                ParagraphIQ paragraph = documentIQ.StoriesParagraphsAll[i];

                // Only paragraphs with enough content words and weight are scanned, but every
                // instance of their words anywhere in the document is followed.
                if ((paragraph.WordCountContent >= intIdenticalWordCount) && (paragraph.WeightContent >= intConsistentMinimumWordWeight))
                    for (int j = 0; j < paragraph.WordsAll.Count; j++)
                    {
                        WordIQ wordIQInstance = paragraph.WordsAll[j];
                        // Numerals, hyphens and frequent words never start a run themselves; they
                        // enter a run only when attached behind a word.
                        if ((wordIQInstance.WordType != eWordType.Numeral) && (wordIQInstance.WordType != eWordType.Hyphen) && (!hashtableAutomaticExtension.ContainsKey(wordIQInstance.TextNormalized)))
                        {
                            // Only the four listed word types are followed; any other type matches
                            // no case and is passed over.
                            switch (wordIQInstance.WordType)
                            {
                                case eWordType.None:
                                case eWordType.Word:
                                case eWordType.DoubleByteWord:
                                case eWordType.ExcludeAlphaNumeric:
                                    string stringText = wordIQInstance.Text;
                                    // A word with no entry under its exact Text is skipped.
                                    if (documentWords.ContainsKey(stringText))
                                    {
                                        // Gets the linked list help which will be used as some candidates of matching identical cases
                                        List<WordIQ> listWordIQHelp = documentWords[stringText].Keys.ToList();

                                        for (int k = 0; k < listWordIQHelp.Count; k++)
                                        {
                                            WordIQ wordIQIterative = listWordIQHelp[k];
                                            // Runs are grouped by the instance's Position.Id.
                                            // Because that id is compared with paragraph ids
                                            // below, each location keeps its own list of runs.
                                            String wordIQIterativeLocationId = wordIQIterative.Position.Id;

                                            if (!dictionaryLocalHelpers.ContainsKey(wordIQIterativeLocationId))
                                                dictionaryLocalHelpers.Add(wordIQIterativeLocationId, new List<GroupWordsIQ>());
                                            List<GroupWordsIQ> listWordIQHolder = dictionaryLocalHelpers[wordIQIterativeLocationId];

                                            #region Checkings For GroupWordIQ candidates
                                            // With no run yet at this location, a Word-type
                                            // instance starts a new run and takes along any
                                            // numerals, hyphens or frequent words that directly
                                            // follow it.
                                            if (listWordIQHolder.Count == 0)
                                            {
                                                // If the word is not on the same paragraph there is no need to check nothing, start the key word on the paragraph being analysed.
                                                if (wordIQIterative.WordType == eWordType.Word)
                                                {
                                                    // Records run starts for the current paragraph; an
                                                    // entry is removed when its run is dropped as too
                                                    // small.
                                                    if (!hashtableAlreadyWords.ContainsKey(wordIQIterative))
                                                        hashtableAlreadyWords.Add(wordIQIterative, wordIQIterative);
                                                    GroupWordsIQ groupWordIQ = new GroupWordsIQ(wordIQIterative, eGroupWordsIQType.Identical, dispatcher);
                                                    for (WordIQ wordIQNext = wordIQIterative.NextWord; ((wordIQNext != null) && ((wordIQNext.WordType == eWordType.Numeral) || (wordIQNext.WordType == eWordType.Hyphen) || hashtableAutomaticExtension.ContainsKey(wordIQNext.Text))); wordIQNext = wordIQNext.NextWord)
                                                        groupWordIQ.AddWord(wordIQNext);
                                                    listWordIQHolder.Add(groupWordIQ);
                                                }
                                            }
                                            else
                                            {
                                                // Check here
                                                bool boolIsContinuous = false;
                                                // The instance extends the first run whose last word
                                                // it directly continues. At a location other than
                                                // the scanned paragraph, an instance already inside
                                                // a run is also treated as handled and does not
                                                // start another run.
                                                for (int l = 0; (l < listWordIQHolder.Count); l++)
                                                {
                                                    GroupWordsIQ groupWordIQHelper = listWordIQHolder[l];
                                                    if ((WordIQ.ContinuousWords(groupWordIQHelper.LastWord, wordIQIterative, false)))
                                                    {
                                                        groupWordIQHelper.AddWord(wordIQIterative);
                                                        for (WordIQ wordIQNext = wordIQIterative.NextWord; ((wordIQNext != null) && ((wordIQNext.WordType == eWordType.Numeral) || (wordIQNext.WordType == eWordType.Hyphen) || hashtableAutomaticExtension.ContainsKey(wordIQNext.Text))); wordIQNext = wordIQNext.NextWord)
                                                            groupWordIQHelper.AddWord(wordIQNext);
                                                        boolIsContinuous = true;

                                                        break;
                                                    }
                                                    else
                                                        if ((String.CompareOrdinal(paragraphId, wordIQIterativeLocationId) != 0))
                                                    {
                                                        if (groupWordIQHelper.Contains(wordIQIterative))
                                                        {
                                                            boolIsContinuous = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                // Otherwise a Word-type instance starts a new run;
                                                // on this path only numerals and hyphens are
                                                // attached behind it, not frequent words.
                                                if (!boolIsContinuous && (wordIQIterative.WordType == eWordType.Word))
                                                {
                                                    if (!hashtableAlreadyWords.ContainsKey(wordIQIterative))
                                                        hashtableAlreadyWords.Add(wordIQIterative, wordIQIterative);
                                                    GroupWordsIQ groupWordIQ = new GroupWordsIQ(wordIQIterative, eGroupWordsIQType.Identical, dispatcher);
                                                    for (WordIQ wordIQNext = wordIQIterative.NextWord; ((wordIQNext != null) && ((wordIQNext.WordType == eWordType.Numeral) || (wordIQNext.WordType == eWordType.Hyphen))); wordIQNext = wordIQNext.NextWord)
                                                        groupWordIQ.AddWord(wordIQNext);
                                                    listWordIQHolder.Add(groupWordIQ);
                                                }
                                            }
                                            #endregion
                                        }

                                        #region Check
                                        int intItems = 0;
                                        foreach (KeyValuePair<string, List<GroupWordsIQ>> enumerator in dictionaryLocalHelpers)
                                        {
                                            List<GroupWordsIQ> list = enumerator.Value;
                                            for (int l = list.Count - 1; l >= 0; l--)
                                            {
                                                GroupWordsIQ groupWordIQHelper = list[l];

                                                // A run whose AddedWord is false is closed: trailing
                                                // non-words and frequent words are trimmed, and the
                                                // run is kept as an occurrence if it meets both
                                                // minimums, or disposed if not. A run with the flag
                                                // set has it cleared, so it stays open only if the
                                                // flag is set again before the next check.
                                                if (!groupWordIQHelper.AddedWord)
                                                {
                                                    while ((groupWordIQHelper.Words.Count > 0)
                                                            && ((groupWordIQHelper.Words[groupWordIQHelper.Words.Count - 1].WordType != eWordType.Word)
                                                                || hashtableAutomaticExtension.ContainsKey(groupWordIQHelper.Words[groupWordIQHelper.Words.Count - 1].Text))) // This is a must have - otherwise will grow
                                                    {
                                                        groupWordIQHelper.Words.RemoveAt(groupWordIQHelper.Words.Count - 1);
                                                    }

                                                    // Closing here needs WordCountContent and weight
                                                    // each at least the minimum. The end-of-paragraph
                                                    // flush below instead counts all Words and needs a
                                                    // weight strictly above the minimum.
                                                    if ((groupWordIQHelper.WordCountContent >= intIdenticalWordCount) && (groupWordIQHelper.WeightContent >= intConsistentMinimumWordWeight))
                                                    {
                                                        String stringTextAll = groupWordIQHelper.TextAll;
                                                        if (!dictionaryResult.ContainsKey(stringTextAll))
                                                            dictionaryResult.Add(stringTextAll, new Dictionary<GroupWordsIQ, String>());

                                                        // Each run object is recorded once; other runs with
                                                        // the same text become further occurrences of that
                                                        // text.
                                                        if (!dictionaryResult[stringTextAll].ContainsKey(groupWordIQHelper))
                                                            dictionaryResult[stringTextAll].Add(groupWordIQHelper, paragraphId);
                                                    }
                                                    else
                                                    {
                                                        if ((groupWordIQHelper.FirstWord != null) && hashtableAlreadyWords.ContainsKey(groupWordIQHelper.FirstWord))
                                                            hashtableAlreadyWords.Remove(groupWordIQHelper.FirstWord);
                                                        groupWordIQHelper.Dispose();
                                                    }
                                                    list.RemoveAt(l);
                                                }
                                                else
                                                    groupWordIQHelper.AddedWord = false;
                                            }
                                            intItems += list.Count;
                                        }
                                        #endregion
                                    }
                                    break;
                            }
                        }
                    }


                #region Check
                // Runs still open when the paragraph ends are trimmed in the same way and then
                // dropped or recorded; every location list is cleared for the next paragraph.
                foreach (var enumerator in dictionaryLocalHelpers)
                {
                    List<GroupWordsIQ> list = enumerator.Value;
                    for (int l = list.Count - 1; l >= 0; l--)
                    {
                        GroupWordsIQ groupWordIQHelper = list[l];
                        while ((groupWordIQHelper.Words.Count > 0)
                                && ((groupWordIQHelper.Words[groupWordIQHelper.Words.Count - 1].WordType != eWordType.Word)
                                    || hashtableAutomaticExtension.ContainsKey(groupWordIQHelper.Words[groupWordIQHelper.Words.Count - 1].Text))) // This is a must have - otherwise will grow
                        {
                            groupWordIQHelper.Words.RemoveAt(groupWordIQHelper.Words.Count - 1);
                        }

                        if ((groupWordIQHelper.Words.Count >= intIdenticalWordCount) && (groupWordIQHelper.WeightContent > intConsistentMinimumWordWeight))
                        {
                            // Previously identicals phrases has to exceed inside paragraphs offset boundary
                            if ((String.CompareOrdinal(paragraphId, enumerator.Key) == 0)
                                 && (groupWordIQHelper.FirstWord.Sentence.Paragraph.Sentences[0].Words[0].GetHashCode() == groupWordIQHelper.FirstWord.GetHashCode())
                                 && (groupWordIQHelper.FirstWord.Sentence.Paragraph.Sentences[groupWordIQHelper.FirstWord.Sentence.Paragraph.Sentences.Count - 1].Words[groupWordIQHelper.FirstWord.Sentence.Paragraph.Sentences[groupWordIQHelper.FirstWord.Sentence.Paragraph.Sentences.Count - 1].Words.Count - 1].GetHashCode() == groupWordIQHelper.LastWord.GetHashCode()))
                            {
                                list[l] = null;
                                list.RemoveAt(l);
                                groupWordIQHelper.Dispose();
                                groupWordIQHelper = null;
                            }
                            else
                            {
                                String stringTextAll = groupWordIQHelper.TextAll;
                                if (!dictionaryResult.ContainsKey(stringTextAll))
                                    dictionaryResult.Add(stringTextAll, new Dictionary<GroupWordsIQ, String>());

                                if (!dictionaryResult[stringTextAll].ContainsKey(groupWordIQHelper))
                                    dictionaryResult[stringTextAll].Add(groupWordIQHelper, paragraphId);
                            }
                        }
                        else
                        {
                            list[l] = null;
                            list.RemoveAt(l);
                            groupWordIQHelper.Dispose();
                            groupWordIQHelper = null;
                        }
                    }
                    list.Clear();
                }
                dictionaryLocalHelpers.Clear();
                #endregion
            }

            // Check sequences of identical phrases cases with intersections, Get core (base - here the terms are grabbed part) of intense repetitions if >= 2 or more (must not be 1 or zero if so the key has been over included), ignore all ones with an identical count of 1 (identical), it will be overlaid aganist the other results following,
            return GetCoreFamilies(dictionaryResult, intIdenticalOccurenceCount, intConsistentMinimumWordWeight, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity, hashtableAutomaticExtension, dispatcher);
        }

        /// <summary>
        /// This routine detects the @core to the given <c>groupWordIQBase</c> in <c>groupWordIQMatched</c>.
        /// The @core is the longest result whether its <c>groupWordIQBase</c> or <c>groupWordIQMeatched</c>.
        /// </summary>
        /// <param name="groupWordIQBase"></param>
        /// <param name="groupWordIQMatched"></param>
        /// <param name="hashtableAutomaticExtension"></param>
        /// <param name="dispatcher"></param>
        /// <param name="intConsistentMinimumWordWeight"></param>
        /// <param name="intInconsistentMatchingSensitivity"></param>
        /// <param name="intInconsistentFillerSensitivity"></param>
        /// <returns></returns>
        private CoreCompareResult GetCore(GroupWordsIQ groupWordIQBase, GroupWordsIQ groupWordIQMatched, Hashtable hashtableAutomaticExtension, Dispatcher dispatcher, int intConsistentMinimumWordWeight, int intInconsistentMatchingSensitivity, int intInconsistentFillerSensitivity)
        {
            // Splits the comparison into runs. Base words found in the matched group become hit
            // runs built from the matched group's instances, base words absent from it become
            // missing-base runs, and matched-group words never hit become missing-candidate runs.
            // CoreCompareResult then judges the hits.
            List<GroupWordsIQ> listGroupIQMissingBase = new List<GroupWordsIQ>();
            List<GroupWordsIQ> listGroupIQMissingCandidate = new List<GroupWordsIQ>();
            List<GroupWordsIQ> listGroupIQHits = new List<GroupWordsIQ>();
            // Keys are indexes in the matched group's Words that some base word hit; the stored
            // value is only a placeholder.
            Hashtable hashtableMatchedLocations = new Hashtable();

            // Built from the matched group and released with DocumentIQ.ClearDictionary once all
            // base words have been looked up.
            Dictionary<string, Dictionary<WordIQ, WordIQ>> wordsUniqueNormalized = groupWordIQMatched.DictionaryWordsNormalized;

            for (int i = 0; i < groupWordIQBase.Words.Count; i++)
            {
                WordIQ wordIQInstance = groupWordIQBase.Words[i];

                string stringWordText = wordIQInstance.TextNormalized;

                // Numerals, hyphens and frequent words in the base are neither hits nor missing
                // words, though they can be attached to a run behind a word.
                if ((wordIQInstance.WordType != eWordType.Numeral) && (wordIQInstance.WordType != eWordType.Hyphen))
                    if (!hashtableAutomaticExtension.ContainsKey(stringWordText))
                    {
                        if (wordsUniqueNormalized.ContainsKey(wordIQInstance.TextNormalized))
                        {
                            Dictionary<WordIQ, WordIQ> dictionaryWordIQHelper = wordsUniqueNormalized[wordIQInstance.TextNormalized];
                            foreach (var enumerator in dictionaryWordIQHelper)
                            {
                                WordIQ wordIQCurrent;
                                wordIQCurrent = enumerator.Key;
                                // The instance's index in the matched group becomes a key in
                                // hashtableMatchedLocations, which marks that word as hit for the
                                // pass below.
                                int matchedIndex = groupWordIQMatched.GetWordIndex(wordIQCurrent);

                                if (!hashtableMatchedLocations.ContainsKey(matchedIndex))
                                    hashtableMatchedLocations.Add(matchedIndex, hashtableMatchedLocations);

                                // Hit runs grow from the matched group's own instances. The
                                // last-word flag stops attachments beyond the matched group's
                                // final word.
                                CreateContinuousGroupDistribution(wordIQCurrent, (groupWordIQMatched.LastWord == wordIQCurrent), listGroupIQHits, hashtableAutomaticExtension, dispatcher);
                            }
                        }
                        else
                            CreateContinuousGroupDistribution(wordIQInstance, (groupWordIQBase.LastWord == wordIQInstance), listGroupIQMissingBase, hashtableAutomaticExtension, dispatcher);
                    }
            }

            DocumentIQ.ClearDictionary(wordsUniqueNormalized);

            // Every matched-group word whose index was never hit forms missing-candidate runs,
            // numerals and hyphens included.
            for (int i = 0; i < groupWordIQMatched.Words.Count; i++)
            {
                if (!hashtableMatchedLocations.ContainsKey(i))
                {
                    WordIQ wordIQInstance;
                    wordIQInstance = groupWordIQMatched.Words[i];
                    CreateContinuousGroupDistribution(wordIQInstance, (groupWordIQMatched.LastWord == wordIQInstance), listGroupIQMissingCandidate, hashtableAutomaticExtension, dispatcher);
                }
            }

            return new CoreCompareResult(groupWordIQBase, groupWordIQMatched, listGroupIQMissingBase, listGroupIQMissingCandidate, listGroupIQHits, intConsistentMinimumWordWeight, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity);
        }

        /// <summary>
        /// Adds a word to the first run in listGroupIQ whose last word it directly continues, or
        /// leaves it alone when a run already contains it; otherwise it starts a new run. Unless
        /// the word is the group's last, any numerals, hyphens and frequent words that follow it
        /// are attached too.
        /// </summary>
        private void CreateContinuousGroupDistribution(WordIQ wordIQInstance, bool boolLastWord, List<GroupWordsIQ> listGroupIQ, Hashtable hashtableAutomaticExtension, Dispatcher dispatcher)
        {
            // Set when an existing run took or already held the word, which prevents a new run
            // from being started.
            bool boolCreateNew = false;

            for (int j = 0; j < listGroupIQ.Count; j++)
            {
                GroupWordsIQ groupWordIQHelper = listGroupIQ[j];
                if (WordIQ.ContinuousWords(groupWordIQHelper.LastWord, wordIQInstance, false))
                {
                    groupWordIQHelper.AddWord(wordIQInstance);
                    if (!boolLastWord)
                        for (WordIQ wordIQNext = wordIQInstance.NextWord; ((wordIQNext != null) && ((wordIQNext.WordType == eWordType.Numeral) || (wordIQNext.WordType == eWordType.Hyphen) || hashtableAutomaticExtension.ContainsKey(wordIQNext.Text))); wordIQNext = wordIQNext.NextWord)
                            groupWordIQHelper.AddWord(wordIQNext);
                    boolCreateNew = true;
                    break;
                }
                else if (groupWordIQHelper.Contains(wordIQInstance))
                {
                    boolCreateNew = true;
                    break;
                }
            }
            if (!boolCreateNew)
            {
                GroupWordsIQ groupWordIQ = new GroupWordsIQ(wordIQInstance, eGroupWordsIQType.Identical, dispatcher);
                listGroupIQ.Add(groupWordIQ);
                if (!boolLastWord)
                    for (WordIQ wordIQNext = wordIQInstance.NextWord; ((wordIQNext != null) && ((wordIQNext.WordType == eWordType.Numeral) || (wordIQNext.WordType == eWordType.Hyphen) || hashtableAutomaticExtension.ContainsKey(wordIQNext.Text))); wordIQNext = wordIQNext.NextWord)
                        groupWordIQ.AddWord(wordIQNext);
            }
        }

        /// <summary>
        /// This routine detect core groups on an entire result set.
        /// </summary>
        /// <param name="dictionaryBase"></param>
        /// <param name="intIdenticalOccurenceCount"></param>
        /// <param name="intConsistentMinimumWordWeight"></param>
        /// <param name="intInconsistentMatchingSensitivity"></param>
        /// <param name="intInconsistentFillerSensitivity"></param>
        /// <param name="hashtableAutomaticExtension"></param>
        /// <param name="dispatcher"></param>
        /// <returns></returns>
        private Dictionary<string, Dictionary<string, Dictionary<GroupWordsIQ, String>>> GetCoreFamilies(Dictionary<string, Dictionary<GroupWordsIQ, string>> dictionaryBase, int intIdenticalOccurenceCount, int intConsistentMinimumWordWeight, int intInconsistentMatchingSensitivity, int intInconsistentFillerSensitivity, Hashtable hashtableAutomaticExtension, Dispatcher dispatcher)
        {
            // Maps each seed phrase text to a map from member phrase texts, the seed's own
            // included, to their occurrence maps from dictionaryBase.
            Dictionary<String, Dictionary<String, Dictionary<GroupWordsIQ, String>>> dictionaryResult = new Dictionary<String, Dictionary<String, Dictionary<GroupWordsIQ, String>>>();

            #region Assign keys in ascending order the words contents
            // Seeds are the first recorded occurrence of each text that has at least the trigger
            // count of occurrences. With a trigger of 3, a text seen 4 times can seed a family,
            // while a text seen twice can only join one.
            var keyWordIQ =
                from enumerator in dictionaryBase
                where enumerator.Value.Count >= intIdenticalOccurenceCount
                select enumerator.Value.Keys.ToList()[0];
            List<GroupWordsIQ> listKeyGroupWordIQFamilies = keyWordIQ.ToList();
            // Both lists are ordered by the weight comparer, which decides the order in which
            // seeds claim members.
            listKeyGroupWordIQFamilies.Sort(DocumentIQ.GetComparisonGroupWeightContent());

            // Candidates for joining are texts with two or more occurrences, so a text seen only
            // once never belongs to any family.
            var valueWordIQ =
                from enumerator in dictionaryBase
                where enumerator.Value.Count > 1   // Only groups with more than one (1) key are important
                select enumerator.Value.Keys.ToList()[0];
            List<GroupWordsIQ> listValueGroupWordIQNoIdentical = valueWordIQ.ToList();
            listValueGroupWordIQNoIdentical.Sort(DocumentIQ.GetComparisonGroupWeightContent());
            #endregion
            Hashtable hashtableProcessed = new Hashtable();

            #region Do Cores
            // Debug.WriteLine calls are compiled only when DEBUG is defined, so these loops write
            // nothing in other builds.
            for (int i = 0; i < listKeyGroupWordIQFamilies.Count; i++)
            {
                Debug.WriteLine(listKeyGroupWordIQFamilies[i]);
            }

            for (int i = 0; i < listValueGroupWordIQNoIdentical.Count; i++)
            {
                Debug.WriteLine(listValueGroupWordIQNoIdentical[i]);
            }

            for (int i = 0; i < listKeyGroupWordIQFamilies.Count; i++)
            {
                List<GroupWordsIQ> listFamilyGroup = new List<GroupWordsIQ>();
                GroupWordsIQ groupWordIQToProcess = listKeyGroupWordIQFamilies[i];

                // A seed already pulled into an earlier family is skipped, so no text belongs to
                // two families.
                if (!hashtableProcessed.ContainsKey(groupWordIQToProcess))
                {
                    hashtableProcessed.Add(groupWordIQToProcess, groupWordIQToProcess);
                    // Direct members are found first; the recursive overload then looks for
                    // members of those members, growing the same list.
                    if (ProcessListForFamilies(groupWordIQToProcess, hashtableProcessed, listFamilyGroup, listValueGroupWordIQNoIdentical, hashtableAutomaticExtension, intConsistentMinimumWordWeight, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity, dispatcher, 0))
                    {
                        #region Process per word matched from (single group) strict list - Filter results - Addition
                        GetCoreFamilies(listFamilyGroup, listValueGroupWordIQNoIdentical, hashtableProcessed, intConsistentMinimumWordWeight, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity, hashtableAutomaticExtension, dispatcher, 1);
                        #endregion
                    }

                    string stringKey = groupWordIQToProcess.TextAll;
                    if (!dictionaryResult.ContainsKey(stringKey))
                        dictionaryResult.Add(stringKey, new Dictionary<string, Dictionary<GroupWordsIQ, string>>());
                    // Seeds have distinct texts, so each seed's entry is new and starts with the
                    // seed's own occurrences.
                    dictionaryResult[stringKey].Add(stringKey, dictionaryBase[stringKey]);

                    for (int j = 0; j < listFamilyGroup.Count; j++)
                    {
                        GroupWordsIQ groupWordIQPartialText = listFamilyGroup[j];
                        string partialStringText = groupWordIQPartialText.TextAll;
                        // Each member text maps to its own occurrence map from dictionaryBase; a
                        // text seen again is overwritten with the same map.
                        if (!dictionaryResult[stringKey].ContainsKey(partialStringText))
                            dictionaryResult[stringKey].Add(partialStringText, dictionaryBase[partialStringText]);
                        else
                            dictionaryResult[stringKey][partialStringText] = dictionaryBase[partialStringText];
                    }
                }
            }
            #endregion
            return dictionaryResult;
        }

        private void GetCoreFamilies(List<GroupWordsIQ> listFamilyGroup, List<GroupWordsIQ> listBase, Hashtable hashtableProcessed, int intConsistentMinimumWordWeight, int intInconsistentMatchingSensitivity, int intInconsistentFillerSensitivity, Hashtable hashtableAutomaticExtension, Dispatcher dispatcher, int intIntoDeep)
        {
            // Walks the family list from its end. Members appended during the walk are reached by
            // the recursive call, which walks again from the new end.
            for (int i = listFamilyGroup.Count - 1; i >= 0; i--)
            {
                GroupWordsIQ groupWordIQToProcess = listFamilyGroup[i];

                // The Hashtable indexer returns null both for a missing key and for a member
                // stored with a null value, so each newly added member is expanded once and then
                // marked with itself.
                if (hashtableProcessed[groupWordIQToProcess] == null)
                {
                    hashtableProcessed[groupWordIQToProcess] = groupWordIQToProcess;

                    if (ProcessListForFamilies(groupWordIQToProcess, hashtableProcessed, listFamilyGroup, listBase, hashtableAutomaticExtension, intConsistentMinimumWordWeight, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity, dispatcher, intIntoDeep))
                    {
                        #region Process per word matched from (single group) strict list - Filter results - Addition
                        // intIntoDeep only widens the debug log indent at each level.
                        GetCoreFamilies(listFamilyGroup, listBase, hashtableProcessed, intConsistentMinimumWordWeight, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity, hashtableAutomaticExtension, dispatcher, intIntoDeep + 1);
                        #endregion
                    }
                }
            }
        }

        private bool ProcessListForFamilies(GroupWordsIQ groupWordIQToProcess, Hashtable hashtableProcessed, List<GroupWordsIQ> listFamilyGroup, List<GroupWordsIQ> listBase, Hashtable hashtableAutomaticExtension, int intConsistentMinimumWordWeight, int intInconsistentMatchingSensitivity, int intInconsistentFillerSensitivity, Dispatcher dispatcher, int intIntoDeep)
        {
            bool boolAvailableListFamilyGroup = false;

            string preffixChar = String.Empty.PadRight(intIntoDeep * 4); // Decorative log preffix

            float singleGroupWordIQToProcessWeightContent = groupWordIQToProcess.WeightContent;

            // Only candidates between half and double the processed group's weight are compared; a
            // group of weight 40 is compared with candidates of weight 20 to 80.
            var bases =
                from x in listBase
                where (x.WeightContent >= singleGroupWordIQToProcessWeightContent / 2) && (x.WeightContent <= singleGroupWordIQToProcessWeightContent * 2)
                select x;
            List<GroupWordsIQ> listGroupIQBase = bases.ToList<GroupWordsIQ>();

            for (int j = 0; j < listGroupIQBase.Count; j++)
            {
                GroupWordsIQ groupWordIQBase = listGroupIQBase[j];

                float singleGroupWordIQBaseWeightContent = groupWordIQBase.WeightContent;

                StringBuilder strb = new StringBuilder();
                bool evaluate = true;
                bool block = false;
                strb.Append("{0}    ({1})");
                strb.Append(String.Format(" W({0}) P({1}) {2}", singleGroupWordIQBaseWeightContent, groupWordIQBase.FirstWord.Position.Id, groupWordIQBase.TextAll));

                if (!hashtableProcessed.ContainsKey(groupWordIQBase))
                {
                    // When the processed group weighs under half the candidate, block ends the
                    // scan of all remaining candidates, not just this one.
                    if (singleGroupWordIQToProcessWeightContent < singleGroupWordIQBaseWeightContent)
                        if ((singleGroupWordIQToProcessWeightContent / singleGroupWordIQBaseWeightContent) < 0.5)
                        {
                            strb.Append(string.Format(" => {0}/{1} < 0.5", singleGroupWordIQToProcessWeightContent, singleGroupWordIQBaseWeightContent));
                            evaluate = false;
                            block = true;
                        }
                    // A processed group more than twice the candidate's weight skips only this
                    // candidate.
                    if (singleGroupWordIQToProcessWeightContent > singleGroupWordIQBaseWeightContent)
                        if ((singleGroupWordIQToProcessWeightContent / singleGroupWordIQBaseWeightContent) > 2)
                        {
                            strb.Append(string.Format(" => {0}/{1} > 2", singleGroupWordIQToProcessWeightContent, singleGroupWordIQBaseWeightContent));
                            evaluate = false;
                        }
                    if (evaluate == true)
                    {
                        // The comparison result is disposed when the using block ends, so only
                        // whether Core is null is used, never the core run itself.
                        using (CoreCompareResult coreCompareResult = GetCore(groupWordIQToProcess, groupWordIQBase, hashtableAutomaticExtension, dispatcher, intConsistentMinimumWordWeight, intInconsistentMatchingSensitivity, intInconsistentFillerSensitivity))
                        {
                            GroupWordsIQ groupWordIQCore = coreCompareResult.Core;
                            if (groupWordIQCore != null)
                            {
                                boolAvailableListFamilyGroup = true;
                                // Appending to listFamilyGroup is what lets the recursive
                                // GetCoreFamilies reach this candidate's own neighbours.
                                listFamilyGroup.Add(groupWordIQBase);
                                // Marking the group as processed here stops it from joining
                                // another family later. The null value tells the recursive
                                // GetCoreFamilies call the group is not yet expanded, and it is
                                // expanded only once.
                                hashtableProcessed.Add(groupWordIQBase, null);
                            }
                            else
                            {
                                strb.Append(" => groupWordIQCore == null");
                                evaluate = false;
                            }
                        }
                    }
                }
                else
                {
                    strb.Append(" => Already Processed");
                    evaluate = false;
                }
                // Rejected candidates are logged together with the reason text gathered in strb.
                if (block) //Another way to break from prior nested optmizing the computator.
                    break;
                else if (!evaluate)
                    Debug.WriteLine(String.Format("{0}XXXX=> {1}\n", preffixChar, strb.ToString()));
            }
            return boolAvailableListFamilyGroup;
        }

        /// <summary>
        /// Holds the run lists that GetCore builds for one base group and one matched group, and
        /// decides through Core whether the two share a core. Dispose disposes every run in the
        /// three lists but neither of the two groups.
        /// </summary>
        public class CoreCompareResult : IDisposable
        {
            private List<GroupWordsIQ> _listGroupIQMissingBase;

            public List<GroupWordsIQ> ListGroupdIQMissingBase
            {
                get { return _listGroupIQMissingBase; }
                set { _listGroupIQMissingBase = value; }
            }

            private List<GroupWordsIQ> _listGroupIQMissingCandidate;

            public List<GroupWordsIQ> ListGroupIQMissingCandidate
            {
                get { return _listGroupIQMissingCandidate; }
                set { _listGroupIQMissingCandidate = value; }
            }

            private List<GroupWordsIQ> _listGroupIQHits;

            public List<GroupWordsIQ> ListGroupIQHits
            {
                get { return _listGroupIQHits; }
                set { _listGroupIQHits = value; }
            }
            private GroupWordsIQ _groupWordIQBase;
            private GroupWordsIQ _groupWordsIQMatched;
            /// <summary>
            /// Threshold values taken from the run settings; each hit run's weight must be strictly
            /// above the minimum weight.
            /// </summary>
            private int _intConsistentMinimumWordWeight;
            private readonly int _intInconsistentMatchingSensitivity;
            private readonly int _intInconsistentFillerSensitivity;

            public CoreCompareResult(GroupWordsIQ groupWordIQBase, GroupWordsIQ groupWordsIQMatched, List<GroupWordsIQ> listGroupIQMissingBase, List<GroupWordsIQ> listGroupIQMissingCandidate, List<GroupWordsIQ> listGroupIQHits, int intConsistentMinimumWordWeight, int intInconsistentMatchingSensitivity, int intInconsistentFillerSensitivity)
            {
                _listGroupIQMissingBase = listGroupIQMissingBase;
                _listGroupIQMissingCandidate = listGroupIQMissingCandidate;
                _listGroupIQHits = listGroupIQHits;

                _groupWordIQBase = groupWordIQBase;
                _groupWordsIQMatched = groupWordsIQMatched;
                _intConsistentMinimumWordWeight = intConsistentMinimumWordWeight;
                _intInconsistentMatchingSensitivity = intInconsistentMatchingSensitivity;
                _intInconsistentFillerSensitivity = intInconsistentFillerSensitivity;
            }

            /// <summary>
            /// Get the inconsistent core. Inconsistency is measured by weight overrepresentation.
            /// </summary>
            public GroupWordsIQ Core
            {
                get
                {
                    GroupWordsIQ groupWordIQCore = null;
                    // No hits means the two groups share no normalized word, so there is no core.
                    // With one hit, it must weigh more than the minimum word weight and cover
                    // at least the matching sensitivity of both groups. For example, a hit of
                    // weight 30 against groups of 40 and 50 gives 75% and 60%, which passes when
                    // the sensitivity is 60.
                    if (_listGroupIQHits.Count > 0)
                    {
                        // Percentages are taken first against the base group's weight and then
                        // against the matched group's weight.
                        float singleGroupWordIQIdenticalWeight = _groupWordIQBase.WeightContent;

                        if (_listGroupIQHits.Count == 1)
                        {
                            // Main Core
                            GroupWordsIQ groupWordIQAux = _listGroupIQHits[0];
                            float singleGroupWordIQAuxWeightContent = groupWordIQAux.WeightContent;

                            if (singleGroupWordIQAuxWeightContent > _intConsistentMinimumWordWeight)
                                if (((singleGroupWordIQAuxWeightContent * 100) / singleGroupWordIQIdenticalWeight) >= _intInconsistentMatchingSensitivity)
                                {
                                    float singleGroupWordIQMatchedWeight = _groupWordsIQMatched.WeightContent;
                                    if (((singleGroupWordIQAuxWeightContent * 100) / singleGroupWordIQMatchedWeight) >= _intInconsistentMatchingSensitivity)
                                        groupWordIQCore = groupWordIQAux;
                                }
                        }
                        else
                        // One of core - reference for the family
                        {
                            // With several hits, the first hit that passes the same three tests as
                            // a single hit becomes the core.
                            for (int i = 0; i < _listGroupIQHits.Count; i++)
                            {
                                GroupWordsIQ groupWordIQAux = _listGroupIQHits[i];
                                float singleGroupWordIQAuxWeightContent = groupWordIQAux.WeightContent;
                                if (singleGroupWordIQAuxWeightContent > _intConsistentMinimumWordWeight)
                                    if (((singleGroupWordIQAuxWeightContent * 100) / singleGroupWordIQIdenticalWeight) >= _intInconsistentMatchingSensitivity)
                                    {
                                        float singleGroupWordIQMatchedWeight = _groupWordsIQMatched.WeightContent;
                                        if (((singleGroupWordIQAuxWeightContent * 100) / singleGroupWordIQMatchedWeight) >= _intInconsistentMatchingSensitivity)
                                            groupWordIQCore = groupWordIQAux;
                                    }
                                if (groupWordIQCore != null)
                                    break;
                            }

                            // Mine
                            if (groupWordIQCore == null)
                            {
                                // If no hit passes, the hits are summed, and the matched group
                                // itself becomes the core when the sum lies within the filler
                                // sensitivity of its weight. Hits of 20 and 15 against a matched
                                // weight of 40 give 87.5 percent, which is inside 85 to 115 at a
                                // filler sensitivity of 15.
                                float singleGroupWordIQWeightAccumulation = 0;
                                int i;
                                for (i = 0; i < _listGroupIQHits.Count; i++)
                                {
                                    GroupWordsIQ groupWordIQAux = _listGroupIQHits[i];
                                    singleGroupWordIQWeightAccumulation += groupWordIQAux.WeightContent;
                                }
                                float singleGroupWordIQCandidateWeight = _groupWordsIQMatched.WeightContent;
                                if (((singleGroupWordIQWeightAccumulation * 100) / singleGroupWordIQCandidateWeight) >= 100 - _intInconsistentFillerSensitivity && ((singleGroupWordIQWeightAccumulation * 100) / singleGroupWordIQCandidateWeight) <= 100 + _intInconsistentFillerSensitivity)
                                    groupWordIQCore = _groupWordsIQMatched;
                            }
                        }
                    }
                    else
                        return null;
                    return groupWordIQCore;
                }
            }

            /// <summary>
            /// Core may return one of the hit runs, which this disposes, so Core must be read
            /// before disposal.
            /// </summary>
            public void Dispose()
            {
                Dispose(_listGroupIQMissingBase);
                Dispose(_listGroupIQMissingCandidate);
                Dispose(_listGroupIQHits);
            }

            private void Dispose(List<GroupWordsIQ> groupWordIQs)
            {
                // Runs are disposed from the end of the list, and each slot is nulled before the
                // list is cleared.
                for (int i = groupWordIQs.Count - 1; i >= 0; i--)
                {
                    groupWordIQs[i].Dispose();
                    groupWordIQs[i] = null;
                }
                groupWordIQs.Clear();
            }
        }

        /// <summary>
        /// Conditional("DEBUG") removes every call to this method from builds that do not define
        /// DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private void ProcessingOutputCache(ref StringBuilder sb, StringBuilder sbToAdd)
        {

        }

        /// <summary>
        /// Like the method above, its calls are compiled only when DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void ProcessingOutputCacheSaveToFile(ref StringBuilder sb, string stringDataType, bool boolAppend)
        {

        }

        #endregion
    }
}
