/*
 * Finds postal addresses in a document whose words are linked through PreviousWord and NextWord.
 * The US path starts at ApplySidedFiltersAddressUS, which turns each term into a candidate group
 * and looks for a US zip or state next to it. It then walks back from the state to a number,
 * applies several rejection rules, validates the group with IsValidAddress_US, and files it under
 * its trigger category. The helpers share one list of extend candidates, which collects words met
 * during a search before they are copied into the group. FindPostalCode_UK and FindCountry_UK
 * match a UK postal code as an outward/inward word pair and a UK country name through a hashtable.
 */
namespace Symenex.Filters.PreProcessors
{
    using System;
    using System.Linq;
    using System.Data;
    using System.Runtime;
    using System.Text;
    using System.Collections;
    using System.Collections.Generic;
    using Symenex.IQ.Build;

    public partial class TermsUsedNotDefined : IPreProcessor
    {
        #region US Address
        /// <summary>
        /// Use algorithm to find postal code in UK address
        /// </summary>
        private static WordIQ FindPostalCode_UK(string rootFunction, int level, WordIQ slideStartPoint, GroupWordsIQ groupWordAddressCandidate, bool boolFollow, string filter, string callingFunction)
        {
            WordIQ wordIQReturn = null;
            List<WordIQ> listWordIQAddress = new List<WordIQ>();
            int intTries = 0;
            int nextLevel = level + 1;
            // boolFollow sets the direction. Forward treats the next word as the outward part
            // followed by a space and the inward part. Backward treats the previous word as the
            // inward part, with the outward part two words before it.
            if (boolFollow) //if attemping to follow line
            {
                // The same list is handed to SlideToWord and later copied into the group, so
                // whatever it holds at that point becomes part of the address.
                WordIQ wordIQCandidate = DocumentIQ.SlideToWord(slideStartPoint, listWordIQAddress, eWordType.WORD, 1, true);      //Move to next word

                // With intTries starting at 0 and the limit 1, the body runs at most once. A slide
                // in the else branch only moves the candidate; it does not test it again.
                while (wordIQReturn == null && intTries < 1) //single try on following lines
                {
                    if (wordIQCandidate != null)                                    //Make sure current word exists
                    {
                        // The checks short-circuit from left to right. Each existence check guards
                        // the NextWord dereference after it, so for words W0, space, W2, W0 must
                        // pass the outward test before NextWord.NextWord is read.
                        if (ZIP_UK_Outward(rootFunction, nextLevel, wordIQCandidate, filter, "FindPostalCode_UK") &&
                            WordIQ.NextWordExists(rootFunction, nextLevel, wordIQCandidate, filter, "FindPostalCode_UK") &&
                            WordIQ.NextWordTypeASpace(rootFunction, nextLevel, wordIQCandidate, filter, "FindPostalCode_UK") &&  //Move onto next word and make sure it is a space
                            WordIQ.NextNextWordExists(rootFunction, nextLevel, wordIQCandidate, filter, "FindPostalCode_UK") &&  //Move onto word just after that
                            ZIP_UK_Inward(rootFunction, nextLevel, wordIQCandidate.NextWord.NextWord, filter, "FindPostalCode_UK")) //and make sure word just after that has the INWARD UK postal characteristics
                        {
                            // We found UK postal code:!
                            listWordIQAddress.Add(wordIQCandidate.NextWord);               //Add to list
                            // Only the space and the inward word go into the list. The outward
                            // candidate itself is not added here but is returned as the result.
                            listWordIQAddress.Add(wordIQCandidate.NextWord.NextWord);             //Add to list

                            // Words are appended in list order, so they follow whatever the group
                            // already held.
                            for (int i = 0; i < listWordIQAddress.Count; i++)        //Add to group
                            {
                                groupWordAddressCandidate.AddWord(listWordIQAddress[i]);
                            }

                            // The forward branch returns the outward word itself, while the
                            // backward branch returns the group's first word.
                            wordIQReturn = wordIQCandidate;  // RESULT
                        }
                        else
                        {
                            // Slide so we can check some more
                            wordIQCandidate = DocumentIQ.SlideToWord(wordIQCandidate, listWordIQAddress, eWordType.WORD, 1, true);   //Go to next word
                        }
                    }
                    intTries++;
                }
            }
            else //if attemping to map preceding lines
            {
                // Same lookup, run backwards from the start point.
                WordIQ wordIQCandidate = DocumentIQ.SlideToWord(slideStartPoint, listWordIQAddress, eWordType.WORD, 1, false);     //Move to previous word
                while (wordIQReturn == null && intTries < 1) //single try on preceeding lines 
                {
                    if (wordIQCandidate != null)                                    //Make sure current word exists
                    {                    
                        // Mirror of the forward chain: the candidate must be the inward part, its
                        // previous word a space, and the word two back the outward part. The
                        // existence checks guard the PreviousWord.PreviousWord access.
                        if (WordIQ.PreviousWordExists(rootFunction, nextLevel, wordIQCandidate, filter, "FindPostalCode_UK") &&
                            WordIQ.PreviousWordTypeASpace(rootFunction, nextLevel, wordIQCandidate, filter, "FindPostalCode_UK") &&
                            WordIQ.PreviousPreviousWordExists(rootFunction, nextLevel, wordIQCandidate, filter, "FindPostalCode_UK") &&
                            ZIP_UK_Outward(rootFunction, nextLevel, wordIQCandidate.PreviousWord.PreviousWord, filter, "FindPostalCode_UK") &&
                            ZIP_UK_Inward(rootFunction, nextLevel, wordIQCandidate, filter, "FindPostalCode_UK"))
                        {
                            // We found UK postal code!
                            listWordIQAddress.Insert(0, wordIQCandidate.PreviousWord);             //Add to list
                            // Each Insert at 0 goes in front of the last one, so the list ends up
                            // ordered outward, space, then anything it already held.
                            listWordIQAddress.Insert(0, wordIQCandidate.PreviousWord.PreviousWord);   //Add to list
                            
                            // Walking the list from its end and inserting each item at index 0
                            // keeps the list's order at the front of the group. For example, list
                            // [O, S] puts S in first, then O, giving group [O, S, ...].
                            for (int i = listWordIQAddress.Count - 1; i >= 0; i--)
                            {
                                groupWordAddressCandidate.InsertWord(listWordIQAddress[i], 0);  //Add to group
                            }                           

                            // The backward branch returns the group's first word rather than the
                            // candidate.
                            wordIQReturn = groupWordAddressCandidate.FirstWord;  //RESULT
                        }
                        else
                        {
                            // Slide so we can check some more
                            wordIQCandidate = DocumentIQ.SlideToWord(wordIQCandidate, listWordIQAddress, eWordType.WORD, 1, false);  //Go to previous word
                        }
                    }
                    intTries++;
                }            
            }           

            // The result is logged under the filter name ApplySidedFiltersAddressUK whether or not
            // a code was found; null means no match.
            bool boolStatus = !ReferenceEquals(wordIQReturn, null);
            WordIQ.LogStatus(rootFunction, level, groupWordAddressCandidate, wordIQReturn, "FindPostalCode_UK", boolStatus, "ApplySidedFiltersAddressUK", callingFunction);
            return wordIQReturn;
        }
        /// <summary>
        /// Use algorithm to find country in UK address
        /// </summary>
        private static WordIQ FindCountry_UK(string rootFunction, int level, WordIQ startPoint, Hashtable hashtableCountry, ref GroupWordsIQ groupWordAddressCandidate, System.Windows.Threading.Dispatcher dispatcher, string callingFunction)
        {
            WordIQ wordIQReturn = null;
            List<WordIQ> listWordIQAddress = new List<WordIQ>();
            int intTries = 0;            
            // A null start point skips both searches, so only the failure is logged and null is
            // returned.
            WordIQ wordIQCandidate = startPoint;
            StringBuilder stringBuilder;
            if (wordIQCandidate != null)                                        //Make sure current word exists
            {
                // The lookup key starts as the candidate's normalized text and can grow leftwards
                // on the second try.
                stringBuilder = new StringBuilder(wordIQCandidate.TextNormalized);
                // There are at most two lookups. The first uses the word alone; the second uses
                // the word with the preceding space and word prepended. For example, "Kingdom"
                // becomes "United" + the space's normalized text + "Kingdom".
                while (ReferenceEquals(wordIQReturn, null) && intTries <= 1)     //try up to 2 times
                {
                    if (hashtableCountry.ContainsKey(stringBuilder.ToString()))
                    {
                        // Only the space and the preceding word can be in this list, added in that
                        // order. Inserting each at index 0 therefore leaves the group starting
                        // word, space, and then its earlier contents.
                        for (int i = 0; i < listWordIQAddress.Count; i++)        //Add to group
                        {
                            groupWordAddressCandidate.InsertWord(listWordIQAddress[i], 0);
                        }                        
                        wordIQReturn = groupWordAddressCandidate.FirstWord;  // RESULT
                    }
                    else
                    {
                        // When there is no preceding space plus word, the key stays the same, and
                        // the second try repeats the same lookup.
                        if (wordIQCandidate.PreviousWord != null && wordIQCandidate.PreviousWord.WordType == eWordType.SPACE && wordIQCandidate.PreviousWord.PreviousWord != null && wordIQCandidate.PreviousWord.PreviousWord.WordType == eWordType.WORD)
                        {
                            //A country name may consist of two words separated by a space.
                            //Hence the preceding space and word are prepended and checked together, e.g. for split words such as Grampian.
                            stringBuilder.Insert(0, wordIQCandidate.PreviousWord.TextNormalized);
                            listWordIQAddress.Add(wordIQCandidate.PreviousWord);   // second word of split word
                            stringBuilder.Insert(0, wordIQCandidate.PreviousWord.PreviousWord.TextNormalized);
                            listWordIQAddress.Add(wordIQCandidate.PreviousWord.PreviousWord);    //first word of split word
                        }
                    }
                    intTries++;
                }
                // Fallback when neither lookup matched: test up to three following words one at a
                // time, each on its own normalized text.
                if (wordIQReturn == null) 
                {
                    intTries = 0;
                    // A fresh empty list is passed on each slide, so words skipped on the way are
                    // not kept.
                    wordIQCandidate = DocumentIQ.SlideToWord(wordIQCandidate, new List<WordIQ>(), eWordType.WORD, 1, true);  //Go to next word
                    while(wordIQReturn == null && (intTries < 3 && wordIQCandidate != null))
                    {
                        if(hashtableCountry.ContainsKey(wordIQCandidate.TextNormalized))
                        {
                            // The caller's group, passed by ref, is replaced by a new group
                            // holding only the matched country word. Words the caller had gathered
                            // are no longer in the group it sees.
                            groupWordAddressCandidate = new GroupWordsIQ(wordIQCandidate, eGroupWordsIQType.ADDRESS, dispatcher);
                            wordIQReturn = groupWordAddressCandidate.FirstWord;  // RESULT
                        }
                        else
                        {
                            // Slide so we can check some more
                            wordIQCandidate = DocumentIQ.SlideToWord(wordIQCandidate, new List<WordIQ>(), eWordType.WORD, 1, true);   //Go to next word
                        }
                        intTries++;
                    }
                }
            }            

            // A null result means neither the backward two-word lookup nor the three-word forward
            // scan matched.
            bool boolStatus = !ReferenceEquals(wordIQReturn, null);
            WordIQ.LogStatus(rootFunction, level, groupWordAddressCandidate, wordIQReturn, "FindCountry_UK", boolStatus, "ApplySidedFiltersAddressUK", callingFunction);

            return wordIQReturn;
        }

        #region Main Methods of addresses with US sided filter
        /// <summary>
        /// Main method for addresses with US sided filter
        /// </summary>
        private static void ApplySidedFiltersAddressUS(string rootFunction, int level, List<WordIQ> terms, SortedList<string, List<GroupWordsIQ>> termsByCategory, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryTriggers, System.Windows.Threading.Dispatcher dispatcher, Hashtable hashtableProcessed)
        {
            // We are going to locate an US address within the document
            int nextLevel = level + 1;

            // The address parts for this sided filter are held under the Address Ext Category                
            Hashtable addressParts = null;
            // Street-part words come from the "US Addresses Ext" collection. addressParts stays
            // null if that key or its Address entry is missing, or if the entry is not a
            // Hashtable. It is passed on to FindStreetNumber and IsValidAddress_US.
            if (dictionaryTriggers.ContainsKey("US Addresses Ext"))
            {
                if (dictionaryTriggers["US Addresses Ext"].ContainsKey(eSideFilterTriggersCollectionType.Address))
                {
                    addressParts = dictionaryTriggers["US Addresses Ext"][eSideFilterTriggersCollectionType.Address] as Hashtable;
                }
            }

            // Terms are walked from last to first. The index is passed by ref to the removal call
            // below, so that call can adjust i after taking address words out of terms.
            for (int i = terms.Count - 1; i >= 0; i--)    // We start looking at the end
            {
                // Group to identify an address
                GroupWordsIQ groupWordAddressCandidate = new GroupWordsIQ(terms[i], eGroupWordsIQType.ADDRESS, dispatcher);
                // Stays true unless the group is accepted and filed, and decides whether the group
                // is disposed at the end of the iteration.
                bool processWordAsNonAddressTerm = true;   //if this word is finally specified as address it will be removed from terms and not be processed as term.

                Common.LogWord(rootFunction, level, terms[i], "ApplySidedFiltersAddressUS", "##StartingProcess##_Address_candidate");

                // To track position for zip, state and then address. Bottom to top
                // Typically address -> state -> zip
                string stringTag = string.Empty;
                List<WordIQ> listWordIQExtendCandidates;
                // Each other trigger collection is tried in turn as the category. The first one
                // that produces a filed address, or a validation failure, ends the loop through
                // break.
                foreach (var dictionaryCollection in dictionaryTriggers.Where(pair => pair.Key != "US Addresses Ext"))   // Iterate through dictionaryTriggers except for US Addresses Ext
                {
                    if (dictionaryCollection.Value.ContainsKey(eSideFilterTriggersCollectionType.Address))
                    {

                        Hashtable triggersAddress = dictionaryCollection.Value[eSideFilterTriggersCollectionType.Address] as Hashtable;

                        // Collections without a non-empty Address hashtable are skipped, leaving
                        // the term's group untouched.
                        if (triggersAddress != null && triggersAddress.Count > 0)
                        {
                            WordIQ wordIQZipCandidate = null;
                            WordIQ wordIQStateCandidate = null;
                            listWordIQExtendCandidates = new List<WordIQ>();
                            // The zip is looked for first inside the group, then among up to four
                            // words after the group's last word. The words passed on the way are
                            // gathered into the extend list.
                            wordIQZipCandidate = FindZipCandidateFromGroupAddress(rootFunction, nextLevel, groupWordAddressCandidate, "ApplySidedFiltersAddressUS");

                            if (wordIQZipCandidate == null)
                            {
                                wordIQZipCandidate = FindZipCandidateFromWordsAfterLastWordOfGroupAddress(rootFunction, nextLevel, groupWordAddressCandidate, listWordIQExtendCandidates, "ApplySidedFiltersAddressUS");
                            }

                            bool boolFoundUSStateInsideGroupAddress = false;
                            // A state is searched for inside the group only when no zip was found.
                            // That search clears the extend list first, so words gathered during
                            // the zip scan are dropped.
                            if (ReferenceEquals(wordIQZipCandidate, null))
                            {
                                wordIQStateCandidate = FindStateCandidateFromGroupAddress(rootFunction, nextLevel, listWordIQExtendCandidates, groupWordAddressCandidate, triggersAddress, "ApplySidedFiltersAddressUS");
                                boolFoundUSStateInsideGroupAddress = wordIQStateCandidate != null;
                            }

                            // We know for a fact there is a zip or a state
                            if (wordIQZipCandidate != null || boolFoundUSStateInsideGroupAddress == true)
                            {
                                // When a zip exists, the state candidate is the nearest word
                                // before the zip.
                                if (!boolFoundUSStateInsideGroupAddress)
                                {
                                    List<WordIQ> wordIQskip = new List<WordIQ>();
                                    wordIQStateCandidate = DocumentIQ.SlideToWord(wordIQZipCandidate, wordIQskip, eWordType.WORD, 1, false);
                                }

                                if (wordIQStateCandidate != null)
                                {
                                    // Short-circuits when the state was already matched inside the
                                    // group, since the extend list already holds its words.
                                    // Otherwise FindUSState prepends the matched state words to
                                    // the list.
                                    bool boolUsStateFound = boolFoundUSStateInsideGroupAddress || FindUSState(rootFunction, nextLevel, triggersAddress, wordIQStateCandidate, listWordIQExtendCandidates, "ApplySidedFiltersAddressUS");

                                    if (boolUsStateFound)
                                    {
                                        // The group takes in the state words and any words
                                        // gathered after it. The insertions come out reversed, so
                                        // the sort by document position that follows restores the
                                        // order.
                                        UpdateGroupWithExtendedCandidates(rootFunction, "ApplySidedFiltersAddressUS", nextLevel, listWordIQExtendCandidates, groupWordAddressCandidate);

                                        // Sort this extended candidate!
                                        groupWordAddressCandidate.Words.Sort(DocumentIQ.GetComparisonWordPosition());
                                        // Setting the tag marks this collection as a match. Each
                                        // later rejection resets it to empty so the checks at the
                                        // end of the loop see a failure.
                                        stringTag = dictionaryCollection.Key;

                                        // The list is cleared and reused to collect the words
                                        // passed while sliding back from the state to the nearest
                                        // number.
                                        listWordIQExtendCandidates.Clear();
                                        WordIQ wordIQCandidate = DocumentIQ.SlideToNumber(wordIQStateCandidate, listWordIQExtendCandidates, 1, false);
                                        // With no number before the state there is no street
                                        // number, so the candidate is reset to the bare term and
                                        // the next collection is tried.
                                        if (wordIQCandidate == null)
                                        {
                                            LogSkipMessageForAddress(rootFunction, level, "ApplySidedFiltersAddressUS", "ApplySidedFiltersAddressUS", terms[i]);
                                            stringTag = string.Empty;
                                            groupWordAddressCandidate.Dispose();
                                            groupWordAddressCandidate = new GroupWordsIQ(terms[i], eGroupWordsIQType.ADDRESS, dispatcher);
                                            continue;
                                        }

                                        // Collected words containing "in" followed by a word other
                                        // than "the" reject the candidate for this collection.
                                        if (IsSkipUSAddressWithWordIn(rootFunction, listWordIQExtendCandidates, nextLevel) == true)
                                        {
                                            stringTag = string.Empty;
                                            groupWordAddressCandidate.Dispose();
                                            groupWordAddressCandidate = new GroupWordsIQ(terms[i], eGroupWordsIQType.ADDRESS, dispatcher);
                                            continue;
                                        }

                                        // FindStreetNumber receives the number word, the state,
                                        // the street parts and the shared list.
                                        FindStreetNumber(rootFunction, nextLevel, wordIQCandidate, wordIQStateCandidate, addressParts, listWordIQExtendCandidates, "ApplySidedFiltersAddressUS");

                                        // Rejects when there is no zip and the collected words
                                        // hold exactly one capitalized, mixed-case or uppercase
                                        // word and exactly one numeric word.
                                        if (ThereAreMoreThanOneNumericWordInAddress(rootFunction, nextLevel, wordIQStateCandidate, wordIQZipCandidate, listWordIQExtendCandidates, "ApplySidedFiltersAddressUS", "ApplySidedFiltersAddressUS"))
                                        {
                                            LogSkipMessageForAddress(rootFunction, level, "ApplySidedFiltersAddressUS", "ApplySidedFiltersAddressUS", terms[i]);
                                            stringTag = string.Empty;
                                            groupWordAddressCandidate.Dispose();
                                            groupWordAddressCandidate = new GroupWordsIQ(terms[i], eGroupWordsIQType.ADDRESS, dispatcher);
                                            continue;
                                        }

                                        // Words collected between the number and the state are
                                        // added only when their count does not exceed
                                        // MAX_ADDRESS_WIDTH. Otherwise the group keeps only the
                                        // state side.
                                        UpdateAddressWithExtendedCandidatesIfLessThanMaxAddressWidth(rootFunction, "ApplySidedFiltersAddressUS", nextLevel, listWordIQExtendCandidates, groupWordAddressCandidate, "ApplySidedFiltersAddressUS");
                                    }

                                    // The tag is non-empty only when the state was found and every
                                    // rejection check above passed.
                                    if (!string.IsNullOrEmpty(stringTag) == true)
                                    {
                                        // Now it's a valid address based on rules, add to termsByCategory to output
                                        if (IsValidAddress_US(rootFunction, nextLevel, groupWordAddressCandidate, triggersAddress, addressParts, "ApplySidedFiltersAddressUS", "ApplySidedFiltersAddressUS"))
                                        {
                                            // Filing adds any preceding P.O. Box words first.
                                            // Removal then takes the group's words out of terms so
                                            // they are not handled again as plain terms.
                                            UpdateAddressAndAddToTermsByCategory(rootFunction, "ApplySidedFiltersAddressUS", level, termsByCategory, stringTag, groupWordAddressCandidate);
                                            RemoveCategoryCandidateWordsFromTermsAndAddToProcessed(rootFunction, "ApplySidedFiltersAddressUS", level, terms, hashtableProcessed, ref i, groupWordAddressCandidate, "ApplySidedFiltersAddressUS");
                                            processWordAsNonAddressTerm = false;
                                        }
                                        else if (!string.IsNullOrEmpty(stringTag))
                                        {
                                            // A candidate that fails validation stops the search
                                            // for this term. The remaining collections are not
                                            // tried.
                                            LogSkipMessageForAddress(rootFunction, level, "ApplySidedFiltersAddressUS", "ApplySidedFiltersAddressUS", terms[i]);
                                            break;
                                        }
                                    }
                                }

                                // After a successful filing the loop over collections ends, so an
                                // address is filed under only one category.
                                if (string.IsNullOrEmpty(stringTag) == false)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Neither a zip nor a state was found for this collection, so the
                                // skip is logged and the next collection is tried.
                                LogSkipMessageForAddress(rootFunction, level, "ApplySidedFiltersAddressUS", "ApplySidedFiltersAddressUS", terms[i]);
                            }
                        }
                    }
                }
                // Only groups that were filed survive. Every other group is disposed before the
                // next term.
                if (processWordAsNonAddressTerm)
                {
                    groupWordAddressCandidate.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true when any collected word is "in" followed by a space and another word that
        /// is not "the". For example, "in Boston" rejects the address, while "in the" does not.
        /// </summary>
        private static bool IsSkipUSAddressWithWordIn(string rootFunction, List<WordIQ> listWordIQExtendCandidates, int nextLevel)
        {
            bool boolIsAddressInWord = false;
            foreach (var item in listWordIQExtendCandidates)
            {
                // NextWordExists and NextNextWordExists guard the NextWord.NextWord access in the
                // inner test.
                if (item.TextNormalized == "in" &&
                    WordIQ.NextWordExists(rootFunction, nextLevel, item, "ApplySidedFiltersAddressUS", "ApplySidedFiltersAddressUS") &&
                    item.NextWord.WordType == eWordType.SPACE &&
                    WordIQ.NextNextWordExists(rootFunction, nextLevel, item, "ApplySidedFiltersAddressUS", "ApplySidedFiltersAddressUS"))
                {
                    if (item.NextWord.NextWord.TextNormalized != "the")
                    {
                        boolIsAddressInWord = true;
                        break;
                    }
                }
            }

            return boolIsAddressInWord;
        }
       
        /// <summary>
        /// The width check is inclusive, so a list whose count equals MAX_ADDRESS_WIDTH is still
        /// merged into the group.
        /// </summary>
        private static void UpdateAddressWithExtendedCandidatesIfLessThanMaxAddressWidth(string rootFunction, string filter, int level, List<WordIQ> listWordIQExtendCandidates, GroupWordsIQ groupWordAddressCandidate, string callingFunction)
        {
            int nextLevel = level + 1;
            // Use extended candidates only if they are a valid number of words <= maxAddressWidth

            if (NumberOfExtendedCandidatesAreLessThanMaxAddressWidth(rootFunction, nextLevel, listWordIQExtendCandidates, filter, "UpdateAddressWithExtendedCandidatesIfLessThanMaxAddressWidth"))
            {
                UpdateGroupWithExtendedCandidates(rootFunction, callingFunction, nextLevel, listWordIQExtendCandidates, groupWordAddressCandidate);
            }
        }

        private static void UpdateGroupWithExtendedCandidates(string rootFunction, string filter, int level, List<WordIQ> listWordIQExtendCandidates, GroupWordsIQ groupWordAddressCandidate)
        {
            // Each item is inserted at index 0 in list order, so list [a, b, c] ends up as c, b, a
            // at the front of the group.
            foreach (WordIQ item in listWordIQExtendCandidates)
            {
                groupWordAddressCandidate.InsertWord(item, 0);
            }

            // The filter parameter is logged in the place of the calling filter name.
            Common.LogGroupWord(rootFunction, level, groupWordAddressCandidate, filter, WordIQ.Info + " " + WordIQ.GroupWords + " candidate");
        }

        private static void UpdateAddressAndAddToTermsByCategory(string rootFunction, string filter, int level, SortedList<string, List<GroupWordsIQ>> termsByCategory, string stringTag, GroupWordsIQ groupWordAddressCandidate)
        {
            int nextLevel = level + 1;
            // Find preceeding words...

            UpdateAddressWithPrecedingWordsThatHavePOorBox(rootFunction, nextLevel, groupWordAddressCandidate, filter);

            AddToTermsByCategory(termsByCategory, stringTag, groupWordAddressCandidate);
        }

        private static void UpdateAddressWithPrecedingWordsThatHavePOorBox(string rootFunction, int level, GroupWordsIQ groupWordAddressCandidate, string filter)
        {
            int nextLevel = level + 1;
            // Further extend term, left of P.O. or P.O. Box
            WordIQ wordBoxCandidate = groupWordAddressCandidate.FirstWord.PreviousWord;
            bool foundPO = false;
            bool foundO = false;
            bool foundP = false;
            // The same list comes back both as the return value and through the out parameter.
            List<WordIQ> listWordIQ = GetPrecedingWordsThatHavePOorBox(rootFunction, wordBoxCandidate, nextLevel, out foundPO, out foundO, out foundP, out listWordIQ, filter);

            // Words are prepended only for a PO-style word after "Box", or an O followed by a P,
            // reading backwards. Otherwise everything the scan visited is discarded.
            if (foundPO || (foundO && foundP))
            {
                groupWordAddressCandidate.Words.InsertRange(0, listWordIQ);
            }
        }

        private static List<WordIQ> GetPrecedingWordsThatHavePOorBox(string rootFunction, WordIQ wordBoxCandidate, int level, out bool foundPO, out bool foundO, out bool foundP, out List<WordIQ> wordsToAdd, string filter)
        {
            int nextLevel = level + 1;
            bool foundBox = false;
            foundPO = foundO = foundP = false;
            wordsToAdd = new List<WordIQ>();

            // Ends at the start of the document or at a break; spaces and other non-content words
            // are passed over.
            for (; wordBoxCandidate != null; wordBoxCandidate = wordBoxCandidate.PreviousWord)
            {
                // Every visited word, including spaces and the content word that stops the scan,
                // goes to the front of the list. For "PO Box 12" the list is built as [PO, space,
                // Box, space].
                wordsToAdd.Insert(0, wordBoxCandidate);

                if (WordIQ.TypeAContent(rootFunction, nextLevel, wordBoxCandidate, filter, "GetPrecedingWordsThatHavePOorBox"))
                {
                    if (WordIQ.WordIsBox(rootFunction, nextLevel, wordBoxCandidate, filter, "GetPrecedingWordsThatHavePOorBox"))
                    {
                        foundBox = true;
                        continue;
                    }

                    // A PO-style word counts only after a "Box" word has been seen closer to the
                    // group.
                    if (foundBox)
                    {
                        if (WordIQ.WordIsPO(rootFunction, nextLevel, wordBoxCandidate, filter, "GetPrecedingWordsThatHavePOorBox") ||
                            WordIQ.WordIsPDotO(rootFunction, nextLevel, wordBoxCandidate, filter, "GetPrecedingWordsThatHavePOorBox") ||
                            WordIQ.WordIsPDotODot(rootFunction, nextLevel, wordBoxCandidate, filter, "GetPrecedingWordsThatHavePOorBox"))
                        {
                            foundPO = true;
                            break;
                        }
                    }

                    // An "O" word is accepted whether or not "Box" came first. For "P O Box",
                    // reading back, "Box" sets foundBox, "O" sets foundO, and "P" sets foundP.
                    if (WordIQ.WordIsO(rootFunction, nextLevel, wordBoxCandidate, filter, "GetPrecedingWordsThatHavePOorBox"))
                    {
                        foundO = true;
                        continue;
                    }

                    if (foundO && WordIQ.WordIsP(rootFunction, nextLevel, wordBoxCandidate, filter, "GetPrecedingWordsThatHavePOorBox"))
                    {
                        foundP = true;
                        break;
                    }
                    // Any other content word ends the scan with no flag set by it.
                    break;
                }
            }

            return wordsToAdd;
        }

        private static bool NumberOfExtendedCandidatesAreLessThanMaxAddressWidth(string rootFunction, int level, List<WordIQ> listWordIQExtendCandidates, string filter, string callingFunction)
        {
            bool boolStatus = listWordIQExtendCandidates.Count <= MAX_ADDRESS_WIDTH;
            WordIQ.LogStatus(rootFunction, level, "NumberOfExtendedCandidatesAreLessThanMaxAddressWidth_of_" + MAX_ADDRESS_WIDTH,
                                      boolStatus, filter, callingFunction);

            return boolStatus;
        }

        private static bool ThereAreMoreThanOneNumericWordInAddress(string rootFunction, int level, WordIQ wordIQStateCandidate, WordIQ wordIQZipCandidate, List<WordIQ> listWordIQExtendCandidates, string filter, string callingFunction)
        {
            // Despite the method's name, this is true only when there is a state, no zip, and
            // among the collected WORD items exactly one is capitalized, mixed-case or uppercase
            // and exactly one is numeric.
            bool boolStatus = wordIQStateCandidate != null && wordIQZipCandidate == null &&
                listWordIQExtendCandidates.Count(w => w.WordType == eWordType.WORD && (w.Capitalized || w.CapitalizedMixed || w.Uppercase)) == 1 &&
                listWordIQExtendCandidates.Count(w => w.WordType == eWordType.WORD && w.Numeric) == 1;

            WordIQ.LogStatus(rootFunction, level, wordIQStateCandidate, "ThereAreMoreThanOneNumericWordInAddress",
                                      boolStatus, filter, callingFunction);

            return boolStatus;
        }

        /// <summary>
        /// StateCandidate is looked for when there is no ZipCandidate in address
        /// </summary>
        private static WordIQ FindStateCandidateFromGroupAddress(string rootFunction, int level, List<WordIQ> listWordIQExtendCandidates, GroupWordsIQ groupWordAddressCandidate, Hashtable triggersAddress, string callingFunction)
        {
            int nextLevel = level + 1;
            WordIQ wordIQStateCandidate = null;
            // The shared list is cleared first, so it ends up holding only the state words when a
            // match is found.
            listWordIQExtendCandidates.Clear();
            // The group's last word is treated as the end of the state name.
            if (FindUSState(rootFunction, nextLevel, triggersAddress, groupWordAddressCandidate.LastWord, listWordIQExtendCandidates, "FindStateCandidateFromGroupAddress"))
            {
                wordIQStateCandidate = groupWordAddressCandidate.LastWord;
            }

            bool boolStatus = wordIQStateCandidate != null;
            WordIQ.LogStatus(rootFunction, level, groupWordAddressCandidate,
                                      wordIQStateCandidate, "FindStateCandidateFromGroupAddress", boolStatus, "ApplySidedFiltersAddressUS", callingFunction);

            return wordIQStateCandidate;
        }

        private static WordIQ FindZipCandidateFromWordsAfterLastWordOfGroupAddress(string rootFunction, int level, GroupWordsIQ groupWordAddressCandidate, List<WordIQ> listWordIQExtendCandidates, string callingFunction)
        {
            int nextLevel = level + 1;
            int tries = 0;
            WordIQ wordIQZipCandidate = null;
            // The scan starts after the last element of the group's word list, moving forward.
            WordIQ wordIQLastWordCandidate = groupWordAddressCandidate.Words[groupWordAddressCandidate.Words.Count - 1];
            WordIQ wordIQStartFrom = DocumentIQ.SlideToWord(wordIQLastWordCandidate, listWordIQExtendCandidates, eWordType.WORD, 1, true);       //Start at the last word in group and go forward
            // At most four words after the group are tested. A null word still uses up a try
            // without moving.
            while (wordIQZipCandidate == null && tries < 4)
            {
                if (wordIQStartFrom != null)
                {
                    if (ZIP_US(rootFunction, nextLevel, wordIQStartFrom, "FindZipCandidateFromWordsAfterLastWordOfGroupAddress") == true)
                    {
                        wordIQZipCandidate = wordIQStartFrom;                       //Found zip candidate!!!                                                          
                    }
                    else
                    {
                        // Words passed over are given to SlideToWord along with the extend list,
                        // which the caller later merges into the group.
                        wordIQStartFrom = DocumentIQ.SlideToWord(wordIQStartFrom, listWordIQExtendCandidates, eWordType.WORD, 1, true);   //Go to next word
                    }
                }
                tries++;
            }

            bool boolStatus = wordIQZipCandidate != null;
            WordIQ.LogStatus(rootFunction, level, groupWordAddressCandidate,
                                      wordIQZipCandidate, "FindZipCandidateFromWordsAfterLastWordOfGroupAddress", boolStatus, "ApplySidedFiltersAddressUS", callingFunction);

            return wordIQZipCandidate;
        }

        /// <summary>
        /// Find candidate postcode form the group of address
        /// </summary>
        private static WordIQ FindZipCandidateFromGroupAddress(string rootFunction, int level, GroupWordsIQ groupWordAddressCandidate, string callingFunction)
        {
            WordIQ wordIQZipCandidate = null;
            int nextLevel = level + 1;
            // Returns the first word in group order that matches either zip pattern.
            for (int i = 0; i < groupWordAddressCandidate.Words.Count; i++)
            {
                if (ZIP_US(rootFunction, nextLevel, groupWordAddressCandidate.Words[i], "FindZipCandidateFromGroupAddress") == true)
                {
                    wordIQZipCandidate = groupWordAddressCandidate.Words[i];
                    break;
                }
            }

            bool boolStatus = wordIQZipCandidate != null;
            WordIQ.LogStatus(rootFunction, level, groupWordAddressCandidate,
                                      wordIQZipCandidate, "FindZipCandidateFromGroupAddress", boolStatus, "ApplySidedFiltersAddressUS", callingFunction);

            return wordIQZipCandidate;
        }

        /// <summary>
        /// Is current word postal word in US i.e. is it "NNNNN" or "NNNNN-NNNN" pattern?
        /// </summary>        
        public static bool ZIP_US(string rootFunction, int level, WordIQ word, string callingFunction)
        {
            int nextLevel = level + 1;
            // The word's PatternCapitalized must equal "NNNNN" or "NNNNN-NNNN" exactly. Any other
            // length or layout fails.
            bool boolStatus = PatternIsNNNNN(rootFunction, nextLevel, word, "ZIP_US") || PatternIsNNNNN_NNNN(rootFunction, nextLevel, word, "ZIP_US");

            WordIQ.LogStatus(rootFunction, level, word, "ZIP_US", boolStatus, "ApplySidedFiltersAddressUS", callingFunction);

            return boolStatus;
        }

        private static bool PatternIsNNNNN_NNNN(string rootFunction, int level, WordIQ word, string callingFunction)
        {
            bool boolStatus = word.PatternCapitalized.CompareTo("NNNNN-NNNN") == 0;

            WordIQ.LogStatus(rootFunction, level, word, "PatternIsNNNNN_NNNN", boolStatus, "ApplySidedFiltersAddressUS", callingFunction);

            return boolStatus;
        }

        private static bool PatternIsNNNNN(string rootFunction, int level, WordIQ word, string callingFunction)
        {
            bool boolStatus = word.PatternCapitalized.CompareTo("NNNNN") == 0;

            WordIQ.LogStatus(rootFunction, level, word, "PatternIsNNNNN", boolStatus, "ApplySidedFiltersAddressUS", callingFunction);

            return boolStatus;
        }

        /// <summary>
        /// // Just makes one pass to look for just the state
        /// </summary>   
        private static bool FindUSState(string rootFunction, int level, Hashtable hashtableTriggers, WordIQ wordIQStateCandidate, List<WordIQ> listWordIQExtendCandidates, string callingFunction)
        {
            bool boolUsStateFound = false;
            WordIQ wordReverserd = wordIQStateCandidate;
            // The key is built from raw Text, not TextNormalized, so lookups depend on how the
            // trigger keys are written.
            StringBuilder stringBuilderState = new StringBuilder(wordReverserd.Text);
            List<WordIQ> listStateCandidates = new List<WordIQ>();
            listStateCandidates.Add(wordReverserd);

            // The loop tests keys made of the last one, two and then three words, spaces included,
            // since the count reaches 4 only after the third miss. For example, "New", " ", "York"
            // is matched on the third lookup as "New York".
            while (!boolUsStateFound && listStateCandidates.Count < 4)
            {
                if (hashtableTriggers.ContainsKey(stringBuilderState.ToString()))
                {
                    // The matched words are prepended to the caller's list in document order.
                    listWordIQExtendCandidates.InsertRange(0, listStateCandidates);                    
                    boolUsStateFound = true;
                    listStateCandidates.Clear();
                }
                else
                {
                    wordReverserd = wordReverserd.PreviousWord;

                    // Reaching the start of the document ends the search unmatched.
                    if (wordReverserd == null)
                        break;

                    listStateCandidates.Insert(0, wordReverserd);
                    stringBuilderState.Insert(0, wordReverserd.Text);
                }
            }

            bool boolStatus = boolUsStateFound;
            WordIQ.LogStatus(rootFunction, level, wordIQStateCandidate,
                                      "FindUSState", boolStatus, "ApplySidedFiltersAddressUS", callingFunction);

            return boolUsStateFound;
        }

        /// <summary>
        /// Valid address format is found progressively while going through the address
        /// </summary>        
        private static bool IsValidAddress_US(string rootFunction, int level, GroupWordsIQ groupWord, Hashtable addressTriggers, Hashtable addressParts, string filter, string callingFunction)
        {
            int nextLevel = level + 1;

            // The first word must be numeric. It is also rejected when it is part of a time or is
            // followed by a numbering or reference keyword.
            if (FirstWordNotNumeric(rootFunction, nextLevel, groupWord, filter, "IsAddressCorrect") 
                || FirstWordIsPartOfTime(groupWord.FirstWord)
                || FirstWordInUSAddressBeforeNumberingOrReferenceKeyword(groupWord.FirstWord))
            {
                WordIQ.LogStatus(rootFunction, level, groupWord, null, "IsAddressCorrect", false, filter, callingFunction);
                return false;
            }

            // An address that spans table cells is rejected without a log entry.
            if (!IsAddressInOneTableCell(groupWord.Words.ToList()))
            {
                return false;
            }

            // Only WORD items are validated. Spaces and punctuation are excluded, and positions in
            // this filtered list are what CanShortWordBeSkipped receives.
            List<WordIQ> filteredListWord = groupWord.Words.Where(w => w.WordType == eWordType.WORD).ToList(); ;
            for (int i = 0; i < filteredListWord.Count; i++)
            {
                WordIQ listWord = filteredListWord[i];

                if (IsWordPartOfTime(rootFunction, nextLevel, listWord, filter, "IsAddressCorrect->IsWordPartOfTime"))
                {
                    return false;
                }

                // Any word flagged as a reference pattern rejects the address.
                if (listWord.ReferencePattern)
                    return false;

                // Capitalized, mixed-case and numeric words pass directly. Any other word must be
                // an uppercase trigger, street part or direction, a number with a suffix, a zip,
                // or a short word that may be skipped at its position.
                if (!WordIQ.IsCapitalized(rootFunction, nextLevel, listWord, filter, "IsAddressCorrect") &&
                       !WordIQ.IsCapitalizedMixed(rootFunction, nextLevel, listWord, filter, "IsAddressCorrect") &&
                       !WordIQ.IsNumeric(rootFunction, nextLevel, listWord, filter, "IsAddressCorrect"))
                {
                    if (!(WordIQ.IsUppercase(rootFunction, nextLevel, listWord, filter, "IsAddressCorrect") && InAddressTrigger(rootFunction, nextLevel, addressTriggers, listWord, "IsAddressCorrect")) &&
                        !(WordIQ.IsUppercase(rootFunction, nextLevel, listWord, filter, "IsAddressCorrect") && InAddressParts(rootFunction, nextLevel, addressParts, listWord, "IsAddressCorrect")) &&
                        !(WordIQ.IsUppercase(rootFunction, nextLevel, listWord, filter, "IsAddressCorrect") && GeographicalDirection(rootFunction, nextLevel, listWord, filter, "IsAddressCorrect")) &&
                        !IsNumberWithSuffix(rootFunction, nextLevel, listWord.Text, filter, "IsAddressCorrect") &&
                        !ZIP_US(rootFunction, nextLevel, listWord, "IsAddressCorrect") &&
                        !CanShortWordBeSkipped(listWord, i, filteredListWord))
                    {
                        WordIQ.LogStatus(rootFunction, level, groupWord, listWord, "IsAddressCorrect", false, filter, callingFunction);
                        return false;
                    }

                    continue;
                }

            }
            // We dont check for previous words...
            WordIQ.LogStatus(rootFunction, level, groupWord, null, "IsAddressCorrect", true, filter, callingFunction);

            return true;           
        }        
        #endregion US Address

        #endregion US Address
    }
}
