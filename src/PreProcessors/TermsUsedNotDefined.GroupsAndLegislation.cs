using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using Unity;
using Symenex.Helpers;
using Symenex.IQ.Extensions;
using Symenex.IQ.Build;
using Symenex.Logging;
using Symenex.Filters.Patterns;

namespace Symenex.Filters.PreProcessors
{
	public partial class TermsUsedNotDefined : IPreProcessor
	{
		/// <summary>
		/// Determines whether [is in part of sentence capitalized before colon] [the specified possible candidates].
		/// Use this to try to identify terms used properly in a part of a sentence that is capitalized before a colon sign.
		/// </summary>
		/// <param name="possibleCandidates">The possible candidates.</param>
		/// <returns></returns>

		private static bool IsInPartOfSentenceCapitalizedBeforeColon(List<WordIQ> possibleCandidates)
		{
			var retBool = false;
			var retAllWordsAreLowerCase = true;
			// The list must be non-empty, because Last() and First() throw
			// InvalidOperationException on an empty sequence.
			var wordItem = possibleCandidates.Last().NextSentenceWord;

			// Scans forward from the candidate. The scan stops at the first content word that is
			// at least 4 characters long, not numeric and starts lowercase. Shorter, numeric or
			// capitalized words are stepped over, so reaching a colon first means the stretch up
			// to the colon holds no ordinary lowercase word.
			while (wordItem != null)
			{
				if (wordItem.WordType == eWordType.Content && !(wordItem.Text.Length < 4 || wordItem.Numeric || char.IsUpper(wordItem.CharactersList[0].Character)))
					break;

				if (wordItem.FirstCharacter.Character == ':')
				{
					retBool = true;
					break;
				}

				wordItem = wordItem.NextSentenceWord;
			}

			// Scans backward to the start of the sentence. Any lowercase, non-numeric content word
			// longer than 3 characters before the candidate means that part of the sentence is not
			// all capitalized.
			var wordItem1 = possibleCandidates.First().PreviousSentenceWord;

			while (wordItem1 != null)
			{
				if (wordItem1.WordType == eWordType.Content && !wordItem1.Numeric && wordItem1.Text.Length > 3 && char.IsLower(wordItem1.CharactersList[0].Character))
				{
					retAllWordsAreLowerCase = false;
					break;
				}
				wordItem1 = wordItem1.PreviousSentenceWord;
			}

			// All three must hold: a colon follows, no lowercase word precedes, and the paragraph
			// is not inside a table.
			return retBool && retAllWordsAreLowerCase && !possibleCandidates.First().Sentence.Paragraph.InsideTable;
		}

		/// <summary>
		/// Merges with an instance.
		/// </summary>
		/// <param name="word">The word.</param>
		/// <param name="listWordsIQ">The list words IQ.</param>
		/// <param name="hashtableInstances">The hashtable instances.</param>
		/// <param name="boolFollowing">if set to <c>true</c> [bool following].</param>
		private static void MergeWithAnInstance(WordIQ word, List<WordIQ> listWordsIQ, Hashtable hashtableInstances, bool boolFollowing)
		{
			var newWordList = new List<WordIQ>();
			// Moves one content word forwards or backwards, as boolFollowing says, and collects
			// the words it passes into newWordList.
			var wordTextInstance = DocumentIQ.SlideToWord(word, newWordList, eWordType.Content, 1, boolFollowing);
			// When no delimiters are configured, the set is empty and only the word-type checks
			// below can stop the merge.
			var termsDelimiters = DataObjectIQ.GetData("TermsDelimiters") as List<string> ?? new List<string>();
			var hsdelimiters = new HashSet<string>(termsDelimiters);

			// The merge only goes ahead when the word reached already belongs to a known instance
			// group.
			if (wordTextInstance != null && hashtableInstances.ContainsKey(wordTextInstance.GetHashCode()))
			{
				// Any paragraph end, line break, sentence punctuation, slash, parenthesis, tab or
				// configured delimiter between the two stops the merge, leaving listWordsIQ
				// untouched.
				for (var iWord = 0; iWord < newWordList.Count; iWord++)
				{
					var newWord = newWordList[iWord];

					switch (newWord.WordType)
					{
						case eWordType.LineBreak:
							if (newWord.CharactersList[0].Character == DocumentIQ.PARAGRAPH_END || newWord.CharactersList[0].Character == DocumentIQ.LINE_BRAKE)
							{
								return;
							}
							break;
						case eWordType.Text:
							if (newWord.CharactersList[0].Character == '.' ||
								newWord.CharactersList[0].Character == '?' ||
								newWord.CharactersList[0].Character == '!' ||
								newWord.CharactersList[0].Character == '/')
							{
								return;
							}
							break;
						case eWordType.Parenthesis:
						case eWordType.Tab:
							return;
						case eWordType.Space:
							break;
						default:
							break;
					};

					if (hsdelimiters.Contains(newWord.Text))
					{
						return;
					}
				}

				// Keys are word hash codes, so a word already in listWordsIQ is never added twice,
				// even when it also sits in the instance group.
				var existingWords = new Hashtable();

				foreach (var item in listWordsIQ)
				{
					var iWordHashCode = item.GetHashCode();
					if (!existingWords.ContainsKey(iWordHashCode))
					{
						existingWords.Add(iWordHashCode, null);
					}
				}

				if (boolFollowing)
				{
					// Every collected word except the last is appended. The instance group's words
					// then follow in order.
					for (var iWord = 0; iWord < newWordList.Count - 1; iWord++)
					{
						var iWordHashCode = newWordList[iWord].GetHashCode();
						if (!existingWords.ContainsKey(iWordHashCode))
						{
							existingWords.Add(iWordHashCode, null);
							listWordsIQ.Add(newWordList[iWord]);
						}
					}

					var grWord = hashtableInstances[wordTextInstance.GetHashCode()] as GroupWordsIQ;

					if (grWord != null)
					{
						for (var iWord = 0; iWord < grWord.Words.Count; iWord++)
						{
							var iWordHashCode = grWord.Words[iWord].GetHashCode();
							if (!existingWords.ContainsKey(iWordHashCode))
							{
								existingWords.Add(iWordHashCode, null);
								listWordsIQ.Add(grWord.Words[iWord]);
							}
						}
					}
				}
				else
				{
					// Walks backwards and inserts at index 0, so the prepended words keep document
					// order. Index 0 of newWordList is not inserted.
					for (var iWord = newWordList.Count - 1; iWord > 0; iWord--)
					{
						var iWordHashCode = newWordList[iWord].GetHashCode();
						if (!existingWords.ContainsKey(iWordHashCode))
						{
							existingWords.Add(iWordHashCode, null);
							listWordsIQ.Insert(0, newWordList[iWord]);
						}
					}

					var grWord = hashtableInstances[wordTextInstance.GetHashCode()] as GroupWordsIQ;

					if (grWord != null)
					{
						// Reverse iteration with Insert(0) keeps the instance group's words in
						// their original order ahead of the candidate.
						for (var iWord = grWord.Words.Count - 1; iWord >= 0; iWord--)
						{
							var iWordHashCode = grWord.Words[iWord].GetHashCode();
							if (!existingWords.ContainsKey(iWordHashCode))
							{
								existingWords.Add(iWordHashCode, null);
								listWordsIQ.Insert(0, grWord.Words[iWord]);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Cleans the no content or no capitalized from groups.
		/// </summary>
		/// <param name="groupWords">The group words.</param>
		private static void CleanNoContentOrNoCapitalizedFromGroups(List<GroupWordsIQ> groupWords)
		{
			// Iterates backwards so RemoveAt(iGroup) does not shift groups that are still to be
			// visited.
			for (var iGroup = groupWords.Count - 1; iGroup >= 0; iGroup--)
			{
				var grWord = groupWords[iGroup];
				// Trims leading words until the group starts with a capitalized, mixed-case or
				// uppercase content word.
				while (grWord.Words.Count > 0 && (grWord.Words[0].WordType != eWordType.Content || !(grWord.Words[0].Capitalized || grWord.Words[0].CapitalizedMixed || grWord.Words[0].Uppercase)))
					grWord.Words.RemoveAt(0);
				// Trims trailing spaces and any trailing word not capitalized like a content word.
				while (grWord.Words.Count > 0 && (grWord.Words[grWord.Words.Count - 1].WordType == eWordType.Space || !WordIsCapitalizedLikeContentWord(grWord.Words[grWord.Words.Count - 1])))
				{
					grWord.Words.RemoveAt(grWord.Words.Count - 1);
				}
				// Drops groups that end up empty, a single word shorter than 4 characters, or a
				// single numeric word.
				if (grWord.Words.Count == 0 || (grWord.Words.Count == 1 && grWord.Words[0].Length < 4))
					groupWords.RemoveAt(iGroup);
				else if (grWord.Words.Count == 1 && grWord.Words[0].Numeric)
					groupWords.RemoveAt(iGroup);
			}
		}

		/// <summary>
		/// Cleans the terms instances from groups.
		/// </summary>
		/// <param name="processedGroupWords">The processed group words.</param>
		/// <param name="hashtableInstances">The hashtable instances.</param>
		/// <param name="dictionaryTermDefinitionTexts">The dictionary term definition texts.</param>
		/// <param name="descriptionsIQ">The descriptions.</param>
		private static void CleanTermsInstancesFromGroups(List<GroupWordsIQ> processedGroupWords, Hashtable hashtableInstances, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts, List<DescriptionIQ> descriptionsIQ)
		{
			List<DescriptionIQ.DefinitionDescription> listDefinitionDescriptions;

			// A true result means the process was aborted, so nothing is cleaned.
			if (GetListDefinitionDescriptions(descriptionsIQ, out listDefinitionDescriptions)) return;

			var pluralizedTermWords = GetPluralizeTermWords(processedGroupWords, dictionaryTermDefinitionTexts);

			var removeCleanGroupWorlds = new List<GroupWordsIQ>();

			for (var iDescription = listDefinitionDescriptions.Count - 1; iDescription >= 0; iDescription--)
			{
				//termdefinition and description
				if (ProcessHelpers.Abort) return;
				var termDefinition = listDefinitionDescriptions[iDescription].Definition;
				var description = listDefinitionDescriptions[iDescription].Description;

				// Definitions with neither words nor text, and punctuation-type definitions, never
				// match any group.
				if ((termDefinition.Words != null && termDefinition.Words.Count > 0) || termDefinition.Text.Length > 0)
				{
					if (termDefinition.Type != eGroupWordsIQType.Punctuation)
					{
						for (var j = processedGroupWords.Count - 1; j >= 0; j--)
						{
							//processed terms
							var processingTermGroupWord = processedGroupWords[j];

							var condition = false;

							// If the group's own text is a defined term, only an exact text match
							// counts. Plural variants are tried only for groups whose text is not
							// itself a defined term.
							if (dictionaryTermDefinitionTexts.ContainsKey(processingTermGroupWord.Text))
							{
								if (termDefinition.Text == processingTermGroupWord.Text)
									condition = true;
							}
							else if (pluralizedTermWords.ContainsKey(processingTermGroupWord))
							{
								var listOfListOfStrings = pluralizedTermWords[processingTermGroupWord];

								for (var k = 0; k < listOfListOfStrings.Count; k++)
								{
									// Each variant is a list of string parts joined without
									// separators. Variants that are not defined terms are skipped.
									var sb = new StringBuilder();
									int m;
									for (m = 0; m < listOfListOfStrings[k].Count; m++)
									{
										sb.Append(listOfListOfStrings[k][m]);
									}

									var key = sb.ToString();

									if (!dictionaryTermDefinitionTexts.ContainsKey(key)) continue;

									if (termDefinition.Text == key)
									{
										condition = true;
										break;
									}
								}
							}

							if (!condition) continue;

							// A word already mapped in hashtableInstances keeps its first group,
							// so the longer definitions processed earlier win.
							AddToHashtableInstances(hashtableInstances, processingTermGroupWord);

							AddToDescriptionsRemovedInstances(termDefinition, processingTermGroupWord, description);

							// Removal is deferred so the same group can still be matched against
							// the remaining definitions. Each group is recorded once, however many
							// definitions match it.
							if (!removeCleanGroupWorlds.Contains(processingTermGroupWord))
							{
								removeCleanGroupWorlds.Add(processingTermGroupWord);
							}
						}
					}
				}
			}

			foreach (var groupWord in removeCleanGroupWorlds)
			{
				processedGroupWords.Remove(groupWord);
			}

			removeCleanGroupWorlds.Clear();
		}

		/// <summary>
		/// Gets the pluralize term words.
		/// </summary>
		/// <param name="groupWords">The group words.</param>
		/// <param name="dictionaryTermDefinitionTexts">The dictionary term definition texts.</param>
		/// <returns></returns>
		private static Dictionary<GroupWordsIQ, List<List<string>>> GetPluralizeTermWords(List<GroupWordsIQ> groupWords, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts)
		{
			var pluralizedTermWords = new Dictionary<GroupWordsIQ, List<List<string>>>();

			foreach (var groupWord in groupWords)
			{
				if (!pluralizedTermWords.ContainsKey(groupWord))
				{
					// Deterministic pluralization is computed once per group, and only for the
					// groups passed in.
					var otherPluralizationsFromGroupWords = DataObjectIQ.PluralizeTermWords(groupWord, dictionaryTermDefinitionTexts, Pluralization.PluralizationType.Deterministic);
					pluralizedTermWords.Add(groupWord, otherPluralizationsFromGroupWords);
				}
			}

			return pluralizedTermWords;
		}

		/// <summary>
		/// Gets the list definition descriptions.
		/// </summary>
		/// <param name="descriptionsIQ">The descriptions.</param>
		/// <param name="listDefinitionDescriptions">The list definition descriptions.</param>
		/// <returns></returns>
		private static bool GetListDefinitionDescriptions(List<DescriptionIQ> descriptionsIQ, out List<DescriptionIQ.DefinitionDescription> listDefinitionDescriptions)
		{
			listDefinitionDescriptions = new List<DescriptionIQ.DefinitionDescription>();

			for (var i = 0; i < descriptionsIQ.Count; i++)
			{
				// Returning true on abort tells the caller to stop, leaving the list partially
				// filled.
				if (ProcessHelpers.Abort) return true;

				var description = descriptionsIQ[i];

				// Only definitions, acronym definitions and linked term types provide definitions
				// to clean against.
				if (description.DescriptionType == eDescriptionType.Definition || description.DescriptionType == eDescriptionType.AcronimDefinition || (description.DescriptionType == eDescriptionType.TermType && description.Linked))
				{
					listDefinitionDescriptions.AddRange(description.DefinitionsDescriptions);
				}
			}

			//Sort list by reverse length of term definitions to place bigger terms first (Least preference in cleaning instances)
			listDefinitionDescriptions.Sort(DocumentIQ.GetComparisonDefinitionDescriptionTermTextLength());
			return false;
		}

		/// <summary>
		/// Adds to hashtable instances.
		/// </summary>
		/// <param name="hashtableInstances">The hashtable instances.</param>
		/// <param name="processingGroupWordsIq">The processing group words.</param>
		private static void AddToHashtableInstances(Hashtable hashtableInstances, GroupWordsIQ processingGroupWordsIq)
		{
			for (var k = 0; k < processingGroupWordsIq.Words.Count; k++)
			{
				var word = processingGroupWordsIq.Words[k];
				if (!hashtableInstances.ContainsKey(word.GetHashCode()))
				{
					// Hash-code keys point each word at the group that first claimed it. Later
					// groups never overwrite that entry.
					hashtableInstances.Add(word.GetHashCode(), processingGroupWordsIq);
				}
			}
		}

		/// <summary>
		/// Adds to descriptions removed instances.
		/// </summary>
		/// <param name="termDefinition">The term definition.</param>
		/// <param name="processingGroupWordsIq">The processing group words.</param>
		/// <param name="descriptionIQ">The description.</param>
		private static void AddToDescriptionsRemovedInstances(GroupWordsIQ termDefinition, GroupWordsIQ processingGroupWordsIq, DescriptionIQ descriptionIQ)
		{
			bool addedToAllDefinitions = false, addedRemoved = false;
			descriptionIQ.AddDefinitionInstance(termDefinition, ref addedToAllDefinitions, processingGroupWordsIq, ref addedRemoved);
		}

		/// <summary>
		/// Applies the sided filters dynamic.
		/// </summary>
		/// <param name="rootFunction">The root function.</param>
		/// <param name="level">The level.</param>
		/// <param name="doFilterGroup">The do filter group.</param>
		/// <param name="groupWords">The group words.</param>
		/// <param name="groupWordsSided">The group words sided.</param>
		/// <param name="dictionarySidedTriggers">The dictionary sided triggers.</param>
		/// <param name="sideFiltersRegexes">The side filters regexes.</param>
		/// <param name="isClearedGroupWords">if set to <c>true</c> [is cleared group words].</param>
		private static void ApplySidedFiltersDynamic(string rootFunction, int level,
			List<Tuple<string, bool, bool>> doFilterGroup, List<GroupWordsIQ> groupWords,
			SortedList<string, List<GroupWordsIQ>> groupWordsSided,
			Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>> dictionarySidedTriggers,
			Dictionary<string, string> sideFiltersRegexes, bool isClearedGroupWords = true)
		{
			if (ProcessHelpers.Abort) return;

			var tmpLvl = level + 1;

			// A list created here is local to this call. The caller's reference stays null.
			if (groupWordsSided == null)
			{
				groupWordsSided = new SortedList<string, List<GroupWordsIQ>>();
			}

			foreach (var innerItem in dictionarySidedTriggers)
			{
				if (ProcessHelpers.Abort) return;

				var k = innerItem.Key;
				// Only the Dynamic filter type is handled. Other trigger types are ignored here.
				switch (k)
				{
					case eSideFilterType.Dynamic:
						Common.ApplySidedFiltersDynamic(rootFunction, tmpLvl, doFilterGroup, groupWords, groupWordsSided,
							innerItem.Value, sideFiltersRegexes, true, isClearedGroupWords);
						break;
				}
			}
		}

		/// <summary>
		/// Applies the filter separators. 
		/// Split groupwords using the terms delimiters.
		/// </summary>
		/// <param name="groupWords">The group words.</param>
		/// <param name="dispatcher">The dispatcher.</param>
		/// <returns></returns>
		private static List<GroupWordsIQ> ApplyFilterSeparators(List<GroupWordsIQ> groupWords, Dispatcher dispatcher)
		{
			var listSeparators = DataObjectIQ.GetData("TermsDelimiters") as List<string>;
			// With no delimiters configured, the same list instance is returned unchanged.
			if (listSeparators == null) return groupWords;

			var retGroupWords = new List<GroupWordsIQ>();

			foreach (var gr in groupWords)
			{
				// On abort, the original list is returned and any groups split so far are
				// discarded.
				if (ProcessHelpers.Abort) return groupWords;

				var newGrWords = new List<WordIQ>();

				foreach (var wd in gr.Words)
				{
					// Delimiter words are dropped and close the current piece. Consecutive
					// delimiters or a leading delimiter produce no empty group. Example: words [X,
					// ;, Y] with ";" as a delimiter give two groups, [X] and [Y].
					if (wd.CharactersList.Count > 0 && listSeparators.Contains(wd.Text))
					{
						if (newGrWords.Count != 0)
						{
							var newGroupWordsIQ = new GroupWordsIQ(newGrWords, gr.Type, dispatcher);
							retGroupWords.Add(newGroupWordsIQ);
							newGrWords.Clear();
						}
					}
					else
					{
						newGrWords.Add(wd);
					}
				}
				// If no delimiter was found, the original group object is kept rather than
				// rebuilt.
				if (newGrWords.Count == gr.Words.Count)
				{
					retGroupWords.Add(gr);
				}
				else if (newGrWords.Count > 0)
				{
					var newGroupWordsIQ = new GroupWordsIQ(newGrWords, gr.Type, dispatcher);
					retGroupWords.Add(newGroupWordsIQ);
				}
				newGrWords.Clear();
			}

			return retGroupWords;
		}

		/// <summary>
		/// Removes the category candidate words from terms and add to processed.
		/// </summary>
		/// <param name="rootFunction">The root function.</param>
		/// <param name="filter">The filter.</param>
		/// <param name="level">The level.</param>
		/// <param name="terms">The terms.</param>
		/// <param name="hashtableProcessed">The hashtable processed.</param>
		/// <param name="indexWordToAnalize">Index of the word to analize.</param>
		/// <param name="groupWordCandidate">The group word candidate.</param>
		/// <param name="callingFunction">The calling function.</param>
		private static void RemoveCategoryCandidateWordsFromTermsAndAddToProcessed(string rootFunction, string filter, int level,
			List<WordIQ> terms, Hashtable hashtableProcessed,
			ref int indexWordToAnalize, GroupWordsIQ groupWordCandidate, string callingFunction)
		{
			int i;
			// Remove the words from pending analisys
			for (i = indexWordToAnalize; i >= 0; i--)
			{
				if (!groupWordCandidate.Contains(terms[i]))
					break;
				var currentWordHashCode = terms[i].GetHashCode();
				if (!hashtableProcessed.ContainsKey(currentWordHashCode))
				{
					hashtableProcessed.Add(currentWordHashCode, currentWordHashCode);
				}

				Common.LogDeleteTerm(rootFunction, level, terms[i], "RemoveCategoryCandidateWordsFromTermsAndAddToProcessed", filter,
					callingFunction);

				terms.RemoveAt(i);

				if (i != indexWordToAnalize)
					indexWordToAnalize = indexWordToAnalize - 1;
			}

			// Marks every non-space word of the group as processed, including words that were not
			// in terms.
			foreach (var iWord in groupWordCandidate.Words)
			{
				if (iWord.WordType == eWordType.Space) continue;
				var iWordHashCode = iWord.GetHashCode();
				if (!hashtableProcessed.ContainsKey(iWordHashCode))
				{
					hashtableProcessed.Add(iWordHashCode, iWordHashCode);
				}
			}
		}

		/// <summary>
		/// Adds to terms by category.
		/// </summary>
		/// <param name="termsByCategory">The terms by category.</param>
		/// <param name="stringTag">The string tag.</param>
		/// <param name="groupWordAddressCandidate">The group word address candidate.</param>
		private static void AddToTermsByCategory(SortedList<string, List<GroupWordsIQ>> termsByCategory, string stringTag, GroupWordsIQ groupWordAddressCandidate)
		{
			if (!termsByCategory.ContainsKey(stringTag))
			{
				termsByCategory.Add(stringTag, new List<GroupWordsIQ>());
			}
			// A new candidate goes in front of any already stored for the tag.
			if (termsByCategory[stringTag].Count > 0)
			{
				termsByCategory[stringTag].Insert(0, groupWordAddressCandidate);
			}
			else
			{
				termsByCategory[stringTag].Add(groupWordAddressCandidate);
			}
		}

		/// <summary>
		/// Removes the terms that are part of the group.
		/// </summary>
		/// <param name="rootFunction">The root function.</param>
		/// <param name="level">The level.</param>
		/// <param name="terms">The terms.</param>
		/// <param name="indexWordToAnalize">Index of the word to analize.</param>
		/// <param name="groupWordCandidate">The group word candidate.</param>
		private static void RemoveTermsThatArePartOfTheGroup(string rootFunction, int level, List<WordIQ> terms, int indexWordToAnalize, GroupWordsIQ groupWordCandidate)
		{
			//Remove multiple occurrences
			var idx = indexWordToAnalize + 1;

			// The loop runs only when at least two entries follow indexWordToAnalize. It removes
			// consecutive entries right after it that belong to the group.
			if (idx < terms.Count - 1)
			{
				while (groupWordCandidate.Contains(terms[idx]))
				{
					terms.RemoveAt(idx);

					// Stops when removal has consumed the end of the list, so terms[idx] is never
					// read out of range.
					if (idx >= terms.Count)
						break;
				}
			}
		}

		/// <summary>
		/// Applies the sided filters acts.
		/// </summary>
		/// <param name="rootFunction">The root function.</param>
		/// <param name="level">The level.</param>
		/// <param name="groupWords">The group words.</param>
		/// <param name="groupWordsSided">The group words sided.</param>
		/// <param name="dictionaryTriggers">The dictionary triggers.</param>
		private static void ApplySidedFiltersActs(string rootFunction, int level, List<GroupWordsIQ> groupWords, SortedList<string, List<GroupWordsIQ>> groupWordsSided, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryTriggers)
		{
			var tmpLvl = level + 1;

			// Iterates backwards so groupWords.RemoveAt(i) is safe.
			for (var i = groupWords.Count - 1; i >= 0; i--)
			{
				var groupWordCandidate = groupWords[i];

				Common.LogGroupWord(rootFunction, level, groupWordCandidate, "ApplySidedFiltersActs",
					"##StartingProcess##_Acts_candidate");

				// Non-breaking spaces and the alternative hyphen are normalized so the triggers
				// match plain text.
				var textTerm = groupWordCandidate.Text
					.Replace(DocumentIQ.SPACE_NONBREAKING, DocumentIQ.SPACE)
					.Replace(DocumentIQ.HYPHEN_H, DocumentIQ.HYPHEN);

				var stringTag =
					string.Empty;

				foreach (var innerItem in dictionaryTriggers)
				{
					// The TitleOnly entry must be a List<string[]>, and only the first element of
					// each array is used as the trigger.
					var wordTriggers = (List<string[]>)innerItem.Value[eSideFilterTriggersCollectionType.TitleOnly];
					var condition = false;

					// Every trigger is tried, even after one matches, so the call is made for each
					// trigger in turn.
					for (var idx = 0; idx < wordTriggers.Count; idx++)
					{
						var trigger = wordTriggers[idx][0];
						if (AddYearPostfixIfTriggerMatches(rootFunction, tmpLvl, textTerm, trigger, groupWordCandidate, "ApplySidedFiltersActs"))
						{
							condition = true;
						}
					}

					if (condition)
					{
						stringTag = innerItem.Key;
					}

					// The first category with a matching trigger wins. The group moves to that
					// category's list and leaves groupWords.
					if (!string.IsNullOrEmpty(stringTag))
					{
						if (!groupWordsSided.ContainsKey(stringTag))
						{
							groupWordsSided.Add(stringTag, new List<GroupWordsIQ>());
						}
						groupWordsSided[stringTag].Add(groupWordCandidate);

						Common.LogAddGroupWordToCategory(rootFunction, level, groupWordCandidate, "ApplySidedFiltersActs",
							"ApplySidedFiltersActs", stringTag);

						groupWords.RemoveAt(i);

						Common.LogDeleteGroupWord(rootFunction, level, groupWordCandidate, "ApplySidedFiltersActs",
							"ApplySidedFiltersActs");
					}

					if (!string.IsNullOrEmpty(stringTag))
						break;

				}
			}
		}

		/// <summary>
		/// Processes the legislation.
		/// </summary>
		/// <param name="rootFunction">The root function.</param>
		/// <param name="level">The level.</param>
		/// <param name="groupWords">The group words.</param>
		/// <param name="groupWordsSided">The group words sided.</param>
		private static void ProcessLegislation(string rootFunction, int level, List<GroupWordsIQ> groupWords, SortedList<string, List<GroupWordsIQ>> groupWordsSided)
		{
			if (!groupWordsSided.ContainsKey("Legislation")) { return; }

			var nextLevel = level + 1;
			// Legislation groups absorb the groups before them. The absorbed ones are returned so
			// they can be removed from both lists.
			var allMergedGroupWords = PrependLegislationWithWordsAndMergeWithPreviousGroupWords(rootFunction, groupWords, groupWordsSided["Legislation"], nextLevel);

			// The legislation groups that did the absorbing remain in groupWordsSided and are not
			// removed, because only absorbed groups are in the set.
			RemoveMergedGroupWords(rootFunction, level, groupWords, allMergedGroupWords);
			RemoveMergedGroupWords(rootFunction, level, groupWordsSided["Legislation"], allMergedGroupWords);
		}

		/// <summary>
		/// Prepends the legislation with words and merge with previous group words.
		/// </summary>
		/// <param name="rootFunction">The root function.</param>
		/// <param name="groupWords">The group words.</param>
		/// <param name="groupWordsSidedLegislation">The group words sided legislation.</param>
		/// <param name="nextLevel">The next level.</param>
		/// <returns></returns>
		private static HashSet<GroupWordsIQ> PrependLegislationWithWordsAndMergeWithPreviousGroupWords(string rootFunction, List<GroupWordsIQ> groupWords, List<GroupWordsIQ> groupWordsSidedLegislation, int nextLevel)
		{
			var alreadyMergedGroupWords = new HashSet<GroupWordsIQ>();
			var legislationGroupWords = new HashSet<GroupWordsIQ>(groupWordsSidedLegislation);
			// Union drops groups present in both lists, so each is merged at most once.
			var allWords = groupWords.Union(legislationGroupWords).ToList();

			// Sorting by document position makes allWords[i - 1] the group just before
			// allWords[i].
			allWords.Sort(DocumentIQ.GetComparisonGroupPosition());

			// Goes from the last group backwards. A group already absorbed by a later legislation
			// group is skipped.
			for (var i = allWords.Count - 1; i >= 0; i--)
			{
				var groupWordsLegislation = allWords[i];
				if (alreadyMergedGroupWords.Contains(groupWordsLegislation))
					continue;

				if (legislationGroupWords.Contains(groupWordsLegislation))
				{
					// Earlier groups are merged first, so the "the" and capitalized-word checks
					// look before the extended start.
					PrependPrecedingGroupWords(rootFunction, nextLevel, i, allWords, alreadyMergedGroupWords, "ApplySidedFiltersActs");
					PrependPrecedingArticleThe(groupWordsLegislation);
					PrependPrecedingCapitalizedWord(groupWordsLegislation);
				}
			}

			return alreadyMergedGroupWords;
		}

		/// <summary>
		/// Removes the merged group words.
		/// </summary>
		/// <param name="rootFunction">The root function.</param>
		/// <param name="level">The level.</param>
		/// <param name="groupWords">The group words.</param>
		/// <param name="groupWordsMergedWithOthers">The group words merged with others.</param>
		private static void RemoveMergedGroupWords(string rootFunction, int level, List<GroupWordsIQ> groupWords, HashSet<GroupWordsIQ> groupWordsMergedWithOthers)
		{
			for (var i = groupWords.Count - 1; i >= 0; i--)
			{
				var gr = groupWords[i];
				if (!groupWordsMergedWithOthers.Contains(gr))
					continue;
				groupWords.RemoveAt(i);

				Common.LogDeleteGroupWord(rootFunction, level, gr, "ApplySidedFiltersActs", "ApplySidedFiltersActs");
			}
		}

		/// <summary>
		/// Prepends the legislation with an uppercase preceding words if possible.
		/// </summary>
		/// <param name="groupWord">The group word.</param>
		private static void PrependPrecedingCapitalizedWord(GroupWordsIQ groupWord)
		{
			// The patterns are rebuilt on every call. "The" is excluded here because
			// PrependPrecedingArticleThe handles it.
			var singleUpperCase = new PatternBuilder().PreviousWord().IsSpace().PreviousWord().IsCapitalized().NotAReferencePattern().NotEqualTo("The").Build();
			var startingWithOf = new PatternBuilder().PreviousWord().IsSpace().PreviousWord().IsEqualTo("of").AppendPattern(singleUpperCase).Build();

			if (singleUpperCase.Match(groupWord.FirstWord))
			{
				// Each insert changes FirstWord, so the two calls add the preceding space and then
				// the capitalized word.
				groupWord.InsertWord(groupWord.FirstWord.PreviousWord, 0);
				groupWord.InsertWord(groupWord.FirstWord.PreviousWord, 0);
			}
			else if (startingWithOf.Match(groupWord.FirstWord))
			{
				// Adds four words, matching the pattern from the group backwards: space, "of",
				// space, capitalized word. Example: "Minister of " is prepended.
				groupWord.InsertWord(groupWord.FirstWord.PreviousWord, 0);
				groupWord.InsertWord(groupWord.FirstWord.PreviousWord, 0);
				groupWord.InsertWord(groupWord.FirstWord.PreviousWord, 0);
				groupWord.InsertWord(groupWord.FirstWord.PreviousWord, 0);
			}
		}

		/// <summary>
		/// Prepends the legislation with preceding article the if possible.
		/// </summary>
		/// <param name="groupWordsIQ">The group words legislation.</param>
		private static void PrependPrecedingArticleThe(GroupWordsIQ groupWordsIQ)
		{
			var newWordList = new List<WordIQ>();
			// Moves back one content word, collecting the words passed into newWordList.
			var firstWord = DocumentIQ.SlideToWord(groupWordsIQ.FirstWord, newWordList, eWordType.Content, 1, false);

			if (firstWord == null)
				return;
			// A lowercase preceding word is never prepended.
			if (firstWord.Capitalized || firstWord.Uppercase)
			{
				// The word must be "the", in the same sentence and paragraph as the group.
				if (string.CompareOrdinal(firstWord.TextNormalized, "the") != 0)
					return;
				if (firstWord.Position.SentenceIndex != groupWordsIQ.FirstWord.Position.SentenceIndex)
					return;
				if (firstWord.Position.ParagraphIndex != groupWordsIQ.FirstWord.Position.ParagraphIndex)
					return;
				if (WordIQ.CheckIfFollowsNoContentNoNumbersInSentence("", 0, firstWord, "", ""))
					return;

				// Inserting the collected words at 0 from last to first puts them ahead of the
				// group in the same order as newWordList.
				for (var i = newWordList.Count - 1; i >= 0; i--)
				{
					groupWordsIQ.InsertWord(newWordList[i], 0);
				}
			}
		}

		/// <summary>
		/// Prepends the preceding word candidates if possible.
		/// </summary>
		/// <param name="rootFunction">The root function.</param>
		/// <param name="level">The level.</param>
		/// <param name="startIndex">The start index.</param>
		/// <param name="allWords">All words.</param>
		/// <param name="groupWordsMergedWithOthers">The group words merged with others.</param>
		private static void PrependPrecedingGroupWords(string rootFunction, int level, int startIndex, List<GroupWordsIQ> allWords, ISet<GroupWordsIQ> groupWordsMergedWithOthers, string filter)
		{
			var nextLevel = level + 1;
			// Keeps absorbing earlier groups only while each one is separated from the growing
			// group by a space, parenthesis or comma.
			for (var j = startIndex; j > 0; j--)
			{
				if (!PrecedesWithSpaceOrParenthesesOrComma(allWords[j - 1], allWords[startIndex]))
					break;

				PrependWithSpaceOrParenthesesOrComma(rootFunction, nextLevel, allWords[j - 1], allWords[startIndex], filter);
				// Absorbed groups are recorded so the caller removes them and skips them in its
				// own loop.
				groupWordsMergedWithOthers.Add(allWords[j - 1]);
			}
		}

		/// <summary>
		/// Prepends the preceding word candidates with space or parentheses or comma.
		/// </summary>
		/// <param name="rootFunction">The root function.</param>
		/// <param name="level">The level.</param>
		/// <param name="groupWordsToPrepend">The group words to be prepended.</param>
		/// <param name="accumulator">The group words merged.</param>
		private static void PrependWithSpaceOrParenthesesOrComma(string rootFunction, int level, GroupWordsIQ groupWordsToPrepend, GroupWordsIQ accumulator, string filter)
		{
			var nextLevel = level + 1;
			var word = accumulator.FirstWord.PreviousWord;
			var openingParenthesesPresent = false;

			// Copies the gap words between the two groups into the accumulator. Insert(0) while
			// walking backwards keeps document order.
			while (word != null && !groupWordsToPrepend.LastWord.Equals(word))
			{
				accumulator.InsertWord(word, 0);
				// A closing parenthesis in the gap sets the flag for the extra word added at the
				// end.
				if (WordIsAPunctuation(rootFunction, nextLevel, word, DocumentIQ.CLOSE_PARENTHESIS, filter, "PrependWithSpaceOrParenthesesOrComma"))
				{
					openingParenthesesPresent = true;
				}

				word = word.PreviousWord;
			}

			// The prepended group's words then go in front of the gap, last word first, so their
			// order is kept.
			for (var l = groupWordsToPrepend.Words.Count - 1; l >= 0; l--)
			{
				accumulator.InsertWord(groupWordsToPrepend.Words[l], 0);
			}

			// When the flag is set, the word just before the prepended group is also inserted.
			if (openingParenthesesPresent)
				accumulator.InsertWord(groupWordsToPrepend.FirstWord.PreviousWord, 0);
		}
	}
}
