/*
 * Finds where defined terms are introduced in the given paragraphs, using each defined-term
 * description. A Terms description is searched either from its suffix pattern, walking backward
 * from each match, or from its prefix pattern, walking forward; a Tables description goes to a
 * shared table routine. Process reads the shared run data tables of definitions, instances and
 * switched-off instances once and passes them to every search, so each accepted definition lands
 * in the same tables. After a new definition is added, RunReleaseFromResultsTermsInstance searches
 * its story for the term's plural forms and releases words already recorded as instances. Every
 * loop checks ProcessHelpers.Abort and returns early when it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Globalization;
using Symenex.IQ.Build;

namespace Symenex.Filters.PreProcessors
{
	/// <summary>
	/// Pre-processor whose Process method does the work; Id, PreProcessors and RunScope describe it
	/// to the pipeline.
	/// </summary>
	public class LocateTermsDefinitions : IPreProcessor
	{
		/// <summary>
		/// Uses the runtime class name, so a subclass would report its own name.
		/// </summary>
		public string Id
		{
			get { return this.GetType().Name; }
		}

		/// <summary>
		/// Returns a new empty array on every call.
		/// </summary>
		string[] IPreProcessor.PreProcessors
		{
			get { return new string[]{}; }
		}

		public eRunScope RunScope
		{
			get { return eRunScope.PreProcessor; }
		}

		/// <summary>
		/// Nothing is returned; results go into the hashtables held by dataObjectIq under the rd_
		/// keys. Descriptions are handled one at a time, so a definition recorded for an earlier
		/// description is already in hashtableDefinitions when later ones run.
		/// </summary>
		public void Process(DocumentIQ documentIq, List<ParagraphIQ> paragraphsIq, DataObjectIQ dataObjectIq, Dispatcher dispatcher)
		{
			// Only descriptions of type DefinedTerm take part; their subtype chooses the search
			// below.
			List<DescriptionIQ> descriptionsIQ = dataObjectIq.GetRunDescriptions(eDescriptionType.DefinedTerm);
			descriptionsIQ.Sort(PreProcessorsCommon.GetComparisonDescription());
			// Reversing after the sort visits descriptions in the opposite order of the shared
			// comparison. Found words are marked in hashtableDefinitions, so this order can decide
			// which description records a word first.
			descriptionsIQ.Reverse();

			// With no descriptions, the run data is never fetched.
			if (descriptionsIQ.Count <= 0)
			{
				return;
			}

			// All three searches below receive this same mode.
			eCompareType compareType = eCompareType.IdSearch;
			
			// Keys in these tables are word hash codes. hashtableDefinitions stops walks at words
			// already in a definition, and words found in hashtableInstances or
			// hashtableInstancesOff are released when a new definition covers them.
			Hashtable hashtableDefinitions = dataObjectIq.GetRunDataHashtable("rd_hashtableDefinitions");
			Hashtable hashtableInstances = dataObjectIq.GetRunDataHashtable("rd_hashtableInstances");
			Hashtable hashtableInstancesOff = dataObjectIq.GetRunDataHashtable("rd_hashtableInstancesOff");
			// Cast directly, so the run data under this key must already be this dictionary type
			// or the cast throws.
			Dictionary<string, Hashtable> dictionaryTermDefinitionTexts = (Dictionary<string, Hashtable>)dataObjectIq.GetRunData("rd_dictionaryTermDefinitionTexts");
			// Paired punctuation mapping, used only by the prefix search when it meets
			// punctuation.
			Dictionary<string, string> dictionaryPairedPunctuations = DataObjectIQ.GetMirroredDataDictionary_StringString("pd_symenex_pairedpunctuation");

			for (int i = 0; i < descriptionsIQ.Count; i++)
			{
				// Abort is polled between descriptions, leaving definitions already recorded in
				// place.
				if (ProcessHelpers.Abort)
				{
					return;
				}

				// A Terms description without a prefix is searched by its suffix; one with a
				// prefix is searched from the prefix, whether or not it also has a suffix.
				// Subtypes other than Terms and Tables are ignored.
				if (descriptionsIQ[i].DescriptionSubtype == eDescriptionSubType.Terms &&
				    string.IsNullOrEmpty(descriptionsIQ[i].PatternPrefix))
				{
					LocateTermDefinitionsBySuffix(paragraphsIq, descriptionsIQ[i], hashtableDefinitions,
					                              hashtableInstances, hashtableInstancesOff, 
					                              compareType,
					                              dictionaryTermDefinitionTexts, dispatcher);
				}

				else if (descriptionsIQ[i].DescriptionSubtype == eDescriptionSubType.Terms)
				{
					LocateTermsDefinitionsByPrefix(paragraphsIq, descriptionsIQ[i], 
					                               hashtableDefinitions, hashtableInstances,
					                               hashtableInstancesOff,
					                               compareType, dictionaryTermDefinitionTexts, dictionaryPairedPunctuations, dispatcher);
				}

				else if (descriptionsIQ[i].DescriptionSubtype == eDescriptionSubType.Tables)
				{
					// Table descriptions go to the shared routine, with false as its final flag.
					PreProcessorsCommon.LocateTermsDefinitionsInTable(paragraphsIq, descriptionsIQ[i], 
					                                                  hashtableDefinitions,
					                                                  hashtableInstances, hashtableInstancesOff,
					                                                  compareType,
					                                                  dictionaryTermDefinitionTexts,
					                                                  dispatcher, false);
				}
			}
		}

		/// <summary>
		/// Suffix search. Every match of PatternSuffix marks the end of a possible term, and the
		/// sentence words before it are collected right to left into wordsCandidates. The run is
		/// then trimmed at its start, checked against the description's case and formatting rules,
		/// and added as a definition through PreProcessorsCommon.AddDefinedTermFoundBySuffix.
		/// </summary>
		private void LocateTermDefinitionsBySuffix(List<ParagraphIQ> paragraphsIQ, DescriptionIQ descriptionIQ,
		                                           Hashtable hashtableDefinitions, Hashtable hashtableInstances,
		                                           Hashtable hashtableInstancesOff, eCompareType compareType,
		                                           Dictionary<string, Hashtable> dictionaryTermDefinitionTexts, Dispatcher dispatcher)
		{
			// Either quote character may end the previous paragraph right before the suffix.
			string[] quotes = new string[]{DocumentIQ.QUOTE.ToString(CultureInfo.InvariantCulture), DocumentIQ.QUOTE_H.ToString(CultureInfo.InvariantCulture)};

			// Matching words are grouped, so a multi-word suffix counts as one match.
			List<WordIQ> wordsIQ = DocumentIQ.ApplyFilters(paragraphsIQ, descriptionIQ.PatternSuffix, compareType);
			List<GroupWordsIQ> groupsWordsIQ = DocumentIQ.GetGroupWords(wordsIQ, dispatcher);

			if (groupsWordsIQ == null || groupsWordsIQ.Count <= 0)
			{
				return;
			}
			
			Hashtable hashtablePluralTokens1;
			Hashtable hashtablePluralTokens2;
			Hashtable hashtablePluralTokens;
			
			// Note the order of the out arguments: the second fills hashtablePluralTokens and the
			// third fills hashtablePluralTokens2.
			PreProcessorsCommon.FillPluralTokens(out hashtablePluralTokens1, out hashtablePluralTokens, out hashtablePluralTokens2);

			for (int i = 0; i < groupsWordsIQ.Count; i++)
			{
				bool canProcess = true;
				List<WordIQ> wordsCandidates = new List<WordIQ>();
				// schIndex stays 0, so the walk always starts before the first word of the suffix
				// match.
				int schIndex = 0;

				WordIQ currentWordIQ = groupsWordsIQ[i].Words[schIndex].PreviousSentenceWord;
				WordIQ previousParagraphWordIQ = groupsWordsIQ[i].Words[schIndex].PreviousParagraphWord;

				// When the suffix opens its sentence, the walk may still start from the end of the
				// previous paragraph, but only if that word is a quote.
				if (currentWordIQ == null && previousParagraphWordIQ != null && quotes.Contains(previousParagraphWordIQ.Text))
				{
					currentWordIQ = previousParagraphWordIQ;
				}

				while (currentWordIQ != null)
				{
					if (ProcessHelpers.Abort)
					{
						return ;
					}

					int hashCode = currentWordIQ.GetHashCode();

					// A word already recorded in a definition ends the walk, so the run cannot
					// extend into an earlier definition.
					if (hashtableDefinitions.ContainsKey(hashCode))
					{
						break;
					}

					if (currentWordIQ.WordType == eWordType.Word)
					{
						// Words are collected while they fit the description's case. Inserting at
						// index 0 keeps wordsCandidates in document order, although the walk runs
						// backward.
						if (descriptionIQ.Capitalized && (currentWordIQ.Capitalized || currentWordIQ.CapitalizedMixed || currentWordIQ.Uppercase))
						{
							wordsCandidates.Insert(0, currentWordIQ);
						}
						else if (descriptionIQ.Uppercase && currentWordIQ.Uppercase)
						{
							wordsCandidates.Insert(0, currentWordIQ);
						}
						else if (currentWordIQ.Length <= 3 && wordsCandidates.Count > 0)
						{
							// Words of up to three letters are kept only after a term word has
							// been found, so a lowercase joining word such as 'of' in 'Board of
							// Directors' can sit inside a capitalized term. Any such word left at
							// the start is removed by the trimming below.
							wordsCandidates.Insert(0, currentWordIQ);
						}
						else if (currentWordIQ.Length == 4 && wordsCandidates.Count > 0 &&
						         ((descriptionIQ.Capitalized &&
						           currentWordIQ.PreviousSentenceWord != null && currentWordIQ.PreviousSentenceWord.PreviousSentenceWord != null &&
						           (currentWordIQ.PreviousSentenceWord.PreviousSentenceWord.Capitalized || currentWordIQ.PreviousSentenceWord.PreviousSentenceWord.CapitalizedMixed)) ||
						          (descriptionIQ.Uppercase &&
						           currentWordIQ.PreviousSentenceWord != null && currentWordIQ.PreviousSentenceWord.PreviousSentenceWord != null &&
						           currentWordIQ.PreviousSentenceWord.PreviousSentenceWord.Uppercase)) &&
						         currentWordIQ.NextSentenceWord != null && currentWordIQ.NextSentenceWord.WordType == eWordType.Space &&
						         currentWordIQ.NextSentenceWord.NextSentenceWord != null && currentWordIQ.NextSentenceWord.NextSentenceWord.WordType == eWordType.Word &&
						         ((descriptionIQ.Capitalized &&
						           (currentWordIQ.NextSentenceWord.NextSentenceWord.Capitalized || currentWordIQ.NextSentenceWord.NextSentenceWord.CapitalizedMixed ||
						            currentWordIQ.NextSentenceWord.NextSentenceWord.Uppercase)) ||
						          (descriptionIQ.Uppercase && currentWordIQ.NextSentenceWord.NextSentenceWord.Uppercase)))
						{
							// A four-letter word is kept only when a term word already follows it
							// and the word two places before it fits the case. A space and then a
							// word that also fits the case must follow it. Any other word ends the
							// walk.
							wordsCandidates.Insert(0, currentWordIQ);
						}
						else
						{
							break;
						}
					}
					else if (currentWordIQ.WordType == eWordType.Space)
					{
						// Spaces are kept only once a term word has been found, so the space
						// between the term and its suffix is skipped.
						if (wordsCandidates.Count > 0)
						{
							wordsCandidates.Insert(0, currentWordIQ);
						}
					}
					else if (currentWordIQ.WordType == eWordType.Punctuation)
					{
						// Punctuation before any term word is kept when it closes a plural marker.
						// Its first character must be in hashtablePluralTokens1, the word before
						// it in hashtablePluralTokens2, and the first character of the word before
						// that in hashtablePluralTokens.
						if (wordsCandidates.Count == 0 &&
						    hashtablePluralTokens1.ContainsKey(currentWordIQ.Text[0]) &&
						    currentWordIQ.PreviousWord != null && hashtablePluralTokens2.ContainsKey(currentWordIQ.PreviousWord.Text) &&
						    currentWordIQ.PreviousWord.PreviousWord != null &&
						    hashtablePluralTokens.ContainsKey(currentWordIQ.PreviousWord.PreviousWord.Text[0]))
						{
							wordsCandidates.Insert(0, currentWordIQ);
						}

						else if (wordsCandidates.Count > 0 && 
										 hashtablePluralTokens.ContainsKey(currentWordIQ.Text[0]) &&
						         currentWordIQ.NextWord != null && hashtablePluralTokens2.ContainsKey(currentWordIQ.NextWord.TextNormalized) &&
						         currentWordIQ.NextWord.NextWord != null &&
						         hashtablePluralTokens1.ContainsKey(currentWordIQ.NextWord.NextWord.Text[0]))
						{
							// Once words are collected, punctuation is kept when it opens such a
							// marker read forward. The next word's normalized text is checked
							// against hashtablePluralTokens2 and the first character of the word
							// after it against hashtablePluralTokens1.
							wordsCandidates.Insert(0, currentWordIQ);
						}
						else if (currentWordIQ.FirstCharacter.Character == '/' &&
										 currentWordIQ.PreviousSentenceWord != null && 
										 currentWordIQ.PreviousSentenceWord.WordType == eWordType.Word &&
						         (currentWordIQ.PreviousSentenceWord.Uppercase || currentWordIQ.PreviousSentenceWord.Capitalized ||
						          currentWordIQ.PreviousSentenceWord.CapitalizedMixed))
						{
							// A slash is kept when the word before it is capitalized, mixed-case
							// or uppercase, so two term words can be joined by it.
							wordsCandidates.Insert(0, currentWordIQ);
						}
						else if (wordsCandidates.Count > 0)
						{
							// Any other punctuation ends the walk once words are collected; before
							// that it is stepped over.
							break;
						}
					}
					else if (currentWordIQ.WordType != eWordType.Number
					         && currentWordIQ.WordType != eWordType.Keyword
					         && currentWordIQ.WordType != eWordType.Symbol)
					{
						// Numbers, keywords and symbols are stepped over without being added; any
						// other word type ends the walk.
						break;
					}

					currentWordIQ = currentWordIQ.PreviousSentenceWord;
				}

				// canProcess is still true here; only the case checks below can set it false.
				if (canProcess && wordsCandidates.Count > 0)
				{
					PreProcessorsCommon.RemoveLimitersIfExist(wordsCandidates);

					// Trims the start of the term: leading spaces and numbers go, as do leading
					// words of up to three letters that miss the description's case. For example,
					// 'as the Company' under a capitalized description loses 'as', 'the' and their
					// spaces and leaves 'Company'.
					while (wordsCandidates.Count > 0)
					{
						if (ProcessHelpers.Abort)
						{
							return ;
						}

						if (wordsCandidates[0].WordType == eWordType.Space || wordsCandidates[0].WordType == eWordType.Number)
						{
							wordsCandidates.RemoveAt(0);
						}

						else if ((wordsCandidates[0].WordType == eWordType.Word && wordsCandidates[0].Length <= 3) &&
						         (!descriptionIQ.Capitalized || (!wordsCandidates[0].Capitalized &&
						                                         !wordsCandidates[0].Uppercase
						                                         && !wordsCandidates[0].CapitalizedMixed)) &&
						         (!descriptionIQ.Uppercase || (!wordsCandidates[0].Uppercase)))
						{
							wordsCandidates.RemoveAt(0);
						}
						else
						{
							break;
						}
					}

					if (wordsCandidates.Count > 0)
					{
						// An uppercase description rejects the whole run if any word in it is not
						// uppercase.
						if (descriptionIQ.Uppercase)
						{
							for (int ii = 0; ii < wordsCandidates.Count; ii++)
							{
								WordIQ wordIQ = wordsCandidates[ii];
								if (wordIQ.WordType == eWordType.Word && !wordIQ.Uppercase)
								{
									canProcess = false;
									break;
								}
							}
						}
						else if (descriptionIQ.Capitalized)
						{
							// For a capitalized description, lowercase words are tolerated only in
							// the middle of the run.
							for (int ii = 0; ii < wordsCandidates.Count; ii++)
							{
								WordIQ wordIQ = wordsCandidates[ii];
								if (wordIQ.WordType == eWordType.Word && !wordIQ.Capitalized && !wordIQ.CapitalizedMixed &&
								    !wordIQ.Uppercase)
								{
									// A lowercase word rejects the run if it is the last candidate
									// or is longer than three characters. The exception is a
									// four-letter word outside the first two and last two
									// positions whose words two places before and after are
									// capitalized, mixed-case or uppercase.
									if ((ii == wordsCandidates.Count - 1 || wordIQ.Text.Length > 3) &&
									    (wordIQ.Length != 4 || ii <= 1 || ii >= wordsCandidates.Count - 2 ||
									     (!wordIQ.PreviousSentenceWord.PreviousSentenceWord.Capitalized &&
									      !wordIQ.PreviousSentenceWord.PreviousSentenceWord.CapitalizedMixed &&
									      !wordIQ.PreviousSentenceWord.PreviousSentenceWord.Uppercase) ||
									     (!wordIQ.NextSentenceWord.NextSentenceWord.Capitalized && !wordIQ.NextSentenceWord.NextSentenceWord.CapitalizedMixed &&
									      !wordIQ.NextSentenceWord.NextSentenceWord.Uppercase)))
									{
										canProcess = false;
										break;
									}
								}
							}
						}

						// The returned list replaces wordsCandidates, so the checks that follow
						// use whatever this call returns.
						wordsCandidates = PreProcessorsCommon.ProcessWordsBodyIfDescriptionHasFormatting(descriptionIQ, canProcess, wordsCandidates);

						if (canProcess && wordsCandidates.Count > 0)
						{
						  if (PreProcessorsCommon.CanProcessWordsCandidates(wordsCandidates))
						  {
							  if (!PreProcessorsCommon.IsPronoun(wordsCandidates))
							  {
								  bool isAlreadyAdded;

								  // A term already recorded is reported through isAlreadyAdded.
								  GroupWordsIQ groupWordsIQDefinition = PreProcessorsCommon.AddDefinedTermFoundBySuffix(descriptionIQ, hashtableDefinitions, 
											dictionaryTermDefinitionTexts,
											dispatcher, eGroupWordsIQType.Definition, wordsCandidates, out isAlreadyAdded);
								       
								  // A duplicate or an empty group is disposed; only a new,
								  // non-empty definition goes on to release matching instances.
								  if (isAlreadyAdded || groupWordsIQDefinition.Words.Count == 0)
								  {
								    groupWordsIQDefinition.Dispose();
								  }
								  else
								  {
									  RunReleaseFromResultsTermsInstance(hashtableDefinitions,
									                                     hashtableInstances,
											                                 hashtableInstancesOff,
									                                     compareType, dictionaryTermDefinitionTexts, dispatcher,
									                                     groupWordsIQDefinition, true);
								  }
							  }
						  }
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs once a definition is recorded. It searches the definition's story for every form of
		/// the term from DataObjectIQ.PluralizeTerm. For each exact match other than the definition
		/// group, it calls RunReleaseFromResultsTermsInstance on each word recorded in
		/// hashtableInstances or hashtableInstancesOff.
		/// </summary>
		private static void RunReleaseFromResultsTermsInstance(Hashtable hashtableDefinitions, Hashtable hashtableInstances, Hashtable hashtableInstancesOff, eCompareType compareType,
			Dictionary<string, Hashtable> dictionaryTermDefinitionTexts,
		  Dispatcher dispatcher, GroupWordsIQ groupWordsIQDefinition, bool isFoundBySuffix)
		{
			// Only the paragraphs of the story holding the definition's first word are searched,
			// so Words must not be empty.
			List<ParagraphIQ> paragraphs = groupWordsIQDefinition.Words[0].Sentence.Paragraph.Document.StoriesParagraphs[groupWordsIQDefinition.Words[0].Position.StoryType];
						
			List<string> termsPlurals = DataObjectIQ.PluralizeTerm(groupWordsIQDefinition, dictionaryTermDefinitionTexts);

			for (int i = 0; i < termsPlurals.Count; i++)
			{
				List<WordIQ> wordsIQ = DocumentIQ.ApplyFilters(paragraphs, termsPlurals[i], compareType);
				List<GroupWordsIQ> groupsWordsIQ = DocumentIQ.GetGroupWords(wordsIQ, dispatcher);

				for (int ii = 0; ii < groupsWordsIQ.Count; ii++)
				{
					// Groups are told apart by hash code. The matched text must equal the form
					// exactly under case-sensitive ordinal comparison, so a differently cased or
					// longer match is skipped.
					if (groupWordsIQDefinition.GetHashCode() != groupsWordsIQ[ii].GetHashCode() && 
						string.CompareOrdinal(groupsWordsIQ[ii].Text, termsPlurals[i]) == 0)
					{
						// For a suffix-found definition, groups that are themselves keys in
						// hashtableDefinitions are skipped; prefix-found definitions release every
						// match.
						if ((isFoundBySuffix && !hashtableDefinitions.Contains(groupsWordsIQ[ii])) || !isFoundBySuffix)
						{
							for (int j = 0; j < groupsWordsIQ[ii].Words.Count; j++)
							{
								// Only words already recorded as instances, active or switched
								// off, are released.
								if (hashtableInstances.ContainsKey(groupsWordsIQ[ii].Words[j].GetHashCode()) || 
										hashtableInstancesOff.ContainsKey(groupsWordsIQ[ii].Words[j].GetHashCode()))
								{
									groupsWordsIQ[ii].Words[j].RunReleaseFromResultsTermsInstance();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Prefix search. From each match of PatternPrefix, the sentence words after it are
		/// collected left to right until a word breaks the pattern or the sentence ends. With a
		/// suffix, the stop point is checked against it; without one, the end of the run is trimmed
		/// instead. The run is then checked for case, numbering and formatting, trimmed at both
		/// ends and added as a definition.
		/// </summary>
		public void LocateTermsDefinitionsByPrefix(List<ParagraphIQ> paragraphsIQ, DescriptionIQ descriptionIQ, 
			Hashtable hashtableDefinitions, Hashtable hashtableInstances, Hashtable hashtableInstancesOff, eCompareType compareType,
			Dictionary<string, Hashtable> dictionaryTermDefinitionTexts, 
			Dictionary<string, string> dictionaryPairedPunctuations, Dispatcher dispatcher)
		{
			if (ProcessHelpers.Abort)
			{
				return;
			}

			// Key built from the prefix and suffix texts together and handed to
			// AddDefinedTermFoundByPrefix.
			int hashCode = (descriptionIQ.PatternPrefix + descriptionIQ.PatternSuffix).GetHashCode();

			List<GroupWordsIQ> groupsWordsIQ = PreProcessorsCommon.GetGroupTermsPrefix(paragraphsIQ, descriptionIQ.PatternPrefix, compareType, dispatcher);

			if (groupsWordsIQ == null)
			{
				return;
			}
			
			// Matches are handled in document position order.
			groupsWordsIQ.Sort(DocumentIQ.GetComparisonGroupPosition());

			for (int i = 0; i < groupsWordsIQ.Count; i++)
			{
				if (ProcessHelpers.Abort)
				{
				  return ;
				}
				
				bool canProcess = true;

				List<WordIQ> wordsCandidates = new List<WordIQ>();

				// When no start word is returned, nothing is collected and the empty check below
				// skips this match.
				WordIQ currentWordIQ = PreProcessorsCommon.GetNextSentenceWordInTermsFindingByPrefix(groupsWordsIQ[i]);

				if (currentWordIQ != null)
				{
					// When prefix and suffix are the same pattern, a match right after a recorded
					// definition word is taken as the closing side of that definition and skipped.
					if (descriptionIQ.PatternPrefix == descriptionIQ.PatternSuffix && 
							groupsWordsIQ[i].Words[0].PreviousWord != null && 
					    hashtableDefinitions.ContainsKey(groupsWordsIQ[i].Words[0].PreviousWord.GetHashCode()))
					{
						continue;
					}

					bool hasToBreak = false;

					bool descriptionHasSuffix = false;

					if (!string.IsNullOrEmpty(descriptionIQ.PatternSuffix))
					{
						descriptionHasSuffix = true;
					}

					// hasToBreak is set by the cases below and acted on at the end of each pass.
					// The number branch and ProcessPunctuationWhenLookingByPrefix can also move
					// currentWordIQ themselves.
					while (currentWordIQ != null)
					{
						if (ProcessHelpers.Abort)
						{
							return ;
						}

						if (currentWordIQ.WordType == eWordType.Punctuation)
						{
							// When this returns true, the helper has already moved currentWordIQ,
							// so the loop restarts without stepping to the next word.
							if (PreProcessorsCommon.ProcessPunctuationWhenLookingByPrefix(descriptionIQ, descriptionHasSuffix, wordsCandidates, dictionaryPairedPunctuations, ref currentWordIQ, ref hasToBreak))
							{
								continue;
							}
						}

						else if (currentWordIQ.WordType == eWordType.Space)
						{
							// Spaces are kept as they come; reaching the end of the sentence ends
							// the walk.
							wordsCandidates.Add(currentWordIQ);

							if (currentWordIQ.NextSentenceWord == null)
							{
								hasToBreak = true;
							}
						}
					  else if (currentWordIQ.WordType == eWordType.Word)
						{
							// For an uppercase description, the first non-uppercase word empties
							// the run, so no term is found from this prefix.
							if (descriptionIQ.Uppercase)
							{
								if (currentWordIQ.Uppercase)
								{
									wordsCandidates.Add(currentWordIQ);
									if (currentWordIQ.NextSentenceWord == null)
									{
										hasToBreak = true;
									}
								}
								else
								{
									wordsCandidates.Clear();
									hasToBreak = true;
								}
							}
							else if (descriptionIQ.Capitalized)
							{
							  // For a capitalized description, capitalized, mixed-case and
							  // uppercase words are kept, and so is any word of up to three
							  // letters.
							  if (currentWordIQ.Capitalized || currentWordIQ.CapitalizedMixed || currentWordIQ.Uppercase || currentWordIQ.Length <= 3 )
						  	{
									wordsCandidates.Add(currentWordIQ);
									if (currentWordIQ.NextSentenceWord == null)
									{
										hasToBreak = true;
									}
								}
								else if (currentWordIQ.Length == 4 && wordsCandidates.Count > 0 && currentWordIQ.PreviousSentenceWord != null && currentWordIQ.PreviousSentenceWord.WordType == eWordType.Space &&
								    currentWordIQ.PreviousSentenceWord.PreviousSentenceWord != null && currentWordIQ.PreviousSentenceWord.PreviousSentenceWord.WordType == eWordType.Word &&
								    (currentWordIQ.PreviousSentenceWord.PreviousSentenceWord.Capitalized || currentWordIQ.PreviousSentenceWord.PreviousSentenceWord.CapitalizedMixed ||
								     currentWordIQ.PreviousSentenceWord.PreviousSentenceWord.Uppercase) && 
												currentWordIQ.NextSentenceWord != null && currentWordIQ.NextSentenceWord.WordType == eWordType.Space &&
								    currentWordIQ.NextSentenceWord.NextSentenceWord != null && currentWordIQ.NextSentenceWord.NextSentenceWord.WordType == eWordType.Word &&
								    (currentWordIQ.NextSentenceWord.NextSentenceWord.Capitalized || currentWordIQ.NextSentenceWord.NextSentenceWord.CapitalizedMixed ||
								     currentWordIQ.NextSentenceWord.NextSentenceWord.Uppercase))
								{
								  // A four-letter word is kept once the run has started, when a
								  // capitalized, mixed-case or uppercase word sits one space
								  // before it and one space after it.
								  wordsCandidates.Add(currentWordIQ);
								  if (currentWordIQ.NextSentenceWord == null)
								  {
									  hasToBreak = true;
								  }
								}
								else
								{
									// Any other word ends the walk. With a suffix the run is
									// emptied; without one, the words collected so far stand as
									// the term.
									if (descriptionIQ.PatternSuffix.Length > 0)
									{
								    wordsCandidates.Clear();
									}
									hasToBreak = true;
								}
							}
							else
							{
								// Without a case rule every word is kept, with no end-of-sentence
								// test here, so the checks after the walk decide.
								wordsCandidates.Add(currentWordIQ);
							}
						}
						else if (currentWordIQ.WordType == eWordType.Keyword || currentWordIQ.WordType == eWordType.Symbol)
						{
							// Keywords and symbols are stepped over without being added, ending
							// the walk only at the sentence end.
							if (currentWordIQ.NextSentenceWord == null)
							{
								hasToBreak = true;
							}
						}
						else
						{
							// Any other word type, such as a number, ends the walk and steps
							// currentWordIQ back one word, so the stop handling below sees the
							// word before it.
							hasToBreak = true;
							currentWordIQ = currentWordIQ.PreviousSentenceWord;
						}

						if (hasToBreak)
						{
							// With a suffix, CheckIfTermMatchesWhenSuffixIsProcessed decides from
							// the stop word whether the run is a term.
							if (descriptionIQ.PatternSuffix.Length > 0)
							{
								canProcess = PreProcessorsCommon.CheckIfTermMatchesWhenSuffixIsProcessed(canProcess, currentWordIQ, descriptionIQ);
							}
							else
							{
								// Without a suffix, the end of the run is trimmed backward.
								// Trailing spaces, numbers, keywords and symbols go, as do
								// trailing words of up to three letters that miss the
								// description's case.
								while (wordsCandidates.Count > 0)
								{
									if (ProcessHelpers.Abort)
									{
								    return ;
									}

									int index = wordsCandidates.Count - 1;

									if (wordsCandidates[index].WordType == eWordType.Space || wordsCandidates[index].WordType == eWordType.Number
									    || wordsCandidates[index].WordType == eWordType.Keyword || wordsCandidates[index].WordType == eWordType.Symbol)
									{
										wordsCandidates.RemoveAt(index);
									}

									else if ((wordsCandidates[index].WordType == eWordType.Word && wordsCandidates[index].Length <= 3) &&
									         (!descriptionIQ.Capitalized || (!wordsCandidates[index].Capitalized && 
									                                         !wordsCandidates[index].Uppercase
									                                         && !wordsCandidates[index].CapitalizedMixed)) && (!descriptionIQ.Uppercase || (!wordsCandidates[index].Uppercase)))
									{
										wordsCandidates.RemoveAt(index);
									}
									else
									{
										break;
									}
								}
							}

							break;
						}

						currentWordIQ = currentWordIQ.NextSentenceWord;
					}
				}

				// canProcess is true here unless the suffix check above set it false.
				if (canProcess && wordsCandidates.Count > 0)
				{
					// Same uppercase rule as the suffix search: one non-uppercase word rejects the
					// run.
					if (descriptionIQ.Uppercase)
					{
						for (int ii = 0; ii < wordsCandidates.Count; ii++)
						{
							WordIQ wordIQ = wordsCandidates[ii];
							if (wordIQ.WordType == eWordType.Word && !wordIQ.Uppercase)
							{
								canProcess = false;
								break;
							}
						}
					}
					
					else
					{
						// This branch runs for every description that is not uppercase, including
						// one with neither case flag.
						for (int ii = 0; ii < wordsCandidates.Count; ii++)
						{
							if (ProcessHelpers.Abort)
							{
								return ;
							}

							WordIQ wordIQ = wordsCandidates[ii];

							// Only lowercase words longer than three characters are tested; those
							// containing a hyphen or a non-breaking space are let through.
							if (wordIQ.WordType == eWordType.Word && !wordIQ.CapitalizedMixed && 
							    !wordIQ.Capitalized && !wordIQ.Uppercase && wordIQ.Text.Length > 3
							    && !wordIQ.Text.Contains("-") && !wordIQ.Text.Contains(DocumentIQ.SPACE_NONBREAKING))
							{
								// Such a word rejects the run unless it is a four-letter word
								// outside the first two and last two positions whose words two
								// places before and after are capitalized, mixed-case or
								// uppercase.
								if (wordIQ.Length != 4 || ii <= 1 || ii >= wordsCandidates.Count - 2 ||
								    (!wordIQ.PreviousSentenceWord.PreviousSentenceWord.Capitalized &&
								     !wordIQ.PreviousSentenceWord.PreviousSentenceWord.CapitalizedMixed &&
								     !wordIQ.PreviousSentenceWord.PreviousSentenceWord.Uppercase) ||
								    (!wordIQ.NextSentenceWord.NextSentenceWord.Capitalized && !wordIQ.NextSentenceWord.NextSentenceWord.CapitalizedMixed &&
								     !wordIQ.NextSentenceWord.NextSentenceWord.Uppercase))
								{
									canProcess = false;
									break;
								}
							}
						}
					}

					// A single short capitalized or uppercase word, or a single word flagged as a
					// numbering candidate, goes to CheckTermOnNumberingCandidate, whose result
					// replaces canProcess.
					if (wordsCandidates.Count == 1)
					{
						if (wordsCandidates[0].Length <= 3 && (wordsCandidates[0].Capitalized || wordsCandidates[0].Uppercase) || 
						wordsCandidates[0].NumberingCandidate)
						{
							canProcess = PreProcessorsCommon.CheckTermOnNumberingCandidate(canProcess, wordsCandidates[0]);
						}
					}

					// Formatting is checked only when the description asks for bold, underline,
					// italic or a style name; the check's result replaces canProcess.
					if (canProcess && (descriptionIQ.Bold || descriptionIQ.Underline || descriptionIQ.Italic || !string.IsNullOrEmpty(descriptionIQ.StyleName)))
					{
						canProcess = GroupWordsIQ.CheckIfMatchItalicBoldUnderlineStyleNameHiddenFontColorFontHighlight(descriptionIQ, wordsCandidates);
					}
					
					if (canProcess && wordsCandidates.Count > 0)
					{
						// Trims the start: leading non-word entries and leading words that miss
						// the description's case are dropped.
						while (wordsCandidates.Count > 0 &&
						       (wordsCandidates[0].WordType != eWordType.Word ||
						        (descriptionIQ.Capitalized && !wordsCandidates[0].Capitalized && !wordsCandidates[0].CapitalizedMixed && !wordsCandidates[0].Uppercase) ||
						        (descriptionIQ.Uppercase && !wordsCandidates[0].Uppercase)))
						{
						  wordsCandidates.RemoveAt(0);
						}

						// Trims the end: trailing words that miss the description's case are
						// dropped. A trailing non-word entry is also dropped unless it is ')' or
						// ']', has no previous word, or follows a word whose normalized text is
						// 's' or 'es'. For example, a run ending in 'Buyer,' loses the comma.
						while (wordsCandidates.Count > 0 && ((wordsCandidates[wordsCandidates.Count - 1].WordType != eWordType.Word &&
						        wordsCandidates[wordsCandidates.Count - 1].Text != ")" && wordsCandidates[wordsCandidates.Count - 1].Text != "]" &&
						        (wordsCandidates[wordsCandidates.Count - 1].PreviousWord != null  && 
												wordsCandidates[wordsCandidates.Count - 1].PreviousWord.TextNormalized != "s" &&
										    wordsCandidates[wordsCandidates.Count - 1].PreviousWord.TextNormalized != "es"))
										     || (wordsCandidates[wordsCandidates.Count - 1].WordType == eWordType.Word &&
						        ((descriptionIQ.Capitalized && !wordsCandidates[wordsCandidates.Count - 1].Capitalized && !wordsCandidates[wordsCandidates.Count - 1].CapitalizedMixed && !wordsCandidates[wordsCandidates.Count - 1].Uppercase)
						         || (descriptionIQ.Uppercase && !wordsCandidates[wordsCandidates.Count - 1].Uppercase)))))
						{
							wordsCandidates.RemoveAt(wordsCandidates.Count - 1);
						}
						
						if (wordsCandidates.Count > 0)
						{
						  if (PreProcessorsCommon.CanProcessWordsCandidates(wordsCandidates))
						  {
							  if (!PreProcessorsCommon.IsPronoun(wordsCandidates))
							  {
								  bool isAlreadyAdded;

								  // The prefix match group, the trimmed run and the pattern key
								  // all go to AddDefinedTermFoundByPrefix.
								  GroupWordsIQ groupWordsIQDefinition = PreProcessorsCommon.AddDefinedTermFoundByPrefix(groupsWordsIQ[i], wordsCandidates,
							                                                                                          descriptionIQ, hashCode,
							                                                                                          eGroupWordsIQType.Definition,
							                                                                                          hashtableDefinitions,
							                                                                                          dictionaryTermDefinitionTexts,
							                                                                                          dispatcher, out isAlreadyAdded);
								       
								  // Unlike the suffix search there is no empty-group test. A
								  // duplicate is disposed; a new definition releases matching
								  // instances with isFoundBySuffix false.
								  if (isAlreadyAdded)
								  {
								        groupWordsIQDefinition.Dispose();
								  }
								  else
								  {
									  RunReleaseFromResultsTermsInstance(hashtableDefinitions, hashtableInstances, hashtableInstancesOff, compareType, 
									                                     dictionaryTermDefinitionTexts, dispatcher, groupWordsIQDefinition, false);
								  }
							  }
						  }
						}
					}
				}
			}
		}
	}
}
