/*
 * Recognises US street-address pieces and US personal names among candidate terms by testing each
 * word and its neighbours against keyword tables held in hashtables. Small predicates (time of
 * day, compass direction, ordinal number, address part or trigger) answer one question about one
 * word, and most of them log their result through WordIQ.LogStatus. ApplySidedFiltersNamesUS reads
 * the name, salutation and category tables out of the trigger dictionary and then walks the terms
 * list from the end. For each content word it runs FindInitialFirstNameAndInitialLastName and then
 * one or two neighbour scans, FindInitialFirstNameAndLastName and FindFirstNameAndSalutation. Each
 * matched run is turned into a GroupWordsIQ that is filed under a category in termsByCategory, and
 * its words are removed from terms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Threading;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;
using Symenex.Logging;

// ReSharper disable once CheckNamespace
namespace Symenex.Filters.PreProcessors
{
    public partial class TermsUsedNotDefined : IPreProcessor
    {
	    /// <summary>
	    /// Takes one content-word step from the given word and returns true only when the word
	    /// reached is a numbering or reference keyword; returns false when no word is reached.
	    /// </summary>
	    private static bool FirstWordInUSAddressBeforeNumberingOrReferenceKeyword(WordIQ firstWordOfUSAddress)
	    {
		    var firstWordBeforeNumberingOrReference = DocumentIQ.SlideToWord(firstWordOfUSAddress, new List<WordIQ>(), eWordType.AContent,
			    1, false);
		    if (firstWordBeforeNumberingOrReference == null)
		    {
			    return false;
		    }

		    // The lookup uses the normalized text, so keys in both NumberingEngine tables must be
		    // stored in normalized form.
		    var word = firstWordBeforeNumberingOrReference.TextNormalized;
		    if (NumberingEngine.HashtableNumberingKeyWords.ContainsKey(word) ||
		        NumberingEngine.HashtableReferenceKeyWords.ContainsKey(word))
		    {
			    return true;
		    }

		    return false;
	    }

	    /// <summary>
	    /// True only for a content word that matches one of eight spellings of AM or PM (bare,
	    /// dotted, or with a trailing dot); any other word type returns false without running the
	    /// spelling checks.
	    /// </summary>
	    private static bool IsWordPartOfTime(string rootFunction, int nextLevel, WordIQ wordIq,
	        string filter, string callingFunction)
        {
            if (WordIQ.TypeAContent(rootFunction, nextLevel, wordIq, filter, callingFunction))
            {
                if (WordIQ.WordIsAM(rootFunction, nextLevel, wordIq, filter, callingFunction) ||
                    WordIQ.WordIsPM(rootFunction, nextLevel, wordIq, filter, callingFunction) ||
                    WordIQ.WordStartWithADotM(rootFunction, nextLevel, wordIq, filter, callingFunction) ||
                    WordIQ.WordStartWithPDotM(rootFunction, nextLevel, wordIq, filter, callingFunction) ||
                    WordIQ.WordIsAMDot(rootFunction, nextLevel, wordIq, filter, callingFunction) ||
                    WordIQ.WordIsPMDot(rootFunction, nextLevel, wordIq, filter, callingFunction) ||
                    WordIQ.WordStartWithADotMDot(rootFunction, nextLevel, wordIq, filter, callingFunction) ||
                    WordIQ.WordStartWithPDotMDot(rootFunction, nextLevel, wordIq, filter, callingFunction))
                {
                    return true; // 12:15 a.m.
                }
            }

            return false;
        }

        /// <summary>
        /// Matches the minute part of a time split into three words: for "12 : 50" the word "50" is
        /// numeric, the paragraph word before it starts with ':' and the one before that ("12") is
        /// numeric, so the result is true. The first word of a paragraph, or one not preceded by a
        /// colon, gives false.
        /// </summary>
        private static bool FirstWordIsPartOfTime(WordIQ word)
        {
            // 12:50 pm (pm)
            if (word.Numeric && word.PreviousParagraphWord != null &&
                word.PreviousParagraphWord.CharactersList[0].Character == ':' &&
                word.PreviousParagraphWord.PreviousParagraphWord != null &&
                word.PreviousParagraphWord.PreviousParagraphWord.Numeric)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only words of at most three characters can be skipped. The first and last entries of
        /// contentWords are never skipped, so index - 1 and index + 1 below are always in range.
        /// </summary>
        private static bool CanShortWordBeSkipped(WordIQ word, int index, List<WordIQ> contentWords)
        {
            if (word.Length <= 3)
            {
                if (index == 0 || index == contentWords.Count - 1)
                {
                    return false;
                }

                // A short word with short lowercase words on both sides is kept: in ["a", "of",
                // "the"], index 1 gives false. In ["John", "de", "Cruz"], index 1 gives true,
                // because the neighbours are longer than three characters.
                if (contentWords[index - 1].Length <= 3 && contentWords[index + 1].Length <= 3 &&
                    char.IsLower(contentWords[index - 1].CharactersList[0].Character) &&
                    char.IsLower(contentWords[index + 1].CharactersList[0].Character))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Inverts the Numeric flag of the group's first word and logs the result under the name
        /// FirstWordNotNumeric.
        /// </summary>
        private static bool FirstWordNotNumeric(string rootFunction, int level, GroupWordsIQ groupWord,
            string filter, string callingFunction)
        {
            var status = !groupWord.FirstWord.Numeric;

            WordIQ.LogStatus(rootFunction, level, groupWord, groupWord.FirstWord, "FirstWordNotNumeric", status,
                filter, callingFunction);

            return status;
        }

        /// <summary>
        /// Looks up the word's raw Text, not TextNormalized, so an entry matches only when its key
        /// is stored with the same spelling as the document text. The log line is always attributed
        /// to ApplySidedFiltersAddressUS, whatever the caller.
        /// </summary>
        private static bool InAddressParts(string rootFunction, int level, Hashtable addressParts,
           WordIQ word, string callingFunction)
        {
            var status = addressParts.Contains(word.Text);

            WordIQ.LogStatus(rootFunction, level, word, "InAddressParts", status, "ApplySidedFiltersAddressUS",
                callingFunction);

            return status;
        }

        /// <summary>
        /// Same raw-Text lookup and fixed log attribution as InAddressParts, but against the
        /// trigger table.
        /// </summary>
        private static bool InAddressTrigger(string rootFunction, int level, Hashtable addressTriggers,
           WordIQ word, string callingFunction)
        {
            var status = addressTriggers.Contains(word.Text);

            WordIQ.LogStatus(rootFunction, level, word, "InAddressTrigger", status, "ApplySidedFiltersAddressUS",
                callingFunction);

            return status;
        }

        /// <summary>
        /// Dispatches on character count. Exactly two characters are tested against NW, NE, SW and
        /// SE. Any other count below five, including zero, one, three and four, is tested against
        /// the dotted and dashed forms. Five or more characters always give false. The checks run
        /// at level + 1 so their log lines nest under this one.
        /// </summary>
        private static bool GeographicalDirection(string rootFunction, int level, WordIQ word, string filter,
            string callingFunction)
        {
            var status = false;
            var nextLevel = level + 1;

            if (word.CharactersList.Count == 2)
            {
                if (WordIQ.WordIsNW(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsNE(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsSW(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsSE(rootFunction, nextLevel, word, filter, "GeographicalDirection"))
                {
                    status = true;
                }
            }
            else if (word.CharactersList.Count < 5)
            {
                if (WordIQ.WordIsNDotW(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsNDotE(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsSDotW(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsSDotE(rootFunction, nextLevel, word, filter, "GeographicalDirection"))
                {
                    status = true;
                }
                else if (WordIQ.WordIsNDotWDot(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsNDotEDot(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsSDotWDot(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsSDotEDot(rootFunction, nextLevel, word, filter, "GeographicalDirection"))
                {
                    status = true;
                }
                else if (WordIQ.WordIsNDashW(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsNDashE(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsSDashW(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsSDashE(rootFunction, nextLevel, word, filter, "GeographicalDirection"))
                {
                    status = true;
                }
                else if (WordIQ.WordIsNDashWDot(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsNDashEDot(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsSDashWDot(rootFunction, nextLevel, word, filter, "GeographicalDirection") ||
                    WordIQ.WordIsSDashEDot(rootFunction, nextLevel, word, filter, "GeographicalDirection")) // N-W. E. S.-W. S.-E.
                {
                    status = true;
                }
            }

            WordIQ.LogStatus(rootFunction, level, word, "GeographicalDirection", status, filter, callingFunction);

            return status;
        }

        /// <summary>
        /// Looks at the neighbouring content word in one direction and, failing that, the other;
        /// whether either one is an address part decides where the street number is sought. When
        /// one is, the list is cleared and SlideToNumber is run from the state candidate with a
        /// count of 2. The reassigned candidate is a by-value parameter, so the caller sees only
        /// the changes SlideToNumber makes to listWordIQExtendCandidates, plus the log line.
        /// </summary>
        private static void FindStreetNumber(string rootFunction, int level, WordIQ wordIQStreetNumberCandidate,
            WordIQ wordIQStateCandidate, Hashtable addressParts, List<WordIQ> listWordIQExtendCandidates,
            string callingFunction)
        {
            var wordIQBeforeStreetNumberCandidate =
                DocumentIQ.SlideToWord(wordIQStreetNumberCandidate, new List<WordIQ>(), eWordType.AContent, 1, false);

            var stateIsBeforeStreetNumber = false;
            if (wordIQBeforeStreetNumberCandidate != null &&
                addressParts.Contains(wordIQBeforeStreetNumberCandidate.Text))
            {
                stateIsBeforeStreetNumber = true;
            }
            else
            {
                // Reached only when the first neighbour is missing or not an address part. This
                // second lookup repeats the step with the opposite direction flag.
                wordIQBeforeStreetNumberCandidate =
                    DocumentIQ.SlideToWord(wordIQStreetNumberCandidate, new List<WordIQ>(), eWordType.AContent, 1, true);
                if (wordIQBeforeStreetNumberCandidate != null &&
                    addressParts.Contains(wordIQBeforeStreetNumberCandidate.Text))
                {
                    stateIsBeforeStreetNumber = true;
                }
            }

            if (stateIsBeforeStreetNumber)
            {
                listWordIQExtendCandidates.Clear();
                wordIQStreetNumberCandidate = DocumentIQ.SlideToNumber(wordIQStateCandidate,
                    listWordIQExtendCandidates, 2, false);
            }

            // The logged status is true when the candidate is non-null. That candidate is the one
            // passed in, unless SlideToNumber replaced it.
            var status = wordIQStreetNumberCandidate != null;
            WordIQ.LogStatus(rootFunction, level, wordIQStreetNumberCandidate, "FindStreetNumber", status,
                "ApplySidedFiltersAddressUS", callingFunction);
        }

	    private static bool IsNumberWithSuffix(string rootFunction, int level, string text, string filter,
		    string callingFunction)
	    {
		    // Uppercases the text and deletes every "ST", "ND", "RD" and "TH", then tries to parse
		    // what is left as a double. "21st" becomes "21" and "4th" becomes "4", so both pass.
		    // The pieces are removed wherever they occur, not only at the end, and an empty result
		    // fails to parse.
		    var status = double.TryParse(text.ToUpper().Replace("ST", string.Empty).Replace("ND", string.Empty)
			    .Replace("RD", string.Empty).Replace("TH", string.Empty), out _);

		    WordIQ.LogStatus(rootFunction, level, "IsNumberWithSuffix", status, filter, callingFunction);

		    return status;
	    }

	    /// <summary>
	    /// Collects the lookup tables first and then scans terms from last to first, so that
	    /// removing matched terms never shifts the indexes still to be visited. Matched groups are
	    /// filed under firstNameCategory in termsByCategory, and their words are deleted from
	    /// terms.
	    /// </summary>
	    private static void ApplySidedFiltersNamesUS(string rootFunction, int level, List<WordIQ> terms,
            SortedList<string, List<GroupWordsIQ>> termsByCategory,
            Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryTriggers,
            Dispatcher dispatcher)
        {
            var hashtableLastNames = new Hashtable();
            var hashtableFirstNamesM = new Hashtable();
            var hashtableFirstNamesF = new Hashtable();
			var hashtableSalutations = new Hashtable();

			// Default category, kept unless a Tag trigger supplies the first string of its first
			// array.
			var firstNameCategory = "Name US";

            var nextLevel = level + 1;

            foreach (var filters in dictionaryTriggers)
            {
                foreach (var triggersToCollect in filters.Value)
                {
                    switch (triggersToCollect.Key)
                    {
                        case eSideFilterTriggersCollectionType.Item:
						{
							switch (filters.Key)
							{
								case "FirstM":
									hashtableFirstNamesM = triggersToCollect.Value as Hashtable;
									break;
								case "FirstF":
									hashtableFirstNamesF = triggersToCollect.Value as Hashtable;
									break;
								// For "Last" the trigger's own value is ignored. The table comes
								// from the shared "PossessiveLastNames" data object, or is an
								// empty Hashtable when that object is absent or of another type.
								case "Last":
									hashtableLastNames =
										DataObjectIQ.GetData("PossessiveLastNames") as Hashtable ?? new Hashtable();
									break;
								case "Salutations":
									hashtableSalutations = triggersToCollect.Value as Hashtable;
									break;
								case "Tag":
								{
									// Only list[0][0] is used; the guards leave the default
									// category in place for a missing, empty or null first entry.
									var list = triggersToCollect.Value as List<string[]>;
									if (list != null && list.Count > 0 && list[0] != null && list[0].Length > 0)
									{
										firstNameCategory = list[0][0];
									}
								}
								break;
							}
						}
						break;

                        // Triplet collections are used only for a Tag; every other filter key is
                        // passed over.
                        case eSideFilterTriggersCollectionType.Triplet:
						{
							if (filters.Key == "Tag")
							{
								var list = triggersToCollect.Value as List<string[]>;
								if (list != null && list.Count > 0 && list[0] != null && list[0].Length > 0)
								{
									firstNameCategory = list[0][0];
								}
							}
						}
						break;
                    }
                }
            }

            for (var i = terms.Count - 1; i >= 0; i--)
            {
                // The group and its start log are created for every term, before the content-type
                // check, so skipped words are still logged as candidates.
                var groupTerms = new GroupWordsIQ(terms[i], eGroupWordsIQType.SidedFilterFirstNameUSASentence,
                    dispatcher);
                Common.LogGroupWord(rootFunction, level, groupTerms, "ApplySidedFiltersNamesUS",
                    "##StartingProcess##_Names_candidate");

                // Words that are not content are skipped without the filter-skip log written at
                // the end of the loop.
                if (terms[i].WordType != eWordType.AContent)
				{
					continue;
				}

	            var foundInitialFirstNameAndInitialLastName = false;
	            var foundInitialFirstNameAndOrLastName = false;
	            // Folds QUOTE_H into QUOTE so that names written with either quote character find
	            // the same table keys.
	            var name = terms[i].TextNormalized;
	            name = name.Replace(DocumentIQ.QUOTE_H, DocumentIQ.QUOTE);
	            // The first ref flag is set when the name is a first name (female or male table),
	            // the second only when it is a last name and not a first name. So the first branch
	            // below runs for a first name and the second branch for a last name.
	            FindInitialFirstNameAndInitialLastName(rootFunction, nextLevel, hashtableFirstNamesF,
		            hashtableFirstNamesM, hashtableLastNames, name, ref foundInitialFirstNameAndInitialLastName,
		            ref foundInitialFirstNameAndOrLastName);

	            var foundValidTerm = false;

	            if (foundInitialFirstNameAndInitialLastName)
	            {
		            var extendedCandidates = new List<WordIQ>();
		            var boolFoundInitial = false;
		            var boolFoundFirstName = false;
		            var foundLastName = false;
		            var boolFoundSalutation = false;
		            // Counts how many neighbouring content words, in the direction given by true,
		            // extend the first name with names and initials. The three flags record what
		            // kinds of word were seen.
		            var wordCount = FindInitialFirstNameAndLastName(rootFunction, nextLevel, terms[i],
			            extendedCandidates,
			            hashtableFirstNamesF, hashtableFirstNamesM, hashtableLastNames, ref boolFoundFirstName,
			            ref foundLastName, ref boolFoundInitial);

		            // The condition reduces to foundLastName: a first name with only initials
		            // beside it is not accepted here.
		            if ((boolFoundInitial && foundLastName) || foundLastName)
		            {
			            foundValidTerm = true;
			            extendedCandidates.Clear();
			            // Walks the same direction again for wordCount words so that
			            // extendedCandidates holds exactly the accepted run. The list is reversed
			            // before it is added to the group.
			            DocumentIQ.SlideToWord(terms[i], extendedCandidates, eWordType.AContent, wordCount,
				            true);
			            var reversedCandidates = new List<WordIQ>(extendedCandidates);
			            reversedCandidates.Reverse();

			            UpdateGroupWithExtendedCandidates(rootFunction, "ApplySidedFiltersNamesUS", nextLevel,
				            reversedCandidates, groupTerms);
			            RemoveTermsThatArePartOfTheGroup(rootFunction, nextLevel, terms, i, groupTerms);
		            }

		            // The counter is reset for the opposite-direction search. boolFoundFirstName
		            // is not reset, so a first name found by the previous search still counts in
		            // the check that follows.
		            wordCount = 0;

		            extendedCandidates.Clear();
		            // Extends the first name the other way with salutations, further first names
		            // and initials.
		            FindFirstNameAndSalutation(rootFunction, nextLevel, terms[i], extendedCandidates,
			            hashtableFirstNamesF, hashtableFirstNamesM, hashtableSalutations, ref boolFoundFirstName,
			            ref boolFoundSalutation, ref wordCount);
		            if (boolFoundSalutation || boolFoundFirstName)
		            {
			            foundValidTerm = true;
			            extendedCandidates.Clear();
			            DocumentIQ.SlideToWord(terms[i], extendedCandidates, eWordType.AContent, wordCount,
				            false);
			            var reversedCandidates = new List<WordIQ>(extendedCandidates);
			            reversedCandidates.Reverse();

			            UpdateGroupWithExtendedCandidates(rootFunction, "ApplySidedFiltersNamesUS", nextLevel,
				            reversedCandidates, groupTerms);
		            }
	            }
	            else if (foundInitialFirstNameAndOrLastName)
	            {
		            var extendedCandidates = new List<WordIQ>();

		            var boolFoundFirstName = false;
		            var boolFoundSalutation = false;
		            var wordCount = 0;
		            // A last name is accepted when a salutation or a capitalized first name stands
		            // beside it. The accepted words are re-collected in the false direction and
		            // added without reversal.
		            FindFirstNameAndSalutation(rootFunction, nextLevel, terms[i], extendedCandidates,
			            hashtableFirstNamesF, hashtableFirstNamesM, hashtableSalutations, ref boolFoundFirstName,
			            ref boolFoundSalutation, ref wordCount);
		            if (boolFoundSalutation || boolFoundFirstName)
		            {
			            foundValidTerm = true;
			            extendedCandidates.Clear();
			            DocumentIQ.SlideToWord(terms[i], extendedCandidates, eWordType.AContent, wordCount,
				            false);
			            UpdateGroupWithExtendedCandidates(rootFunction, "ApplySidedFiltersNamesUS", nextLevel,
				            extendedCandidates, groupTerms);
		            }
	            }

	            if (foundValidTerm)
	            {
		            // Candidates were gathered out of order and from both sides, so the group is
		            // put back into document-position order before its first and last words are
		            // read.
		            groupTerms.Words.Sort(DocumentIQ.GetComparisonWordPosition());

		            if (!termsByCategory.ContainsKey(firstNameCategory))
		            {
			            termsByCategory.Add(firstNameCategory, new List<GroupWordsIQ>());
		            }

		            // When the group has a preceding sentence word, a quote mark of either form
		            // that directly follows the group is pulled into it.
		            if (groupTerms.FirstWord.PreviousSentenceWord != null)
		            {
			            if (string.Compare(groupTerms.FirstWord.PreviousSentenceWord.Text,
				                DocumentIQ.QUOTE.ToString(CultureInfo.InvariantCulture),
				                StringComparison.OrdinalIgnoreCase) != 0 ||
			                string.Compare(groupTerms.FirstWord.PreviousSentenceWord.Text,
				                DocumentIQ.QUOTE_H.ToString(CultureInfo.InvariantCulture),
				                StringComparison.OrdinalIgnoreCase) != 0)
			            {
				            if (groupTerms.LastWord.NextSentenceWord != null)
				            {
					            if (string.Compare(groupTerms.LastWord.NextSentenceWord.Text,
						                DocumentIQ.QUOTE.ToString(CultureInfo.InvariantCulture),
						                StringComparison.OrdinalIgnoreCase) == 0 ||
					                string.Compare(groupTerms.LastWord.NextSentenceWord.Text,
						                DocumentIQ.QUOTE_H.ToString(CultureInfo.InvariantCulture),
						                StringComparison.OrdinalIgnoreCase) == 0)
					            {
						            groupTerms.Words.Add(groupTerms.LastWord.NextSentenceWord);
						            Common.LogAddTerm(rootFunction, level, groupTerms.LastWord.NextSentenceWord,
							            "ApplySidedFiltersAddressUS", "ApplySidedFiltersNamesUS",
							            "ApplySidedFiltersNamesUS");
					            }
				            }
			            }
		            }

		            // Terms are visited from last to first, so inserting each new group at index 0
		            // leaves the category list in ascending document order.
		            if (termsByCategory[firstNameCategory].Count > 0)
		            {
			            termsByCategory[firstNameCategory].Insert(0, groupTerms);
		            }
		            else
		            {
			            termsByCategory[firstNameCategory].Add(groupTerms);
		            }

		            Common.LogAddGroupWordToCategory(rootFunction, level, groupTerms, "ApplySidedFiltersNamesUS",
			            "ApplySidedFiltersNamesUS", firstNameCategory);

		            var logged = false;
		            // Removes the run of terms, ending at i, that now belong to the group,
		            // stopping at the first term that does not. Example: with i = 5 and terms[5]
		            // and terms[4] in the group, both are removed and i becomes 4; the loop's i--
		            // then lands on 3, the first term not yet visited.
		            for (var j = i; j >= 0; j--)
		            {
			            if (!groupTerms.Contains(terms[j]))
			            {
				            break;
			            }

			            terms.RemoveAt(j);
			            logged = true;
			            // The term at i itself needs no index adjustment, because the outer loop's
			            // decrement already moves past it.
			            if (j != i)
			            {
				            i--;
			            }
		            }

		            if (logged)
		            {
			            Common.LogDeleteGroupWord(rootFunction, level, groupTerms, "ApplySidedFiltersNamesUS",
				            "ApplySidedFiltersNamesUS");
		            }
	            }

	            if (foundValidTerm)
	            {
		            continue;
	            }

	            // Reached only when no name pattern was accepted; the skipped word's text, hash
	            // code and position are logged.
	            LogSkipMessageForNames(rootFunction, "ApplySidedFiltersNamesUS", nextLevel, terms[i]);
            }
        }

		/// <summary>
		/// Only ever sets the flags to true, so the caller must pass them in as false. A name found
		/// in either first-name table is never reported as a last name, even when the last-name
		/// table also holds it.
		/// </summary>
		private static void FindInitialFirstNameAndInitialLastName(string rootFunction, int level,
			Hashtable hashtableFirstNamesF, Hashtable hashtableFirstNamesM, Hashtable hashtableLastNames,
			string name, ref bool boolFoundInitialFirstName, ref bool boolFoundInitialLastName)
		{
			if (hashtableFirstNamesF.ContainsKey(name) || hashtableFirstNamesM.ContainsKey(name))
			{
				boolFoundInitialFirstName = true;
			}
			else if (hashtableLastNames.ContainsKey(name))
			{
				boolFoundInitialLastName = true;
			}

			WordIQ.LogStatus(rootFunction, level, "FindInitialFirstNameAndInitialLastName_boolFoundInitialFirstName",
				boolFoundInitialFirstName, "ApplySidedFiltersNamesUS", "ApplySidedFiltersNamesUS");
			WordIQ.LogStatus(rootFunction, level, "FindInitialFirstNameAndInitialLastName_boolFoundInitialLastName",
				boolFoundInitialLastName, "ApplySidedFiltersNamesUS", "ApplySidedFiltersNamesUS");
		}

		/// <summary>
		/// Writes one log line with the text, hash code and position of the skipped word, and only
		/// while DataObjectIQ.LoggingEnabled is set.
		/// </summary>
		private static void LogSkipMessageForNames(string rootFunction, string callingFunction, int level, WordIQ word)
        {
            if (DataObjectIQ.LoggingEnabled)
            {
                var log = $"{rootFunction} Lvl: {level} {WordIQ.Info} Filter Skip: {callingFunction} ({word.Text}) ({word.GetHashCode()}) {word.Position}";
                Logger.Write(log);
            }
        }

		/// <summary>
		/// Steps one content word at a time from the term in the direction given by false,
		/// accepting each word while it stays in the term's Position.Id. Only salutations,
		/// capitalized first names and single-letter initials are accepted. intWordCount is
		/// increased once per accepted word; it is not reset here, so the caller must zero it.
		/// </summary>
		private static void FindFirstNameAndSalutation(string rootFunction, int level, WordIQ term,
            List<WordIQ> extendedCandidates, Hashtable hashtableFirstNamesF, Hashtable hashtableFirstNamesM,
            Hashtable hashtableSalutations, ref bool boolFoundFirstName, ref bool boolFoundSalutation,
            ref int intWordCount)
        {
            // extendedCandidates receives what this step collects; the comma and line-break tests
            // below use it to reject a neighbour across punctuation or a line break.
            var wordBefore = DocumentIQ.SlideToWord(term, extendedCandidates, eWordType.AContent, 1, false);
            while (wordBefore != null)
            {
                // The comparison is always against the starting term's Position.Id, not the
                // previous word's. The scan ends as soon as a word outside that position is
                // reached.
                if (term.Position.Id == wordBefore.Position.Id)
                {
                    var valid = false;

                    if (DocumentIQ.CheckIfContains(extendedCandidates, ",") ||
                        DocumentIQ.CheckIfContains(extendedCandidates, DocumentIQ.LINE_BRAKE.ToString()))
                    {
                        valid = false;
                    }
                    else
                    {
                        // A first name must start with an uppercase letter and be found in either
                        // table by normalized text. Salutations are instead matched on their raw
                        // Text.
                        if (wordBefore.IsFirstCharUpper &&
                            (hashtableFirstNamesF.ContainsKey(wordBefore.TextNormalized) ||
                             hashtableFirstNamesM.ContainsKey(wordBefore.TextNormalized)))
                        {
                            boolFoundFirstName = true;
                            valid = true;
                        }
                        else if (hashtableSalutations.ContainsKey(wordBefore.Text))
                        {
                            boolFoundSalutation = true; // MRS, DR, MRS.
                            valid = true;
                        }
                        else if (wordBefore.Uppercase)
                        {
                            // An uppercase word of one letter, or of two characters ending in '.',
                            // is accepted as an initial but sets neither flag. A run made only of
                            // initials therefore leaves the caller's check false.
                            if (wordBefore.Length == 1 ||
                                wordBefore.Length == 2 && wordBefore.CharactersList[1].Character == '.')
                            {
                                valid = true; // H., K, G.
                            }
                        }
                    }

                    if (valid)
                    {
                        // Each accepted word clears the collected list and becomes the new
                        // starting point, so every step sees only what lies between two adjacent
                        // candidates.
                        intWordCount++;
                        extendedCandidates.Clear();
                        wordBefore = DocumentIQ.SlideToWord(wordBefore, extendedCandidates, eWordType.AContent, 1, false);
                    }
                    else
                    {
                        wordBefore = null;
                    }
                }
                else
                {
                    wordBefore = null;
                }
            }

            WordIQ.LogStatus(rootFunction, level, "FindFirstNameAndSalutation_boolFoundFirstName",
                boolFoundFirstName, "ApplySidedFiltersNamesUS", "ApplySidedFiltersNamesUS");
            WordIQ.LogStatus(rootFunction, level, "FindFirstNameAndSalutation_boolFoundSalutation",
                boolFoundSalutation, "ApplySidedFiltersNamesUS", "ApplySidedFiltersNamesUS");
        }

        /// <summary>
        /// Like FindFirstNameAndSalutation, but it steps in the direction given by true, and it
        /// returns the number of accepted words instead of updating a ref counter. Example: from
        /// "John" past "K." and then "Doe", where "Doe" is missing from the last-name table. "K."
        /// is an initial, count 1; "Doe" is capitalized after an initial, so it counts as a last
        /// name, count 2; the method returns 2 with foundLastName true.
        /// </summary>
        private static int FindInitialFirstNameAndLastName(string rootFunction, int level, WordIQ term,
            List<WordIQ> listWordIQExtendCandidates, Hashtable hashtableFirstNamesF,
            Hashtable hashtableFirstNamesM, Hashtable hashtableLastNames, ref bool boolFoundFirstName,
            ref bool boolFoundLastName, ref bool boolFoundInitial)
        {
            var wordCount = 0;

            var wordBefore = DocumentIQ.SlideToWord(term, listWordIQExtendCandidates, eWordType.AContent, 1, true);
            while (wordBefore != null)
            {
                if (term.Position.Id == wordBefore.Position.Id)
                {
                    var valid = false;

                    // Tests run in priority order: punctuation or a line break rejects the word; a
                    // first name wins over a last name; a last name wins over an initial.
                    if (DocumentIQ.CheckIfContains(listWordIQExtendCandidates, ",") ||
                        DocumentIQ.CheckIfContains(listWordIQExtendCandidates, DocumentIQ.LINE_BRAKE.ToString()))
                    {
                        valid = false;
                    }
                    else if ((wordBefore.CapitalizedMixed || wordBefore.Capitalized) &&
                             (hashtableFirstNamesF.ContainsKey(wordBefore.TextNormalized) ||
                              hashtableFirstNamesM.ContainsKey(wordBefore.TextNormalized)))
                    {
                        boolFoundFirstName = true;
                        valid = true;
                    }
                    else if ((wordBefore.CapitalizedMixed || wordBefore.Capitalized) &&
                             hashtableLastNames.ContainsKey(wordBefore.TextNormalized))
                    {
                        boolFoundLastName = true;
                        valid = true;
                    }
                    else if (wordBefore.Uppercase &&
                             (wordBefore.Length == 1 ||
                              wordBefore.Length == 2 && wordBefore.CharactersList[1].Character == '.'))
                    {
                        boolFoundInitial = true;
                        valid = true;
                    }
                    else if (boolFoundInitial)
                    {
                        // Once an initial has been seen, any capitalized or mixed-capitalized word
                        // is taken as the last name, even when it is absent from every table.
                        if (wordBefore.Capitalized || wordBefore.CapitalizedMixed)
                        {
                            boolFoundLastName = true;
                            valid = true;
                        }
                    }

                    if (valid)
                    {
                        wordCount++;
                        listWordIQExtendCandidates.Clear();
                        wordBefore = DocumentIQ.SlideToWord(wordBefore, listWordIQExtendCandidates, eWordType.AContent, 1, true);
                    }
                    else
                    {
                        wordBefore = null;
                    }
                }
                else
                {
                    wordBefore = null;
                }
            }

            WordIQ.LogStatus(rootFunction, level, "FindInitialFirstNameAndLastName_boolFoundFirstName",
                boolFoundFirstName, "ApplySidedFiltersNamesUS", "ApplySidedFiltersNamesUS");
            WordIQ.LogStatus(rootFunction, level, "FindInitialFirstNameAndLastName_boolFoundLastName",
                boolFoundLastName, "ApplySidedFiltersNamesUS", "ApplySidedFiltersNamesUS");
            WordIQ.LogStatus(rootFunction, level, "FindInitialFirstNameAndLastName_boolFoundInitial",
                boolFoundInitial, "ApplySidedFiltersNamesUS", "ApplySidedFiltersNamesUS");

            // Zero means no neighbour was accepted. The caller passes this count back to
            // SlideToWord to re-collect exactly the accepted words.
            return wordCount;
        }
    }
}
