/*
 * Finds UK postal addresses that end at a candidate term and files each one under the trigger
 * category that produced it. The file also holds helpers that extend a trigger with a bracketed or
 * "of"-year suffix, and that test how two word groups are separated. ApplySidedFiltersAddressUK
 * walks the terms from last to first and builds a paragraph-wide group from each one. It asks
 * FindCountryPostCodeAndPostalCity for country, postcode and city anchors, then widens the group
 * to the paragraphs holding those anchors and validates it. An accepted group is handed to
 * termsByCategory, its words join a processed list so later candidates cannot reuse them, and its
 * terms leave the terms list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Xml.XPath;
using Microsoft.Win32.SafeHandles;
using Symenex.Filters.Patterns;
using Symenex.IQ.Build;
using Symenex.IQ.Extensions;
using Symenex.Logging;

namespace Symenex.Filters.PreProcessors
{
  //Carefull about the use of white spaces and parenthesis in your address queer. 
  // Try to apply addres trigger over controls, fieldCodes and spaces
  //Requirements:
  //1. Each address trigger could have 4 lines depending on the country
  //2. First we must find the country and after that we need to go back to find post code and post city. Some trigger must have Post Code and post City together
  //3. Address trigger validations depends on the country format


  public partial class TermsUsedNotDefined : IPreProcessor
  {
    #region "Private methods"

      /// <summary>
      /// Returns true when follower comes right after candidate in one of four layouts, matched
      /// backwards from follower's first word: "candidate, follower", "candidate, and follower",
      /// "candidate follower", or "(candidate) follower". The patterns are rebuilt on every call
      /// because each one embeds the candidate's own words.
      /// </summary>
      private static bool PrecedesWithSpaceOrParenthesesOrComma(GroupWordsIQ candidate, GroupWordsIQ follower)
      {
        // Walking back from the follower: a space, then a comma, then the candidate's last word.
        IWordPattern wpatSpaceParenthesisCommaPrecedesSpaceOrControlCandidate = new PatternBuilder().PreviousWord().IsSpace().PreviousWord().IsAPunctuation(DocumentIQ.COMA).PreviousWord().IsEqualTo(candidate.LastWord).Build();
        // Requires "and" before the space, then appends the comma pattern, so the walk continues
        // through ", " to the candidate.
        IWordPattern wpatSpaceParenthesisCommaOrAndPrecedesSpaceOrControlCandidate = new PatternBuilder().PreviousWord().IsSpace().PreviousWord().IsEqualTo("and").AppendPattern(wpatSpaceParenthesisCommaPrecedesSpaceOrControlCandidate).Build();
        // A single space directly after the candidate's last word.
        IWordPattern wpatSpaceOrParenthesisPrecedesSpaceOrControlCandidate = new PatternBuilder().PreviousWord().IsSpace().PreviousWord().IsEqualTo(candidate.LastWord).Build();
        // Together with the open-parenthesis check on candidate.FirstWord below, this matches a
        // candidate wrapped in brackets and followed by a space.
        IWordPattern wpatSpaceOrParenthesisPrecedesSpaceAndCandidateIsInsideParenthesis = new PatternBuilder().PreviousWord().IsSpace().PreviousWord().IsAPunctuation(DocumentIQ.CLOSE_PARENTHESIS).PreviousWord().IsEqualTo(candidate.LastWord).Build();
        IWordPattern wpatPrecedesWithOpenParenthesis = new PatternBuilder().PreviousWord().IsAPunctuation(DocumentIQ.OPEN_PARENTHESIS).Build();

        // Only the follower's first word is tested; the bracket case needs both the closing and
        // the opening patterns to hold.
        bool match = (wpatSpaceParenthesisCommaPrecedesSpaceOrControlCandidate.Match(follower.FirstWord)
          || wpatSpaceParenthesisCommaOrAndPrecedesSpaceOrControlCandidate.Match(follower.FirstWord)
          || wpatSpaceOrParenthesisPrecedesSpaceOrControlCandidate.Match(follower.FirstWord)
          || (wpatSpaceOrParenthesisPrecedesSpaceAndCandidateIsInsideParenthesis.Match(follower.FirstWord) && wpatPrecedesWithOpenParenthesis.Match(candidate.FirstWord)));

        return match;
      }

      /// <summary>
      /// Extends groupWord past the first word whose text equals stringTrigger with a year-style
      /// suffix, and returns true when the group was extended. The substring test on
      /// stringGroupWord is only a quick filter; the word scan then needs an exact text match and
      /// keeps the first one found. Success is logged except on the bracket shortcut, and failure
      /// is always logged.
      /// </summary>
      private static bool AddYearPostfixIfTriggerMatches(string rootFunction, int level, string stringGroupWord, string stringTrigger, GroupWordsIQ groupWord, string filter)
      {
        // Nested helper calls log one level deeper than this method.
        int localLevel = level + 1;
        // Next functions are designed to exit if someone is not valid
        if (stringGroupWord.Contains(stringTrigger))
        {
          // Current trigger position

          bool foundTrigger = false;
          int foundIndex = 0;

          for (int j = 0; j < groupWord.Words.Count; j++)
          {
            string wordText = groupWord.Words[j].Text;
            if (wordText.Equals(stringTrigger))
            {
              foundTrigger = true;
              foundIndex = j;
              break;
            }
          } // End For 

          if (foundTrigger) // trigger is on given word group
          {


            // Best Case Scenario: FieldCodes + (ACT NNNN)
            // Collects all elements before eventually rejecting them
            List<WordIQ> wordsFound = new List<WordIQ>();
            // Scanning starts at the word after the trigger, within the same paragraph.
            WordIQ word = groupWord.Words[foundIndex].NextParagraphWord; // Current Word on indentation analysis

            // Shortcut: punctuation followed by "(" after the trigger, the group already ending in
            // ")", and after that group end a punctuation word followed by a word of pattern
            // "NNNN".
            if ((word.WordType == eWordType.Punctuation) && (word.NextWord != null) && (word.NextWord.Text == DocumentIQ.OPEN_PARENTHESIS.ToString(CultureInfo.InvariantCulture))
              && (groupWord.LastWord.Text == DocumentIQ.CLOSE_PARENTHESIS.ToString(CultureInfo.InvariantCulture))
              && (groupWord.LastWord.NextWord != null) && (groupWord.LastWord.NextWord.WordType == eWordType.Punctuation) && (groupWord.LastWord.NextWord.NextWord != null) && (groupWord.LastWord.NextWord.NextWord.Pattern == "NNNN"))
            {
              // Both calls read LastWord.NextWord; if AddWord moves LastWord to the added word,
              // the second call picks up the "NNNN" word after the punctuation.
              groupWord.AddWord(groupWord.LastWord.NextWord);
              groupWord.AddWord(groupWord.LastWord.NextWord);
              return true;
            }


            // The flags mark stages in order: a space, then "of", then a second space, then a
            // number, with control and field-code words stepped over between stages. Example:
            // trigger, space, "of", space, "1998" reaches numericOK. Trigger, space, "2006" also
            // succeeds, at the "of" stage, where no length check applies.
            bool spaceOK = false;
            bool ofOK = false;
            bool spaceOK2 = false;
            bool numericOK = false;
            while (word != null)
            {
              // Every visited word is collected, including skipped controls and the closing
              // number, and all of them are appended only on success.
              wordsFound.Add(word);
              if (!spaceOK)
              {
                // Before the first space, anything other than a space, control or field code ends
                // the scan.
                if (WordIQ.TypeASpace(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches"))
                {
                  spaceOK = true;
                  word = word.NextParagraphWord;
                }
                else if (WordIQ.TypeAControl(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches") || WordIQ.TypeAFieldCode(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches"))
                {
                  word = word.NextParagraphWord;
                }
                else
                {
                  break;
                }
              }
              else // spaceOK
              {
                if (!ofOK)
                {
                  // A content word at this stage decides the outcome: "of" advances, a numeric
                  // word succeeds at once, and any other word fails.
                  if (WordIQ.TypeAContent(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches"))
                  {
                    if (WordIQ.WordIsOf(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches"))
                    {
                      ofOK = true;
                      word = word.NextParagraphWord;
                    }
                    //Detected "Act": Does not contain stuff in the middle
                    else if (WordIQ.IsNumeric(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches"))
                    {
                      numericOK = true;
                      break;
                    }
                    else
                    {
                      break;
                    }
                  }
                  else if (WordIQ.TypeAControl(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches")
                    || WordIQ.TypeAFieldCode(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches"))
                  {
                    word = word.NextParagraphWord;
                  }
                  else
                  {
                    break;
                  }
                }
                else //ofOK
                {
                  if (!spaceOK2)
                  {
                    // Same rule as the first stage, now for the space that must follow "of".
                    if (WordIQ.TypeASpace(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches"))
                    {
                      spaceOK2 = true;
                      word = word.NextParagraphWord;
                    }
                    else if (WordIQ.TypeAControl(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches")
                      || WordIQ.TypeAFieldCode(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches"))
                    {
                      word = word.NextParagraphWord;
                    }
                    else
                    {
                      break;
                    }
                  }
                  else
                  {
                    // spaceOK2
                    if (spaceOK2 && WordIQ.TypeAContent(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches"))
                    {
                      //Detected "Act": Does not contain stuff in the middle
                      if (WordIQ.IsNumeric(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches")
                        && LengthIs4(rootFunction, localLevel, word, "AddYearPostfixIfTriggerMatches"))
                      {
                        // Reached only for a numeric word of exactly four characters after "of",
                        // e.g. "1998"; "19981" is a content word that is neither control nor field
                        // code, so it stops the scan.
                        numericOK = true;
                        break;
                      }
                      else if (WordIQ.TypeAControl(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches")
                        || WordIQ.TypeAFieldCode(rootFunction, localLevel, word, filter, "AddYearPostfixIfTriggerMatches"))
                      {
                        word = word.NextParagraphWord;
                      }
                      else
                      {
                        break;
                      }
                    }
                    else
                    {
                      // In the last stage, non-content words such as further spaces or punctuation
                      // are stepped over until a content word decides or the paragraph runs out
                      // and word becomes null.
                      word = word.NextParagraphWord;
                    }
                  } // End 3rd else space
                }// End 2nd else space
              } // End 1st else space
            } // End While

            // When the loop ends without a number, whether by break or by running off the
            // paragraph, nothing is added and the failure log below runs.
            if (numericOK)
            {
              // Best Case Scenario "Act"
              foreach (var item in wordsFound)
              {
                groupWord.AddWord(item);
              }
              WordIQ.LogStatus(rootFunction, level, groupWord, null, "AddYearPostfixIfTriggerMatches_\"Act\"", true, "ApplySidedFiltersActs", "ApplySidedFiltersActs");
              return true;
            }
          } // End If (foundTrigger)
        }// End contains trigger

        // Reached when the trigger text is absent, no word matches it exactly, or the suffix did
        // not end in a number.
        WordIQ.LogStatus(rootFunction, level, groupWord, null, "AddYearPostfixIfTriggerMatches_\"" + stringTrigger + "\"", false, "ApplySidedFiltersActs", "ApplySidedFiltersActs");
        return false;
      }

      /// <summary>
      /// Logs and returns whether the word has exactly four characters; this is the year-length
      /// check after "of".
      /// </summary>
      private static bool LengthIs4(string rootFunction, int level, WordIQ word, string callingFunction)
      {
        bool length4Found = (word.Length == 4);
        WordIQ.LogStatus(rootFunction, level, word, "LengthIs4", length4Found, "ApplySidedFiltersActs", callingFunction);
        return (word.Length == 4);
      }

      /// <summary>
      /// For each term, tries every trigger category except the country list, and every collection
      /// within that category. The first validated address is added under that category's key,
      /// which ends the search for that term. Because the key is recorded as soon as any anchor is
      /// found, the search also stops after the first category whose collections produced an
      /// anchor, even when none of them validated.
      /// </summary>
      private static void ApplySidedFiltersAddressUK(string rootFunction, int level, List<WordIQ> terms, SortedList<string, List<GroupWordsIQ>> termsByCategory, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryTriggers, Dispatcher dispatcher, Hashtable hashtableProcessed, Hashtable hashtableDefinitions)
      {
        //Possesives will not be added as address
        Hashtable possessiveLastNames = DataObjectIQ.GetData("PossessiveLastNames") as Hashtable ?? new Hashtable();
        // These name tables fall back to empty Hashtables, so a missing list never passes null to
        // the name check.
        Hashtable possessiveFirstMnames = DataObjectIQ.SideFilters[eSideFilterType.PreProcessor]["FirstM"][eSideFilterTriggersCollectionType.Full] as Hashtable ?? new Hashtable();
        Hashtable possessiveFirstFnames = DataObjectIQ.SideFilters[eSideFilterType.PreProcessor]["FirstF"][eSideFilterTriggersCollectionType.Full] as Hashtable ?? new Hashtable();
            Hashtable salutations = DataObjectIQ.SideFilters[eSideFilterType.PreProcessor]["Salutations"][eSideFilterTriggersCollectionType.Full] as Hashtable ?? new Hashtable();
        //Actualize Level
        int localLevel = level + 1;

        // Sorting by position before the backward loop makes index i move from the last term in
        // the document to the first.
        terms.Sort(DocumentIQ.GetComparisonWordPosition());

        List<WordIQ> processedWords = new List<WordIQ>();

        // Words already grouped in any category start out as processed, so a new address cannot
        // take words from an existing group.
        processedWords.AddRange(termsByCategory.SelectMany(gws => gws.Value).SelectMany(gw => gw.Words));

        // The country lookup comes from the Full collection of the country trigger; it stays null
        // when that trigger is absent or its collection is not a Hashtable.
        Hashtable hashtableCountry = null;
        if (dictionaryTriggers.ContainsKey(_UK_Country_Address))
        {
          hashtableCountry = dictionaryTriggers[_UK_Country_Address][eSideFilterTriggersCollectionType.Full] as Hashtable;
        }

        // The country trigger only supplies the lookup above, so it is left out of the categories
        // tried as address types.
        Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryTriggersWithoutCountryAddress = dictionaryTriggers.Where(d => d.Key != _UK_Country_Address).ToDictionary(k => k.Key, v => v.Value);

        // Going backwards keeps the earlier, unvisited indices valid when an accepted group
        // removes terms at or after i; i is also passed by ref to the removal step so it can be
        // adjusted.
        for (int i = terms.Count - 1; i >= 0; i--)
        {
          GroupWordsIQ groupWordAddressCandidate = new GroupWordsIQ(terms[i], eGroupWordsIQType.WordsAsParagraph, dispatcher);
          // Cleared once the group is handed to termsByCategory, which then keeps it; otherwise
          // the last candidate built for this term is disposed after the loops.
          bool disposeGWI = true;

          Common.LogWord(rootFunction, level, terms[i], "ApplySidedFiltersAddressUK", "##StartingProcess##_Address_candidate");
          string countyMatchTriggerInside = String.Empty;
          foreach (KeyValuePair<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryEntry in dictionaryTriggersWithoutCountryAddress)
          {
            // The enumerator is a struct and is disposed in the finally block; it is passed by
            // value to the finder, which reads only its Current entry.
            Dictionary<eSideFilterTriggersCollectionType, object>.Enumerator enumerateDictionaryTriggersCollectionType = dictionaryEntry.Value.GetEnumerator();
            try
            {
              while (enumerateDictionaryTriggersCollectionType.MoveNext())
              {
                WordIQ wordIQCountryCandidate = null;
                WordIQ wordIQPostalCodeCandidate = null;
                WordIQ wordIQPostCityCandidate = null;
                FindCountryPostCodeAndPostalCity(rootFunction, localLevel, dispatcher, hashtableCountry, enumerateDictionaryTriggersCollectionType, ref groupWordAddressCandidate, ref wordIQCountryCandidate, ref wordIQPostalCodeCandidate, ref wordIQPostCityCandidate, "ApplySidedFiltersAddressUK");


                // With no anchor at all there is nothing to extend around, so this collection is
                // skipped without recording the category key.
                if (wordIQCountryCandidate == null && wordIQPostalCodeCandidate == null && wordIQPostCityCandidate == null)
                {
                  LogSkipMessageForAddress(rootFunction, localLevel, "ApplySidedFiltersAddressUK", "ApplySidedFiltersAddressUK", terms[i]);
                  continue;
                }

                List<WordIQ> wordList = new List<WordIQ>();

                // Used as a set of paragraph indexes (the values are null) that the extended
                // address must cover; anchors in the same paragraph collapse to one entry.
                Hashtable mustHaveParagraphIndexes = new Hashtable();

                if (wordIQPostCityCandidate != null)
                {
                  mustHaveParagraphIndexes[wordIQPostCityCandidate.Position.ParagraphIndex] = null;
                }

                if (wordIQPostalCodeCandidate != null)
                {
                  mustHaveParagraphIndexes[wordIQPostalCodeCandidate.Position.ParagraphIndex] = null;
                }

                if (wordIQCountryCandidate != null)
                {
                  mustHaveParagraphIndexes[wordIQCountryCandidate.Position.ParagraphIndex] = null;
                }

                FindAndUpdateExtendedCandidatesOfAddress(rootFunction, localLevel, groupWordAddressCandidate, wordList, mustHaveParagraphIndexes, "ApplySidedFiltersAddressUK");

                // wordList starts empty before the extension call and is put in document order
                // here.
                wordList.Sort(DocumentIQ.GetComparisonWordPosition());

                // Leading spaces, punctuation and other non-content words are dropped so the
                // address starts on a content word; a list with no content words ends up empty.
                while (wordList.Count > 0 && wordList[0].WordType != eWordType.Content)
                {
                  wordList.RemoveAt(0);
                }

                // A reversed copy goes to the width update, so wordList itself stays in document
                // order for the validation below.
                List<WordIQ> wordListReverseAddress = new List<WordIQ>(wordList);
                wordListReverseAddress.Reverse();

                //Recalculate groupWordAddress
                UpdateAddressWithExtendedCandidatesIfLessThanMaxAddressWidth(rootFunction, "ApplySidedFiltersAddressUK", localLevel, wordListReverseAddress, groupWordAddressCandidate, "ApplySidedFiltersAddressUK");

                // Recorded even when validation then fails, which is what stops the category loop
                // after this collection loop ends.
                countyMatchTriggerInside = dictionaryEntry.Key;

                //End Validation
                if (!string.IsNullOrEmpty(countyMatchTriggerInside) && IsValidAddress_UK(rootFunction, localLevel, wordList, wordIQPostalCodeCandidate, "ApplySidedFiltersAddressUK", "ApplySidedFiltersAddressUK"))
                {
                  // Accepted only when none of the words belong to an earlier group, none is a
                  // word of a definition, and the capitalised content words are not all names or
                  // salutations.
                  if (groupWordAddressCandidate.Words.All(w => !processedWords.Contains(w))
                    && !IsOverlapWithDefinitions(groupWordAddressCandidate.Words, hashtableDefinitions)
                    && !IsAllCapitalizedContentWordsFromNames(groupWordAddressCandidate.Words, possessiveLastNames, possessiveFirstMnames, possessiveFirstFnames, salutations))
                  {
                    UpdateAddressAndAddToTermsByCategory(rootFunction, "ApplySidedFiltersAddressUK", level, termsByCategory, countyMatchTriggerInside, groupWordAddressCandidate);
                    //Add IqList words to IgnoreProcessedWord List
                    processedWords.AddRange(groupWordAddressCandidate.Words);

                    //Removes terms that are part of the group
                    RemoveTermsThatArePartOfTheGroup(rootFunction, localLevel, terms, i, groupWordAddressCandidate);

                    //Removes CategoryCandidate Words from Terms and Add it to dictionary Processed Words
                    RemoveCategoryCandidateWordsFromTermsAndAddToProcessed(rootFunction, "ApplySidedFiltersAddressUK", localLevel, terms, hashtableProcessed, ref i, groupWordAddressCandidate, "ApplySidedFiltersAddressUK");

                    // The group now belongs to termsByCategory and must not be disposed; the break
                    // leaves the collection loop with the key set, so the category loop ends too.
                    disposeGWI = false;

                    break;
                  }
                } // End If (countyMatchTriggerInside != null)

                //if a Match is not found, address candidate is rebuilt
                if (!string.IsNullOrEmpty(countyMatchTriggerInside))
                {
                  // The finders and the width update can change the candidate through ref, so the
                  // next collection starts from a fresh group built from the same term.
                  groupWordAddressCandidate = new GroupWordsIQ(terms[i], eGroupWordsIQType.WordsAsParagraph, dispatcher);
                }
              } // End While enumerateDictionaryTriggersCollectionType
            }
            finally
            {
              enumerateDictionaryTriggersCollectionType.Dispose();
            }
            // Leaves the category loop after the first category that reached validation, whether
            // or not it was accepted.
            if (!string.IsNullOrEmpty(countyMatchTriggerInside))
            {
              break;
            }
          } // End For dictionaryEntry

          // Only the current candidate is disposed here.
          if (disposeGWI)
          {
            groupWordAddressCandidate.Dispose();
          }
        }// End Loop Terms
      }

      /// <summary>
      /// Returns true as soon as any word's hash code is a key of hashtableDefinitions; a null or
      /// empty table means no overlap. The lookup depends on the table being keyed by the words'
      /// GetHashCode values.
      /// </summary>
      private static bool IsOverlapWithDefinitions(List<WordIQ> words, Hashtable hashtableDefinitions)
      {
        if (hashtableDefinitions != null && hashtableDefinitions.Count > 0)
        {
          for (int j = words.Count - 1; j >= 0; j--)
          {
            WordIQ iqWord = words[j];

            if (hashtableDefinitions.ContainsKey(iqWord.GetHashCode()))
            {
              return true;
            }
          }
        }

        return false;
      }

      /// <summary>
      /// The message is formatted only when logging is enabled, so skipped candidates need no
      /// formatting otherwise.
      /// </summary>
      private static void LogSkipMessageForAddress(string rootFunction, int localLevel, string filter, string callingFunction, WordIQ word)
      {
        if (DataObjectIQ.LoggingEnabled)
        {
          var message = WordIQ.GetFormattedMessageWithFilterAndWord(rootFunction, localLevel, word, filter, callingFunction, "SkippingAddress", true);
          Logger.Write(message);
        }
      }

      /// <summary>
      /// Finds the address anchors starting from the candidate's last word. The country is sought
      /// first; then the postcode, from the country or from the last word; then the city, from the
      /// postcode, the country, or the word after the last word. Results come back through the ref
      /// parameters. groupWordAddressCandidate is passed by ref to FindCountry_UK, so the group may
      /// be replaced before the postcode and city searches read it.
      /// </summary>
      private static void FindCountryPostCodeAndPostalCity(string rootFunction, int level, Dispatcher dispatcher, Hashtable hashtableCountry, Dictionary<eSideFilterTriggersCollectionType, object>.Enumerator enumeratorCollectionType,
        ref GroupWordsIQ groupWordAddressCandidate, ref WordIQ wordIQCountryCandidate, ref WordIQ wordIQPostalCodeCandidate, ref WordIQ wordIQPostCityCandidate, string filter)
      {
        int localLevel = level + 1;

        //First look for Coutry Candidats
        wordIQCountryCandidate = FindCountry_UK(rootFunction, localLevel, groupWordAddressCandidate.Words[groupWordAddressCandidate.Words.Count - 1], hashtableCountry, ref groupWordAddressCandidate, dispatcher, "FindCountryPostCodeAndPostalCity");

        //Admit 2 Cases: There is a country or not so post Code follows Address
        
        if (wordIQCountryCandidate != null)
        {
          // The flag is false when searching from a found country and true when searching from the
          // group's last word.
          wordIQPostalCodeCandidate = FindPostalCode_UK(rootFunction, localLevel, wordIQCountryCandidate, groupWordAddressCandidate, false, filter, "FindCountryPostCodeAndPostalCity");
          
          if (wordIQPostalCodeCandidate != null)
          {
            wordIQPostCityCandidate = FindPostCity_UK(rootFunction, localLevel, wordIQPostalCodeCandidate, groupWordAddressCandidate, enumeratorCollectionType.Current, filter, "FindCountryPostCodeAndPostalCity");
          }
          else
          {
            // Without a postcode, the city is sought relative to the country.
            wordIQPostCityCandidate = FindPostCity_UK(rootFunction, localLevel, wordIQCountryCandidate, groupWordAddressCandidate, enumeratorCollectionType.Current, filter, "FindCountryPostCodeAndPostalCity");
          }

        }
        else
        {
          // With no country, the postcode search starts at the group's last word, which is the
          // term itself when the group was freshly built.
          wordIQPostalCodeCandidate = FindPostalCode_UK(rootFunction, localLevel, groupWordAddressCandidate.Words[groupWordAddressCandidate.Words.Count - 1], groupWordAddressCandidate, true, filter, "FindCountryPostCodeAndPostalCity");

          if (wordIQPostalCodeCandidate != null)
          {
            wordIQPostCityCandidate = FindPostCity_UK(rootFunction, localLevel, wordIQPostalCodeCandidate, groupWordAddressCandidate, enumeratorCollectionType.Current, filter, "FindCountryPostCodeAndPostalCity");
          }
          else
          {
            // With neither a country nor a postcode, the city search starts at the word right
            // after the group's last word.
            wordIQPostCityCandidate = FindPostCity_UK(rootFunction, localLevel, groupWordAddressCandidate.Words[groupWordAddressCandidate.Words.Count - 1].NextWord, groupWordAddressCandidate, enumeratorCollectionType.Current, filter, "FindCountryPostCodeAndPostalCity");
          }

        }
      }

    #endregion
    }
}
