/*
 * Finds defined-term candidates in sentences and tables, using the run's term-definition
 * descriptions, and adds them as definitions of the capitalized-definition group type. Process
 * orders the descriptions, then sends each sentence description either to a forward walk from a
 * matched prefix or to a backward walk from a matched suffix, and sends each table description to
 * a shared helper. Both walks build a list of body words, trim it, and drop it on casing,
 * formatting, punctuation, pronoun or already-known checks. The definitions, instances and
 * instances-off hashtables from the run data are keyed by word hash code and passed to every walk,
 * so a body word found in any of them stops the candidate.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Threading;
using Symenex.IQ.Build;


namespace Symenex.Filters.PreProcessors
{
	public class LocateTermsDefintionsUncapitalized : IPreProcessor
	{
		public string Id
		{
			get
			{
			    return GetType().Name;
			}
		}
		public string[] PreProcessors
		{
			get
			{
			    // Names of other preprocessors, matched by string. A new array is built on every
			    // get, so callers cannot change a shared copy.
			    string[] preProcessors = { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP" };
			    return preProcessors;
			}
		}
		public eRunScope RunScope
		{
			get
			{
			    return eRunScope.RunScopeAllSolutions;
			}
		}
		public void Process(DocumentIQ documentIQ, List<ParagraphIQ> paragraphsIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
		{
			eCompareType compareType = eCompareType.CompareExact;
			// Only descriptions of the term-definitions type are handled here.
			var descriptionsIQ = dataObjectIQ.GetRunDescriptions(eDescriptionType.TermDefinitions);
			descriptionsIQ.Sort(PreProcessorsCommon.GetComparisonDescription());
			// Reverse turns the ascending order from the common comparison into descending order,
			// so descriptions that compare higher are tried first. Words they claim then block
			// later descriptions.
			descriptionsIQ.Reverse();
			if (descriptionsIQ != null && descriptionsIQ.Count > 0)
			{
				var hashtableTermDefinitions = dataObjectIQ.GetRunDataHashtable("rd_hashtableDefinitions");
				var hashtableTermInstances = dataObjectIQ.GetRunDataHashtable("rd_hashtableInstances");
				var hashtableTermInstancesOff = dataObjectIQ.GetRunDataHashtable("rd_hashtableInstancesOff");
                // Per-term definition texts are passed to the add helpers. The paired-punctuation
                // dictionary feeds IsCandidateBetweenPunctuations.
                var dictionaryTermDefinitionTexts = (Dictionary<string, Hashtable>)dataObjectIQ.GetRunData("rd_dictionaryTermDefinitionTexts");
                var dictionaryPairedPunctuations = DataObjectIQ.GetMirroredDataDictionary_StringString("pd_symenex_pairedpunctuation");

				for (int i = 0; i < descriptionsIQ.Count; i++)
				{
					// The abort flag is checked in every loop so a cancelled run stops between
					// candidates.
					if (ProcessHelpers.Abort)
						return;
					// Sentence descriptions with no prefix can only be anchored on their suffix,
					// so they take the backward walk. Sentence descriptions with a prefix take the
					// forward walk. Subtypes other than sentence and table are ignored.
					if (descriptionsIQ[i].DescriptionSubtype == eDescriptionSubType.DescriptionSubTypeWordsLocatedInSentence && string.IsNullOrEmpty(descriptionsIQ[i].PatternPrefix))
					{
						LocateTermDefinitionsBySuffix(paragraphsIQ, descriptionsIQ[i], hashtableTermDefinitions, hashtableTermInstances, hashtableTermInstancesOff, compareType, dictionaryTermDefinitionTexts,
							dictionaryPairedPunctuations, dispatcher);
					}
					else if (descriptionsIQ[i].DescriptionSubtype == eDescriptionSubType.DescriptionSubTypeWordsLocatedInSentence)
					{
						LocateTermsDefinitionsByPrefix(paragraphsIQ, descriptionsIQ[i], hashtableTermDefinitions, hashtableTermInstances, hashtableTermInstancesOff, compareType, dictionaryTermDefinitionTexts,
							dictionaryPairedPunctuations, dispatcher);
					}
					else if (descriptionsIQ[i].DescriptionSubtype == eDescriptionSubType.DescriptionSubTypeWordsLocatedInTable)
					{
						// The trailing true is passed on to the shared table helper unchanged.
						PreProcessorsCommon.LocateTermsDefinitionsInTable(paragraphsIQ, descriptionsIQ[i], hashtableTermDefinitions, hashtableTermInstances, hashtableTermInstancesOff, compareType, dictionaryTermDefinitionTexts, dispatcher,true);
					}
				}
			}
		}
		private void LocateTermsDefinitionsByPrefix(List<ParagraphIQ> paragraphsIQ, DescriptionIQ descriptionIQ, Hashtable hashtableDefinitions, Hashtable hashtableInstances, Hashtable hashtableInstancesOff, eCompareType compareType, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts,
			Dictionary<string, string> dictionaryPairedPunctuations, Dispatcher dispatcher)
		{
			// The hash of prefix and suffix joined together identifies the pattern for
			// AddDefinedTermFoundByPrefix.
			var normalizedPatternHashCode = (descriptionIQ.PatternPrefix + descriptionIQ.PatternSuffix).GetHashCode();
            var groupCandidatePrefixWords = PreProcessorsCommon.GetGroupTermsPrefix(paragraphsIQ, descriptionIQ.PatternPrefix, compareType, dispatcher);
			if (groupCandidatePrefixWords != null)
			{
				// Groups are handled in document position order, so an earlier match can claim
				// words before a later one is checked.
				groupCandidatePrefixWords.Sort(DocumentIQ.GetComparisonGroupPosition());
				for (int i = 0; i < groupCandidatePrefixWords.Count; i++)
				{
					if (ProcessHelpers.Abort)
						return;
					var proceedChecking = true;
					List<WordIQ> wordsBody = new List<WordIQ>();
					// First sentence word after the prefix group. When there is none, wordsBody
					// stays empty and nothing is added for this group.
					var wordCandidate = PreProcessorsCommon.GetNextSentenceWordInTermsFindingByPrefix(groupCandidatePrefixWords[i]);
					if (wordCandidate != null)
					{
						// Skip the group if the word just after its first prefix word is already a
						// definition, instance or instance-off. When prefix and suffix are the
						// same text, also skip it if the word just before is already a definition,
						// since the matched text may then be closing an earlier term.
						if ((descriptionIQ.PatternPrefix == descriptionIQ.PatternSuffix && groupCandidatePrefixWords[i].Words[0].PreviousWord != null
							 && hashtableDefinitions.ContainsKey(groupCandidatePrefixWords[i].Words[0].PreviousWord.GetHashCode()))
							|| (
							   groupCandidatePrefixWords[i].Words[0].NextWord != null
							&& (
							   hashtableDefinitions.ContainsKey(groupCandidatePrefixWords[i].Words[0].NextWord.GetHashCode())
							|| hashtableInstances.ContainsKey(groupCandidatePrefixWords[i].Words[0].NextWord.GetHashCode())
							|| hashtableInstancesOff.ContainsKey(groupCandidatePrefixWords[i].Words[0].NextWord.GetHashCode()))))
							continue;
						var lastWordIsRead = false;
						var skipComposingTermAfterSuffixVerification = false;
						// A non-empty suffix means the term must be closed by that suffix. The
						// punctuation helper receives this flag.
						if (!string.IsNullOrEmpty(descriptionIQ.PatternSuffix))
							skipComposingTermAfterSuffixVerification = true;
						while (wordCandidate != null)
						{
							if (ProcessHelpers.Abort)
								return;
							if (wordCandidate.WordType == eWordType.WordTypePunctuation)
							{
                                // The helper may move wordCandidate itself through the ref
                                // parameter. When it returns true the loop restarts at that word
                                // without the usual step forward.
                                if (PreProcessorsCommon.ProcessPunctuationWhenLookingByPrefix(descriptionIQ, skipComposingTermAfterSuffixVerification, wordsBody, dictionaryPairedPunctuations, ref wordCandidate, ref lastWordIsRead))
									continue;
							}
							else if (wordCandidate.WordType == eWordType.WordTypeNumber)
							{
								wordsBody.Add(wordCandidate);
								// Numbers and text join the body. Reaching the last word of the
								// sentence ends the walk.
								if (wordCandidate.NextSentenceWord == null)
									lastWordIsRead = true;
							}
							else if (wordCandidate.WordType == eWordType.WordTypeTexto)
							{
								wordsBody.Add(wordCandidate);
								if (wordCandidate.NextSentenceWord == null)
									lastWordIsRead = true;
							}
							else if (wordCandidate.WordType == eWordType.WordTypeEmptySpace || wordCandidate.WordType == eWordType.WordTypeEmptySpaceAdditional)
							{
								// Spaces are passed over and never added to the body.
								if (wordCandidate.NextSentenceWord == null)
									lastWordIsRead = true;
							}
							else
							{
								// Any other word type ends the body. Stepping back one word leaves
								// wordCandidate on the last word read, which the suffix check
								// receives.
								lastWordIsRead = true;
								wordCandidate = wordCandidate.PreviousSentenceWord;
							}
							if (lastWordIsRead)
							{
								if (descriptionIQ.PatternSuffix.Length > 0)
								{
                                    // With a suffix, the helper decides whether the collected
                                    // words really end at the suffix, and may clear
                                    // proceedChecking.
                                    proceedChecking = PreProcessorsCommon.CheckIfTermMatchesWhenSuffixIsProcessed(proceedChecking, wordCandidate, descriptionIQ);
								}
								else
								{
									// Without a suffix there is no closing marker, so trailing
									// spaces, other symbols and numbers are trimmed off the end of
									// the body.
									while (wordsBody.Count > 0)
									{
										if (ProcessHelpers.Abort)
											return;
										var currentIndex = wordsBody.Count - 1;
										if (wordsBody[currentIndex].WordType == eWordType.WordTypeEmptySpace ||
										    wordsBody[currentIndex].WordType == eWordType.WordTypeEmptySpaceAdditional ||
										    wordsBody[currentIndex].WordType == eWordType.WordTypeOtherSymbol ||
										    wordsBody[currentIndex].WordType == eWordType.WordTypeNumber)
											wordsBody.RemoveAt(currentIndex);
										else
											break;
									}
								}
								break;
							}
							wordCandidate = wordCandidate.NextSentenceWord;
						}
					}
					if (proceedChecking && wordsBody.Count > 0)
					{
						// For an uppercase description, the candidate goes on only when at least
						// one text word is not uppercase. A body with no text words leaves
						// uppercase true and is rejected.
						if (descriptionIQ.Uppercase)
						{
					        var uppercase = true;
                            for (int k = 0; k < wordsBody.Count; k++)
							{
								var wordBodyCandidate = wordsBody[k];
								if (wordBodyCandidate.WordType == eWordType.WordTypeTexto)
								{
									if (!wordBodyCandidate.Uppercase)
										uppercase = false;
								}
							}
						    proceedChecking = !uppercase;
						}
						else
						{
							for (int k = 0; k < wordsBody.Count; k++)
							{
								if (ProcessHelpers.Abort)
									return;
								var wordBodyCandidate = wordsBody[k];
								// Rejects a title-like phrase that has a short lowercase connector
								// inside it. For the body Interest, Rate, from, Central, Bank, the
								// word from sits at k = 2, below Count - 2 = 3. Two sentence words
								// back (across the space) is Rate and two forward is Central, both
								// capitalized, so the candidate is dropped. The bounds k > 1 and k
								// < Count - 2 keep the text-word checks away from the ends of the
								// body.
								if (wordBodyCandidate.WordType == eWordType.WordTypeTexto && !wordBodyCandidate.CapitalizedMixed
									&& !wordBodyCandidate.Capitalized && !wordBodyCandidate.Uppercase && wordBodyCandidate.Text.Length > 3 && !wordBodyCandidate.Text.Contains("-") && !wordBodyCandidate.Text.Contains(DocumentIQ.SPACE_NONBREAKING)
									&& wordBodyCandidate.Length == 4 && k > 1 && k < wordsBody.Count - 2
									&& (wordBodyCandidate.PreviousSentenceWord.PreviousSentenceWord.Capitalized || wordBodyCandidate.PreviousSentenceWord.PreviousSentenceWord.CapitalizedMixed || wordBodyCandidate.PreviousSentenceWord.PreviousSentenceWord.Uppercase)
									&& (wordBodyCandidate.NextSentenceWord.NextSentenceWord.Capitalized || wordBodyCandidate.NextSentenceWord.NextSentenceWord.CapitalizedMixed || wordBodyCandidate.NextSentenceWord.NextSentenceWord.Uppercase)
									)
								{
									proceedChecking = false;
									break;
								}
							}
						}

						// A single word that could be a list number goes to the common numbering
						// check.
						if (wordsBody.Count == 1 && wordsBody[0].NumberingCandidate)
						{
                            proceedChecking = PreProcessorsCommon.CheckTermOnNumberingCandidate(proceedChecking, wordsBody[0]);
						}

						if (proceedChecking)
						{
							// Formatting and style are only compared when the description asks for
							// bold, underline, italic or a style name.
							if (descriptionIQ.Bold || descriptionIQ.Underline || descriptionIQ.Italic || !string.IsNullOrEmpty(descriptionIQ.StyleName))
							{
								proceedChecking = GroupWordsIQ.CheckIfMatchItalicBoldUnderlineStyleNameHiddenFontColorFontHighlight(descriptionIQ, wordsBody);
							}
						}
						if (proceedChecking)
						{
							// Leading words that are not text are removed, so the term starts with
							// a word.
							while (wordsBody.Count > 0)
							{
								if (wordsBody[0].WordType != eWordType.WordTypeTexto)
								{
									wordsBody.RemoveAt(0);
									continue;
								}
								break;
							}
							while (wordsBody.Count > 0)
							{
								// Trailing words are removed unless they are text, a closing ) or
								// ], or a word whose previous word is missing or normalizes to s
								// or es. That last case keeps the word that follows a plural
								// ending.
								if (!(wordsBody[wordsBody.Count - 1].WordType == eWordType.WordTypeTexto
								|| (wordsBody[wordsBody.Count - 1].Text == ")" || wordsBody[wordsBody.Count - 1].Text == "]")
								|| (wordsBody[wordsBody.Count - 1].PreviousWord == null || (wordsBody[wordsBody.Count - 1].PreviousWord.TextNormalized == "s" || wordsBody[wordsBody.Count - 1].PreviousWord.TextNormalized == "es"))))
								{
									wordsBody.RemoveAt(wordsBody.Count - 1);
									continue;
								}
								break;
							}
							// The body must sit between paired punctuation or quotes and pass the
							// common candidate check.
							if (wordsBody.Count > 0 && IsCandidateBetweenPunctuations(wordsBody, dictionaryPairedPunctuations) && PreProcessorsCommon.CanProcessWordsCandidates(wordsBody))
							{
								var alreadyDefinedTerm = false;
								for (int w = 0; w < wordsBody.Count; w++)
								{
									// If any body word is already a definition, instance or
									// instance-off, the whole candidate is dropped.
									if (hashtableDefinitions.ContainsKey(wordsBody[w].GetHashCode())
										|| hashtableInstances.ContainsKey(wordsBody[w].GetHashCode())
										|| hashtableInstancesOff.ContainsKey(wordsBody[w].GetHashCode()))
									{
										alreadyDefinedTerm = true;
										break;
									}
								}
								if (!alreadyDefinedTerm && !PreProcessorsCommon.IsPronoun(wordsBody))
								{
									var disposeGroup_ = false;
                                    var groupTermDefinitionByPrefix = PreProcessorsCommon.AddDefinedTermFoundByPrefix(groupCandidatePrefixWords[i], wordsBody, descriptionIQ, normalizedPatternHashCode, eGroupWordsIQType.GroupWordsIQTypeSingularWithDefCapitalized, hashtableDefinitions, dictionaryTermDefinitionTexts, dispatcher, out disposeGroup_);
									// The helper reports through disposeGroup_ when the group it
									// returned is not kept, and that group is disposed here.
									if (disposeGroup_)
										groupTermDefinitionByPrefix.Dispose();
								}
							}
						}
					}
				}
			}
		}
		private void LocateTermDefinitionsBySuffix(List<ParagraphIQ> paragraphsIQ, DescriptionIQ descriptionIQ, Hashtable hashtableDefinitions, Hashtable hashtableInstances, Hashtable hashtableInstancesOff, eCompareType compareType, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts,
			Dictionary<string, string> dictionaryPairedPunctuations, Dispatcher dispatcher)
		{
			// Quote characters that may open a term at the end of the previous paragraph.
			string[] invalidBodyPunctuation = {DocumentIQ.QUOTE.ToString(), DocumentIQ.QUOTE_H.ToString()};

			// Suffix matches across all paragraphs, grouped into word groups.
			var wordsCandidateSuffix = DocumentIQ.ApplyFilters(paragraphsIQ, descriptionIQ.PatternSuffix, compareType);
			var groupSuffixWords = DocumentIQ.GetGroupWords(wordsCandidateSuffix, dispatcher);
			if (groupSuffixWords != null && groupSuffixWords.Count > 0)
			{
				Hashtable hashtablePluralEndingLeftPunct, hashtablePluralEndingRightPunct, hashtablePluralLowerEndingPunct;
				// Three lookup tables of plural-ending tokens. They let punctuation that forms
				// part of a plural ending stay inside the body.
				PreProcessorsCommon.FillPluralTokens(out hashtablePluralEndingLeftPunct, out hashtablePluralLowerEndingPunct, out hashtablePluralEndingRightPunct);
				for (int i = 0; i < groupSuffixWords.Count; i++)
				{
					var proceedChecking = true;
					var wordsBody = new List<WordIQ>();
					var indexSuffixWord = 0;
					// The walk runs backward from the word just before the suffix. If the suffix
					// starts the sentence, it may start instead at a quote at the end of the
					// previous paragraph.
					var wordCandidate = groupSuffixWords[i].Words[indexSuffixWord].PreviousSentenceWord;
					var wordPreviousParagraph = groupSuffixWords[i].Words[indexSuffixWord].PreviousParagraphWord;
					if (wordCandidate == null && wordPreviousParagraph != null && invalidBodyPunctuation.Contains(wordPreviousParagraph.Text))
						wordCandidate = wordPreviousParagraph;
					while (wordCandidate != null)
					{
						if (ProcessHelpers.Abort)
							return;
						var wordCandidateHashcode = wordCandidate.GetHashCode();
						// Stops at a word that is already a definition, instance or instance-off,
						// so a new term never overlaps a known one.
						if (hashtableDefinitions.ContainsKey(wordCandidateHashcode) || hashtableInstances.ContainsKey(wordCandidateHashcode) || hashtableInstancesOff.ContainsKey(wordCandidateHashcode))
							break;
						if (wordCandidate.WordType == eWordType.WordTypePunctuation)
						{
							// Punctuation joins the body in three cases. The first two are a
							// plural-ending token sequence, tested from the right end while the
							// body is empty and from the left end once it has words, using the
							// three tables. The third is a slash whose previous sentence word is
							// text. Any other punctuation is skipped before the body starts and
							// ends the walk after it starts.
							if (wordsBody.Count == 0 && hashtablePluralEndingLeftPunct.ContainsKey(wordCandidate.Text[0]) && wordCandidate.PreviousWord != null
								&& hashtablePluralEndingRightPunct.ContainsKey(wordCandidate.PreviousWord.Text) && wordCandidate.PreviousWord.PreviousWord != null && hashtablePluralLowerEndingPunct.ContainsKey(wordCandidate.PreviousWord.PreviousWord.Text[0]))
							{
								wordsBody.Insert(0, wordCandidate);
							}
							else if (wordsBody.Count > 0 && hashtablePluralLowerEndingPunct.ContainsKey(wordCandidate.Text[0]) && wordCandidate.NextWord != null
									 && hashtablePluralEndingRightPunct.ContainsKey(wordCandidate.NextWord.TextNormalized) && wordCandidate.NextWord.NextWord != null && hashtablePluralEndingLeftPunct.ContainsKey(wordCandidate.NextWord.NextWord.Text[0]))
							{
								wordsBody.Insert(0, wordCandidate);
							}
							else if (wordCandidate.FirstCharacter.Character == '/' && wordCandidate.PreviousSentenceWord != null
									 && wordCandidate.PreviousSentenceWord.WordType == eWordType.WordTypeTexto)
							{
								wordsBody.Insert(0, wordCandidate);
							}
							else if (wordsBody.Count > 0)
								break;
						}
						else if (wordCandidate.WordType == eWordType.WordTypeTexto || (wordsBody.Count > 0 && wordCandidate.WordType == eWordType.WordTypeNumber))
							wordsBody.Insert(0, wordCandidate);
						else if (wordCandidate.WordType == eWordType.WordTypeEmptySpace || wordCandidate.WordType == eWordType.WordTypeEmptySpaceAdditional || wordCandidate.WordType == eWordType.WordTypeOtherSymbol || wordCandidate.WordType == eWordType.WordTypeNumber)
						{
						}
						else
							break;
						wordCandidate = wordCandidate.PreviousSentenceWord;
					}
					if (proceedChecking && wordsBody.Count > 0)
					{
                        // After the common limiter removal, leading numbers and other symbols are
                        // trimmed so the term starts with a word.
                        PreProcessorsCommon.RemoveLimitersIfExist(wordsBody);
						while (wordsBody.Count > 0)
						{
							if (ProcessHelpers.Abort)
								return;
							if (!(wordsBody[0].WordType == eWordType.WordTypeNumber || wordsBody[0].WordType == eWordType.WordTypeOtherSymbol))
								break;
							wordsBody.RemoveAt(0);
						}

						if (wordsBody.Count > 0)
						{
							// Same uppercase rule as the prefix walk: the candidate goes on only
							// when at least one text word is not uppercase.
							if (descriptionIQ.Uppercase)
							{
                                var uppercase = true;
						        for (var j = 0; j < wordsBody.Count; j++)
								{
									var wordBodyCandidate = wordsBody[j];
									if (wordBodyCandidate.WordType == eWordType.WordTypeTexto)
									{
										if (!wordBodyCandidate.Uppercase)
											uppercase = false;
									}
								}
                                proceedChecking = !uppercase;
						    }
							else if (descriptionIQ.Capitalized)
							{
								for (var j = 0; j < wordsBody.Count; j++)
								{
									var wordBodyCandidate = wordsBody[j];
									if (wordBodyCandidate.WordType == eWordType.WordTypeTexto && !wordBodyCandidate.Capitalized
									    && !wordBodyCandidate.CapitalizedMixed && !wordBodyCandidate.Uppercase && (j == wordsBody.Count - 1 || wordBodyCandidate.Text.Length > 3)
									    && wordBodyCandidate.Length == 4 && j > 1 && j < wordsBody.Count - 2
									    && (wordBodyCandidate.PreviousSentenceWord.PreviousSentenceWord.Capitalized || wordBodyCandidate.PreviousSentenceWord.PreviousSentenceWord.CapitalizedMixed || wordBodyCandidate.PreviousSentenceWord.PreviousSentenceWord.Uppercase)
									    && (wordBodyCandidate.NextSentenceWord.NextSentenceWord.Capitalized || wordBodyCandidate.NextSentenceWord.NextSentenceWord.CapitalizedMixed || wordBodyCandidate.NextSentenceWord.NextSentenceWord.Uppercase)
									    )
									{
										proceedChecking = false;
										break;
									}
								}
							}
							// The helper receives proceedChecking and the body, and returns the
							// body list used from here on.
							wordsBody = PreProcessorsCommon.ProcessWordsBodyIfDescriptionHasFormatting(descriptionIQ, proceedChecking, wordsBody);
							if (proceedChecking && wordsBody.Count > 0 && IsCandidateBetweenPunctuations(wordsBody, dictionaryPairedPunctuations) && PreProcessorsCommon.CanProcessWordsCandidates(wordsBody))
							{
								var alreadyDefinedTerm = false;
								for (var w = 0; w < wordsBody.Count; w++)
								{
									if (hashtableDefinitions.ContainsKey(wordsBody[w].GetHashCode())
									    || hashtableInstances.ContainsKey(wordsBody[w].GetHashCode())
									    || hashtableInstancesOff.ContainsKey(wordsBody[w].GetHashCode()))
									{
										alreadyDefinedTerm = true;
										break;
									}
								}
								if (!alreadyDefinedTerm && !PreProcessorsCommon.IsPronoun(wordsBody))
								{
									var disposeGroup_ = false;
									var groupTermDefinitionBySuffix = PreProcessorsCommon.AddDefinedTermFoundBySuffix(descriptionIQ, hashtableDefinitions, dictionaryTermDefinitionTexts, dispatcher, eGroupWordsIQType.GroupWordsIQTypeSingularWithDefCapitalized, wordsBody, out disposeGroup_);
									// The group is also disposed when it comes back holding no
									// words.
									if (disposeGroup_ || groupTermDefinitionBySuffix.Words.Count == 0)
										groupTermDefinitionBySuffix.Dispose();
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns true only when the words right before and right after the body are both
		/// punctuation, and they either appear in the paired-punctuation dictionary or both start
		/// with a quote character.
		/// </summary>
		private bool IsCandidateBetweenPunctuations(List<WordIQ> wordsBody, Dictionary<string, string> dictionaryPairedPunctuations)
		{
			// The preceding word must follow the body's first word directly. Only additional empty
			// spaces are skipped, and only after the body.
			var wordPunctuationBefore = wordsBody[0].PreviousSentenceWord;
			var wordPunctuationAfter = wordsBody[wordsBody.Count - 1].NextSentenceWord;
			while (wordPunctuationAfter != null && wordPunctuationAfter.WordType == eWordType.WordTypeEmptySpaceAdditional)
			{
				wordPunctuationAfter = wordPunctuationAfter.NextSentenceWord;
			}
			if (wordPunctuationBefore != null && wordPunctuationAfter != null && wordPunctuationBefore.WordType == eWordType.WordTypePunctuation && wordPunctuationAfter.WordType == eWordType.WordTypePunctuation)
			{
				// The closing word must be a key and the opening word any value in the dictionary.
				// Otherwise both must begin with DocumentIQ.QUOTE or U+2018, in either
				// combination.
				if (dictionaryPairedPunctuations.ContainsKey(wordPunctuationAfter.Text) && dictionaryPairedPunctuations.ContainsValue(wordPunctuationBefore.Text)
					|| ((wordPunctuationBefore.Text[0] == DocumentIQ.QUOTE || wordPunctuationBefore.Text[0] == '\u2018')
					    && (wordPunctuationAfter.Text[0] == DocumentIQ.QUOTE || wordPunctuationAfter.Text[0] == '\u2018')))
					return true;
			}
			return false;
		}
	}
}
