/*
 * Finds where each defined term appears in the paragraphs being processed and records each match
 * on its description, either as an instance or as an "instance off". Process reads shared run-data
 * tables from the data object and passes them to FindTermsDefinitionsInstances, which collects
 * definition descriptions and hands them to FindTermDefinitionsInstances for the search. Each
 * match goes through ProcessForExistingInstances, which checks it against instances already stored
 * in the instances table, keyed by word hash code, and may release older, overlapping instances.
 * Paragraphs that gain an instance are appended to the caller's paragraph list, and the owning
 * document is notified. Definitions left with no words and no text are then removed from their
 * descriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

using Symenex.IQ.Build;
using Symenex.Logging;
using System.Windows.Threading;


namespace Symenex.Filters.PreProcessors
{
    /// <summary>
    /// Pre-processor that turns term definitions into located term instances; it keeps no state of
    /// its own, since every table it changes comes from run data or from the descriptions.
    /// </summary>
    public class LocateTermsInstances : IPreProcessor
    {
        public string Id { get { return this.GetType().Name; } }
        
        #region | IPreProcessor Members |

        /// <summary>
        /// Names the pre-processors this one declares, by type name, so renaming
        /// LocateTermsDefinitions or LocateSection changes these strings.
        /// </summary>
        string[] IPreProcessor.PreProcessors
        {
            get { return new[] { typeof(LocateTermsDefinitions).Name, typeof(LocateSection).Name }; }
        }

        public eRunScope RunScope
        {
            get { return eRunScope.AccumulativeSections; }
        }

        public void Process(DocumentIQ documentIq, List<ParagraphIQ> paragraphsIq, DataObjectIQ dataObjectIq, Dispatcher dispatcher)
        {
            // The instance tables are keyed by WordIQ.GetHashCode() and hold the GroupWordsIQ that
            // claimed that word, so they are shared by every word of one group and across runs.
            Hashtable hashtableDefinitions = dataObjectIq.GetRunDataHashtable("rd_hashtableDefinitions");
            Hashtable hashtableInstances = dataObjectIq.GetRunDataHashtable("rd_hashtableInstances");
            Hashtable hashtableInstancesOff = dataObjectIq.GetRunDataHashtable("rd_hashtableInstancesOff");
            // A direct cast: run data of another type under this key throws InvalidCastException,
            // while a missing entry that comes back as null passes through to PluralizeTermWords.
            Dictionary<string, Hashtable> dictionaryTermDefinitionTexts = (Dictionary<string, Hashtable>)dataObjectIq.GetRunData("rd_dictionaryTermDefinitionTexts");            

            // Only Markers descriptions are fetched here, although the filter in
            // FindTermsDefinitionsInstances also accepts Table and linked Text descriptions if it
            // is given them.
            List<DescriptionIQ> descriptionIQs = dataObjectIq.GetRunDescriptions(eDescriptionType.Markers);
            // The root function name and level are only threaded through for logging in
            // ApplyFiltersBasedOnWordHash.
            FindTermsDefinitionsInstances("PreProcessor LocateTermsInstances", 1, paragraphsIq, descriptionIQs, hashtableDefinitions, hashtableInstances, hashtableInstancesOff, dictionaryTermDefinitionTexts, dispatcher);
        }
        /// <summary>
        /// Flattens the definition descriptions of the qualifying descriptions into one list, so
        /// all terms are searched and sorted together, not one description at a time.
        /// </summary>
        private void FindTermsDefinitionsInstances(string rootFunction, int level, List<ParagraphIQ> paragraphsIQ, List<DescriptionIQ> descriptionsIQ, Hashtable hashtableDefinitions, Hashtable hashtableInstances, Hashtable hashtableInstancesOff, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts, Dispatcher dispatcher)
        {
            int levelNew = level + 1;
            List<DescriptionIQ.DefinitionDescription> listDefinitionDescriptions = new List<DescriptionIQ.DefinitionDescription>();
            for (int iDescriptions = 0; iDescriptions < descriptionsIQ.Count; iDescriptions++)
            {
                // Abort is checked per description; returning here skips the search and the
                // cleanup entirely.
                if (ProcessHelpers.Abort) { return; }
                DescriptionIQ description = descriptionsIQ[iDescriptions];

                // Markers and Table descriptions always qualify; Text descriptions qualify only
                // when Linked is set.
                if (description.DescriptionType == eDescriptionType.Markers || description.DescriptionType == eDescriptionType.Table || (description.DescriptionType == eDescriptionType.Text && description.Linked))
                {
                    listDefinitionDescriptions.AddRange(description.DefinitionsDescriptions);
                }
            }

            FindTermDefinitionsInstances(rootFunction, levelNew, paragraphsIQ, listDefinitionDescriptions, hashtableDefinitions, hashtableInstances, hashtableInstancesOff, dictionaryTermDefinitionTexts, dispatcher);
        }

        /// <summary>
        /// Searches paragraphs for every definition in the list and records the matching word
        /// groups, then cleans empty definitions off the touched descriptions.
        /// </summary>
        private void FindTermDefinitionsInstances(string rootFunction, int level, List<ParagraphIQ> paragraphsIQ, List<DescriptionIQ.DefinitionDescription> listDefinitionDescriptions, Hashtable hashtableDefinitions, Hashtable hashtableInstances, Hashtable hashtableInstancesOff, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts, Dispatcher dispatcher)
        {
            int levelNew = level + 1;
            // With no paragraphs nothing is searched, and CleanDescriptions is not run either.
            if (paragraphsIQ == null || paragraphsIQ.Count == 0) { return; }

            // Sorts the caller's list in place by term text length; the loop below walks it from
            // the last entry back to the first, so the order of recording follows that comparison
            // reversed.
            listDefinitionDescriptions.Sort(DocumentIQ.GetComparisonDefinitionDescriptionTermTextLength());
            for (int iDefinitionDescriptions = listDefinitionDescriptions.Count - 1; iDefinitionDescriptions >= 0; iDefinitionDescriptions--)
            {
                if (ProcessHelpers.Abort) { return; }
                GroupWordsIQ definitionIQ = listDefinitionDescriptions[iDefinitionDescriptions].Definition;
                DescriptionIQ descriptionIQ = listDefinitionDescriptions[iDefinitionDescriptions].Description;
                // Skips definitions with neither words nor text; these are the ones
                // CleanDescriptions later removes.
                if (!((definitionIQ.Words == null || definitionIQ.Words.Count == 0) && definitionIQ.Text.Length == 0))
                {

                    /// Skip Instance definition type
                    if (definitionIQ.Type == eGroupWordsIQType.InstanceDefinition) { continue; }

                    List<ParagraphIQ> paragraphsIQSearch = null;
                    // A Document-scoped definition widens the search to the story paragraphs of
                    // the first paragraph's document that has StoriesParagraphsAll set, instead of
                    // only the given paragraphs.
                    if (definitionIQ.Type == eGroupWordsIQType.Document)
                    {
                        ParagraphIQ paragraphIQSearch = null;
                        for (int iParagraphs = 0; iParagraphs < paragraphsIQ.Count; iParagraphs++)
                        {
                            if (paragraphsIQ[iParagraphs].Document != null && paragraphsIQ[iParagraphs].Document.StoriesParagraphsAll != null)
                            {
                                paragraphIQSearch = paragraphsIQ[iParagraphs];
                                break;
                            }
                        }
                        if (paragraphIQSearch != null)
                        {
                            paragraphsIQSearch = paragraphIQSearch.Document.StoriesParagraphsAll;

                            // Change its type to story so it will be searched only once.
                            definitionIQ.Type = eGroupWordsIQType.Story;
                        }
                        else { return; }
                    }
                    else
                    {
                        paragraphsIQSearch = paragraphsIQ;
                    }
                    // Sorts in place by position; for Document definitions this reorders the
                    // document's own StoriesParagraphsAll list, not a copy.
                    paragraphsIQSearch.Sort(DocumentIQ.GetCompareParagraphsPosition());

                    // Each singularized variant of the term is searched separately; its tokens are
                    // concatenated with no separator into sbT, which is the string each found
                    // group's Text must equal ordinally.
                    List<List<string>> listOfTermDelimitedSentences = DataObjectIQ.PluralizeTermWords(definitionIQ, dictionaryTermDefinitionTexts, Symenex.IQ.Build.Pluralization.PluralizationType.Singularize);
                    for (int iListOfTerms = 0; iListOfTerms < listOfTermDelimitedSentences.Count; iListOfTerms++)
                    {
                        StringBuilder sbT = new StringBuilder();
                        for (int iTermSentence = 0; iTermSentence < listOfTermDelimitedSentences[iListOfTerms].Count; iTermSentence++)
                        {
                            sbT.Append(listOfTermDelimitedSentences[iListOfTerms][iTermSentence]);
                        }

                        // The candidate words pass through three stages: a text filter against the
                        // variant's tokens, then removal driven by the definitions table, then
                        // grouping into contiguous word groups.
                        List<WordIQ> wordsIQFiltered = DocumentIQ.ApplyFilters(paragraphsIQSearch, listOfTermDelimitedSentences[iListOfTerms], eCompareType.Text);
                        wordsIQFiltered = DocumentIQ.ApplyFiltersBasedOnWordHash(rootFunction, levelNew, "LocateTermsInstances", "FindTermDefinitionsInstances", wordsIQFiltered, hashtableDefinitions);
                        List<GroupWordsIQ> listGroupWordsIQ = DocumentIQ.GetGroupWords(wordsIQFiltered, dispatcher);
                        for (int iGroupWordsIQ = 0; iGroupWordsIQ < listGroupWordsIQ.Count; iGroupWordsIQ++)
                        {
                            GroupWordsIQ groupWordsIQ = listGroupWordsIQ[iGroupWordsIQ];
                            string sT2 = groupWordsIQ.Text;
                            // An ordinal match is case-sensitive, so groups that differ from the
                            // term in case take the Uppercase branch or become instance-off
                            // groups.
                            if (String.CompareOrdinal(sbT.ToString(), sT2) == 0)
                            {
                                // The group becomes an instance only when
                                // ProcessForExistingInstances allows it, which can also release
                                // overlapping instances found earlier.
                                if (ProcessForExistingInstances(groupWordsIQ, hashtableInstances))
                                {
                                    GroupWordsIQ groupWordsIQInstance = new GroupWordsIQ(groupWordsIQ.Words, eGroupWordsIQType.Instance, dispatcher);
                                    groupWordsIQInstance.Type = eGroupWordsIQType.Instance;

                                    bool notAdded = false;
                                    bool disposeRequired = false;
                                    // notAdded is not read afterwards; only disposeRequired
                                    // decides whether the new group is kept or disposed.
                                    descriptionIQ.AddDefinitionInstance(definitionIQ, ref notAdded, groupWordsIQInstance, ref disposeRequired);

                                    if (disposeRequired) { groupWordsIQInstance.Dispose(); }
                                    else
                                    {
                                        // The Contains check keeps each paragraph in the caller's
                                        // list at most once, and so raises at most one
                                        // DocInstance/Adding notification per paragraph.
                                        if (!paragraphsIQ.Contains(groupWordsIQInstance.FirstWord.Sentence.Paragraph))
                                        {
                                            paragraphsIQ.Add(groupWordsIQInstance.FirstWord.Sentence.Paragraph);

                                            String strText = "";
                                            eDocumentObject documentObject = eDocumentObject.DocInstance;
                                            eDocumentOperation documentOperation = eDocumentOperation.Adding;
                                            IQEventArgs iqes;
                                            List<string> AdditionalData = new List<string>();
                                            AdditionalData.Add(groupWordsIQInstance.FirstWord.Sentence.Paragraph.Position.Id);
                                            iqes = new IQEventArgs(strText, documentObject, documentOperation, null, AdditionalData);

                                            // The event args are disposed in finally, so they are
                                            // released even when InformationRequest throws.
                                            try { groupWordsIQInstance.FirstWord.Sentence.Paragraph.Document.InformationRequest(iqes); }
                                            finally { iqes.Dispose(); }
                                        }
                                    }
                                }
                            }
                            else if (groupWordsIQ.Words[0].Sentence.Paragraph.Uppercase)
                            {
                                if (ProcessForExistingInstances(groupWordsIQ, hashtableInstances))
                                {
                                    GroupWordsIQ groupWordsIQInstance = new GroupWordsIQ(groupWordsIQ.Words, eGroupWordsIQType.Instance, dispatcher);
                                    groupWordsIQInstance.Type = eGroupWordsIQType.Instance;

                                    bool notAdded = false;
                                    bool disposeRequired = false;
                                    descriptionIQ.AddDefinitionInstance(definitionIQ, ref notAdded, groupWordsIQInstance, ref disposeRequired);

                                    if (disposeRequired) { groupWordsIQInstance.Dispose(); }
                                    else
                                    {
                                        if (!paragraphsIQ.Contains(groupWordsIQInstance.FirstWord.Sentence.Paragraph))
                                        {
                                            paragraphsIQ.Add(groupWordsIQInstance.FirstWord.Sentence.Paragraph);

                                            String strText = "";
                                            eDocumentObject documentObject = eDocumentObject.DocInstance;
                                            eDocumentOperation documentOperation = eDocumentOperation.Adding;
                                            IQEventArgs iqes;
                                            List<string> AdditionalData = new List<string>();
                                            AdditionalData.Add(groupWordsIQInstance.FirstWord.Sentence.Paragraph.Position.Id);
                                            iqes = new IQEventArgs(strText, documentObject, documentOperation, null, AdditionalData);

                                            try { groupWordsIQInstance.FirstWord.Sentence.Paragraph.Document.InformationRequest(iqes); }
                                            finally { iqes.Dispose(); }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Any other group is recorded as "instance off"; it skips the
                                // overlap check and is stored per word, where the first group
                                // stored for a word keeps it.
                                GroupWordsIQ groupWordsIQInstanceOff = new GroupWordsIQ(groupWordsIQ.Words, eGroupWordsIQType.InstanceOff, dispatcher);
                                groupWordsIQInstanceOff.Type = eGroupWordsIQType.InstanceOff;

                                bool notAdded = false;
                                bool disposeRequired = false;
                                descriptionIQ.AddDefinitionInstanceOff(definitionIQ, ref notAdded, groupWordsIQInstanceOff, ref disposeRequired);

                                if (disposeRequired) { groupWordsIQInstanceOff.Dispose(); }
                                else
                                {
                                    for (int iWords2 = 0; iWords2 < groupWordsIQInstanceOff.Words.Count; iWords2++)
                                    {
                                        // Guarded because Hashtable.Add throws on a duplicate key.
                                        if (!hashtableInstancesOff.ContainsKey(groupWordsIQInstanceOff.Words[iWords2].GetHashCode()))
                                        {
                                            hashtableInstancesOff.Add(groupWordsIQInstanceOff.Words[iWords2].GetHashCode(), groupWordsIQInstanceOff);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Runs once after all definitions, including when the loop is left through continue.
            CleanDescriptions(listDefinitionDescriptions);
        }

        /// <summary>
        /// Removes definitions that have neither words nor text from each description touched in
        /// this run, disposing each one first.
        /// </summary>
        private void CleanDescriptions(List<DescriptionIQ.DefinitionDescription> listDefinitionDescriptions)
        {
            // Distinct uses the default equality of DescriptionIQ, so a description referenced by
            // several definitions is cleaned once.
            List<DescriptionIQ> listDescriptionIQs = listDefinitionDescriptions.Select(x => x.Description).Distinct().ToList();
            foreach (DescriptionIQ descriptionIQ in listDescriptionIQs)
            {
                // Iterates backwards so RemoveAt does not shift the unvisited entries; for
                // Definitions [A, empty, B], i=2 keeps B, i=1 removes the empty one, i=0 keeps A.
                for (int i = descriptionIQ.Definitions.Count - 1; i >= 0; i--)
                {
                    // Abort stops the cleanup midway, leaving any remaining empty definitions in
                    // place.
                    if (ProcessHelpers.Abort) { return; }
                    GroupWordsIQ groupWordsIQ = descriptionIQ.Definitions[i];
                    if (groupWordsIQ.Words == null || groupWordsIQ.Words.Count == 0)
                    {
                        if (groupWordsIQ.Text.Length == 0)
                        {
                            groupWordsIQ.Dispose();
                            descriptionIQ.Definitions.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a candidate group may become an instance, given the instances already
        /// stored in hashtableInstances; it returns false for an empty group or when the existing
        /// instances win, and otherwise may release them and register the candidate's words.
        /// </summary>
        private bool ProcessForExistingInstances(GroupWordsIQ groupWordsIQ, Hashtable hashtableInstances)
        {
            bool doAdd = true;
            // Used as a set: it collects each distinct stored instance that claims at least one of
            // the candidate's words.
            Dictionary<GroupWordsIQ, GroupWordsIQ> dictionaryGroupWordIQInstances = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
            if (groupWordsIQ.Words != null && groupWordsIQ.Words.Count > 0)
            {
                for (int iWords = 0; iWords < groupWordsIQ.Words.Count; iWords++)
                {
                    if (hashtableInstances.ContainsKey(groupWordsIQ.Words[iWords].GetHashCode()))
                    {
                        GroupWordsIQ groupWordsIQInstance = (GroupWordsIQ)hashtableInstances[groupWordsIQ.Words[iWords].GetHashCode()];
                        if (!dictionaryGroupWordIQInstances.ContainsKey(groupWordsIQInstance))
                        {
                            dictionaryGroupWordIQInstances.Add(groupWordsIQInstance, groupWordsIQInstance);
                        }
                    }
                }

                bool addGroupWordsIQ = true;
                if (dictionaryGroupWordIQInstances.Count > 0)
                {
                    List<GroupWordsIQ> listGroupWordsIQInstances = dictionaryGroupWordIQInstances.Values.ToList();
                    // After the position sort, the first instance's start and the last instance's
                    // end give the full span the existing instances cover, and the candidate is
                    // compared against that span.
                    listGroupWordsIQInstances.Sort(DocumentIQ.GetComparisonGroupPosition());

                    GroupWordsIQ.eGroupWordIntersection intersectionType = GroupWordsIQ.GetGroupWordIntersection(groupWordsIQ.PositionStart, groupWordsIQ.PositionEnd, listGroupWordsIQInstances[0].PositionStart, listGroupWordsIQInstances[listGroupWordsIQInstances.Count - 1].PositionEnd);
                    switch (intersectionType)
                    {
                        // With Inner the candidate's words are not registered, but doAdd stays
                        // true, so the caller still records it as an instance.
                        case GroupWordsIQ.eGroupWordIntersection.Inner:
                            addGroupWordsIQ = false;
                            break;
                        case GroupWordsIQ.eGroupWordIntersection.Exact:
                            addGroupWordsIQ = true;
                            break;
                        // With Outer, a single existing instance wins and the candidate is
                        // rejected; with several, they are compared by total text length.
                        case GroupWordsIQ.eGroupWordIntersection.Outer:
                            {
                                if (listGroupWordsIQInstances.Count == 1)
                                {
                                    addGroupWordsIQ = false;
                                    doAdd = false;
                                }
                                else
                                {
                                    // Example: existing "Bank" (4) and "Account" (7) total 11
                                    // against candidate "Bank Account" (12); 11 is not greater
                                    // than 12, so the existing words are released and the
                                    // candidate is added.
                                    int totalLength = 0;
                                    for (int i = 0; i < listGroupWordsIQInstances.Count; i++)
                                    {
                                        totalLength = totalLength + listGroupWordsIQInstances[i].Text.Length;
                                    }
                                    if (totalLength > groupWordsIQ.Text.Length)
                                    {
                                        addGroupWordsIQ = false;
                                        doAdd = false;
                                    }
                                    else
                                    {
                                        for (int iList = 0; iList < listGroupWordsIQInstances.Count; iList++)
                                        {
                                            for (int iWords = 0; iWords < listGroupWordsIQInstances[iList].Words.Count; iWords++)
                                            {
                                                listGroupWordsIQInstances[iList].Words[iWords].RunReleaseFromResultsTermsInstance();
                                            }
                                        }
                                        addGroupWordsIQ = true;
                                        doAdd = true;
                                    }
                                }
                            }
                            break;
                        // OuterLeft always lets the candidate replace the existing instances, with
                        // no length check.
                        case GroupWordsIQ.eGroupWordIntersection.OuterLeft:
                            {
                                for (int iList = 0; iList < listGroupWordsIQInstances.Count; iList++)
                                {
                                    for (int iWords = 0; iWords < listGroupWordsIQInstances[iList].Words.Count; iWords++)
                                    {
                                        listGroupWordsIQInstances[iList].Words[iWords].RunReleaseFromResultsTermsInstance();
                                    }
                                }
                                addGroupWordsIQ = true;
                                doAdd = true;
                            }
                            break;
                        // OuterRight and OuterLeftAndRight use the same total-length rule as Outer
                        // with several instances, here even when only one instance exists.
                        case GroupWordsIQ.eGroupWordIntersection.OuterRight:
                        case GroupWordsIQ.eGroupWordIntersection.OuterLeftAndRight:
                            {
                                int totalLength = 0;
                                for (int i = 0; i < listGroupWordsIQInstances.Count; i++)
                                {
                                    totalLength = totalLength + listGroupWordsIQInstances[i].Text.Length;
                                }
                                if (totalLength > groupWordsIQ.Text.Length)
                                {
                                    addGroupWordsIQ = false;
                                    doAdd = false;
                                }
                                else
                                {
                                    for (int iList = 0; iList < listGroupWordsIQInstances.Count; iList++)
                                    {
                                        for (int iWords = 0; iWords < listGroupWordsIQInstances[iList].Words.Count; iWords++)
                                        {
                                            listGroupWordsIQInstances[iList].Words[iWords].RunReleaseFromResultsTermsInstance();
                                        }
                                    }
                                    addGroupWordsIQ = true;
                                    doAdd = true;
                                }
                            }
                            break;
                        // With no intersection the flags stay true and the candidate is registered
                        // as usual.
                        case GroupWordsIQ.eGroupWordIntersection.None:
                        default:
                            break;
                    }
                }
                // Only words not yet in the table are registered, so a word already keyed keeps
                // its earlier group; the release calls above act on the words themselves, not on
                // this table.
                if (addGroupWordsIQ)
                {
                    for (int iWords = 0; iWords < groupWordsIQ.Words.Count; iWords++)
                    {
                        WordIQ wordIQ = groupWordsIQ.Words[iWords];
                        if (!hashtableInstances.ContainsKey(wordIQ.GetHashCode()))
                        {
                            hashtableInstances.Add(wordIQ.GetHashCode(), groupWordsIQ);
                            PreProcessorsCommon.LogAddInstance("PreProcessor LocateTermsInstances", 0, wordIQ, "ProcessForExistingInstances", "LocateTermsInstances", "FindTermDefinitionsInstances");
                        }
                    }
                }
            }
            else { doAdd = false; }

            return doAdd;

        }

        #endregion

    }
}
