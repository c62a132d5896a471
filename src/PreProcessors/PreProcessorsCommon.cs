/*
 * Static helpers for the term-definition pre-processors, sharing state only through the tables and
 * descriptions the callers pass in. They read table-detection settings from the side-filter store,
 * split prefix matches into candidate term groups, and walk forward from a prefix to collect a
 * term body. They then check the suffix and numbering context and register each accepted
 * definition in hashtableDefinitions (word hash codes), dictionaryTermDefinitionTexts (text to
 * groups) and the DescriptionIQ. LocateTermsDefinitionsInTable handles definitions laid out in
 * tables: it collects one column per table block, withdraws definitions of rejected tables,
 * registers the rest and releases exact-text instances elsewhere in the story.
 * ProcessHelpers.Abort is checked in its loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using Symenex.Filters.SettingsAssistant;
using Symenex.Helpers;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;
using Symenex.Logging;

// ReSharper disable CheckNamespace
namespace Symenex.Filters.PreProcessors {
// ReSharper restore CheckNamespace
	public static class PreProcessorsCommon {

		/// <summary>
		/// Key of the table-parameter collection inside the pre-processor side filters.
		/// </summary>
		public const string TERM_DEFINITION_TABLE_PARAMETER					= "TermDefinitionTableParameter";

		/// <summary>
		/// The shown code uses only the member names, through ToString() in
		/// GetTermDefinitionTableParameter_String, so renaming a member changes the key that is
		/// looked up.
		/// </summary>
		public enum TermDefinitionTableParameters {
			TableTitles														= 0,
			ColumnHeaders													= 1,
			EnforceTitles													= 2,
			IgnoreColumnHeaders												= 3,
			NumOfContentParagraphsAllowedBetweenTitleAndTable				= 4,
			SkipTableWithNotCapitalizedDefinitions							= 5,
			TitleDistance													= 6,
			TableBreakParagraphsCount										= 7,
			AllowWrappingColumns											= 8
		}

		/// <summary>
		/// Splits the stored text on the delimiter and drops empty pieces, so "A#B##C" with "#"
		/// gives three entries and an empty value gives an empty array.
		/// </summary>
		public static string[] GetTermDefinitionTableParameter_StringArray(TermDefinitionTableParameters termDefinitionTableParameters, string delimiter) {
			return GetTermDefinitionTableParameter_String(termDefinitionTableParameters).Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// bool.TryParse leaves result false on any text it cannot parse, including null, so a
		/// missing or malformed setting reads as false.
		/// </summary>
		public static bool GetTermDefinitionTableParameter_Bool(TermDefinitionTableParameters termDefinitionTableParameters) {
			bool result = false;
			bool.TryParse(GetTermDefinitionTableParameter_String(termDefinitionTableParameters), out result);
			return result;
		}

		/// <summary>
		/// Unparsable text, including null, reads as 0, which the table walk treats as a zero
		/// distance or a zero break count.
		/// </summary>
		public static int GetTermDefinitionTableParameter_Int(TermDefinitionTableParameters termDefinitionTableParameters) {
			int result = 0;
			int.TryParse(GetTermDefinitionTableParameter_String(termDefinitionTableParameters), out result);
			return result;
		}

		/// <summary>
		/// Each parameter entry is a string array and the value is taken from index 2. A name
		/// absent from the Hashtable gives null, and indexing that null throws.
		/// </summary>
		public static string GetTermDefinitionTableParameter_String(TermDefinitionTableParameters termDefinitionTableParameters) {
			string result = string.Empty;
			result = ((string[])((Hashtable)DataObjectIQ.SideFilters[eSideFilterType.SideFilters_PreProcessors][TERM_DEFINITION_TABLE_PARAMETER][eSideFilterTriggersCollectionType.SideFilterTriggers_12_Table])[termDefinitionTableParameters.ToString()])[2];
			return result;
		}

		/// <summary>
		/// ApplyFilters returns the words that match the prefix pattern. They are cut into runs,
		/// each closed by a word whose text ends with the prefix, and each run is grouped
		/// separately. For example, w1, w2 (ending with the prefix), w3 gives the groups of [w1,
		/// w2] and then of [w3].
		/// </summary>
		public static List<GroupWordsIQ> GetGroupTermsPrefix(List<ParagraphIQ> paragraphsIQ, string patternPrefix, eCompareType compareType, Dispatcher dispatcher) {
			List<WordIQ> wordsFromParagraphs = DocumentIQ.ApplyFilters(paragraphsIQ, patternPrefix, compareType);
			List<WordIQ> wordsFromParagraphsCandidateToTerm = new List<WordIQ>();
			List<GroupWordsIQ> groupTermByPrefix = new List<GroupWordsIQ>();
			foreach (WordIQ word in wordsFromParagraphs) {
				wordsFromParagraphsCandidateToTerm.Add(word);
				// string.EndsWith(string) compares with the current culture, not ordinally.
				if (word.Text.EndsWith(patternPrefix)) {
					groupTermByPrefix.AddRange(
						DocumentIQ.GetGroupWords(wordsFromParagraphsCandidateToTerm, dispatcher));
					// The run buffer is reused, so it must be emptied once its words are grouped.
					wordsFromParagraphsCandidateToTerm.Clear();
				}
			}
			// Groups whatever follows the last prefix-ending word; this list may be empty.
			groupTermByPrefix.AddRange(
				DocumentIQ.GetGroupWords(wordsFromParagraphsCandidateToTerm, dispatcher));
			return groupTermByPrefix;
		}

		/// <summary>
		/// Returns the word that follows the group's last word in the sentence. If there is none
		/// and that last word is a lone quote, the search goes on into the next paragraph. The
		/// group must hold at least one word.
		/// </summary>
		public static WordIQ GetNextSentenceWordInTermsFindingByPrefix(GroupWordsIQ groupTermPrefix) {
			const int LEN = 2;
			// Each quote is compared against the whole word text, so only a word made of exactly
			// that one character counts.
			string[] QUOTES = new string[LEN] { DocumentIQ.QUOTE.ToString(CultureInfo.InvariantCulture), DocumentIQ.QUOTE_H.ToString(CultureInfo.InvariantCulture) };
			int wordIndex = groupTermPrefix.Words.Count - 1;
			WordIQ nextWord = groupTermPrefix.Words[wordIndex].NextSentenceWord;
			if (nextWord == null && QUOTES.Contains(groupTermPrefix.Words[wordIndex].Text)) {
				nextWord = groupTermPrefix.Words[wordIndex].NextParagraphWord;
			}
			return nextWord;
		}

		/// <summary>
		/// Decides whether nextSentenceWord joins the term body and whether collection stops. It
		/// returns the stop flag and the word the caller's cursor should hold. nextSentenceWord
		/// must be non-null with at least one character.
		/// </summary>
		public static Tuple<bool, WordIQ> CollectWordsWhenWordPunctuationAndSuffixExist(WordIQ nextSentenceWord,
			DescriptionIQ descriptionIQ,
			bool boolProcessSuffix,
			List<WordIQ> wordsBody) {
			// The word continues the body when its first character is not a suffix character and a
			// following word exists that is neither a limiter nor one of the two closing double
			// quotes. The flag is then passed back unchanged, so collecting goes on.
			if (!descriptionIQ.DictionarySuffix.ContainsKey(nextSentenceWord.CharactersList[0].Character) &&
				nextSentenceWord.NextSentenceWord != null && nextSentenceWord.NextSentenceWord.WordType != eWordType.Limiter &&
				nextSentenceWord.NextSentenceWord.CharactersList[0].Character != DocumentIQ.QUOTE_DBL_CLOSE &&
				nextSentenceWord.NextSentenceWord.CharactersList[0].Character != DocumentIQ.QUOTE_DBL_Q_CLOSE) {
				wordsBody.Add(nextSentenceWord);
				if (nextSentenceWord.NextSentenceWord == null) {
					boolProcessSuffix = true;
				}
			}
			else {
				// A word opening with a quote that is not a suffix character ends collection
				// without being added.
				if (!descriptionIQ.DictionarySuffix.ContainsKey(nextSentenceWord.CharactersList[0].Character) &&
					(nextSentenceWord.Text[0] == DocumentIQ.QUOTE ||
					 nextSentenceWord.Text[0] == DocumentIQ.QUOTE_H)) {
					boolProcessSuffix = true;
				}
				else if (!descriptionIQ.DictionarySuffix.ContainsKey(nextSentenceWord.CharactersList[0].Character) &&
					nextSentenceWord.NextSentenceWord != null &&
					nextSentenceWord.NextSentenceWord.WordType == eWordType.Limiter &&
					(nextSentenceWord.NextSentenceWord.CharactersList[0].Character == DocumentIQ.QUOTE_DBL_CLOSE ||
					 nextSentenceWord.NextSentenceWord.CharactersList[0].Character == DocumentIQ.QUOTE_DBL_Q_CLOSE)) {
					// The next word is the closing double quote, so this word is the last of the
					// body and collection stops after it.
					wordsBody.Add(nextSentenceWord);
					boolProcessSuffix = true;
				}
				else {
					// Any other case, such as a suffix character, stops collection and moves the
					// cursor back one word, so it points at the last word consumed rather than at
					// the suffix.
					boolProcessSuffix = true;
					nextSentenceWord = nextSentenceWord.PreviousSentenceWord;
				}
			}
			return new Tuple<bool, WordIQ>(boolProcessSuffix, nextSentenceWord);
		}

		/// <summary>
		/// Walks the characters after nextSentenceWord and requires the characters of PatternSuffix
		/// in order, each in the same paragraph as that word's last character. Commas and periods
		/// between them are passed over. Suffix "ab" followed by ",ab" matches: ',' is skipped,
		/// then 'a' and 'b' are consumed. A full match returns boolMatch unchanged; a mismatch, a
		/// break across paragraphs or running out of characters returns false. A null word or no
		/// following character also returns false, while an empty suffix keeps boolMatch.
		/// </summary>
		public static bool CheckIfTermMatchesWhenSuffixIsProcessed(bool boolMatch,
			WordIQ nextSentenceWord, DescriptionIQ descriptionIQ) {
			CharacterIQ nextCharacter = nextSentenceWord != null ? nextSentenceWord.CharactersList[nextSentenceWord.CharactersList.Count - 1].NextCharacter : null;
			if (nextCharacter != null) {
				for (int x = 0; x < descriptionIQ.PatternSuffix.Length; x++) {
					if (nextCharacter != null && nextCharacter.Character == descriptionIQ.PatternSuffix[x] &&
						nextSentenceWord.CharactersList[nextSentenceWord.CharactersList.Count - 1].Position.WordPosition.SentencePosition.ParagraphPosition.ParagraphIndex
						== nextCharacter.Position.WordPosition.SentencePosition.ParagraphPosition.ParagraphIndex) {
						nextCharacter = nextCharacter.NextCharacter;
						continue;
					}
					if (nextCharacter != null) {
						if (nextCharacter.Character == ',' || nextCharacter.Character == '.') {
							nextCharacter = nextCharacter.NextCharacter;
							// Cancels the loop's x++ so the same suffix character is compared with
							// the character after the comma or period. The paragraph check is not
							// applied to these skipped characters.
							x--;
							continue;
						}
					}
					boolMatch = false;
					break;
				}
			}
			else {
				return false;
			}
			return boolMatch;
		}

		/// <summary>
		/// Clears the match when the Word-type word found by SlideToWord from wordIQ (one step,
		/// direction flag false) is a numbering keyword such as one NumberingEngine recognises. If
		/// no word is found, boolMatch is kept.
		/// </summary>
		public static bool CheckTermOnNumberingCandidate(bool boolMatch, WordIQ wordIQ) {
			WordIQ firstWord = DocumentIQ.SlideToWord(wordIQ, new List<WordIQ>(),
				eWordType.Word, 1, false);
			if (firstWord != null && NumberingEngine.HashtableNumberingKeyWords.ContainsKey(firstWord.TextNormalized)) {
				boolMatch = false;
			}
			return boolMatch;
		}

		/// <summary>
		/// Registers a definition found after a prefix. Both the body words and the prefix words
		/// are marked as part of a definition with the pattern hash, and their hash codes are
		/// recorded. Only the body words form the returned group. The group is indexed by text and
		/// added to the description, and boolDefintionDuplicated reports whether the description
		/// already held it. The group is returned even when duplicated.
		/// </summary>
		public static GroupWordsIQ AddDefinedTermFoundByPrefix(
			GroupWordsIQ groupTermPrefix, List<WordIQ> wordsBody, DescriptionIQ descriptionIQ,
			int intTermPatternHash, eGroupWordsIQType groupWordsIQType,
			Hashtable hashtableDefinitions, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts,
			Dispatcher dispatcher, out bool boolDefintionDuplicated) {
			int x;
			for (x = 0; x < wordsBody.Count; x++) {
				wordsBody[x].PartOfDefinition = true;
				wordsBody[x].DefinitionHash = intTermPatternHash;
				int intHashCode = wordsBody[x].GetHashCode();
				// The Hashtable is used as a set of word hash codes; a word already recorded is
				// not added twice.
				if (!hashtableDefinitions.ContainsKey(intHashCode)) {
					hashtableDefinitions.Add(intHashCode, intHashCode);
				}
			}
			for (x = 0; x < groupTermPrefix.Words.Count; x++) {
				groupTermPrefix.Words[x].PartOfDefinition = true;
				groupTermPrefix.Words[x].DefinitionHash = intTermPatternHash;
				int intHashCode = groupTermPrefix.Words[x].GetHashCode();
				if (!hashtableDefinitions.ContainsKey(intHashCode)) {
					hashtableDefinitions.Add(intHashCode, intHashCode);
				}
			}
			GroupWordsIQ groupWordsIqDefinition = new GroupWordsIQ(wordsBody, groupWordsIQType, dispatcher);
			Hashtable dictionaryCharacterMap = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.SideFilters_InDocVocabAccess]["CharacterMap"][eSideFilterTriggersCollectionType.SideFilterTriggers_12_Table];
			// Extended text and the character map are attached only when the group has symbols; a
			// group without symbols keeps neither.
			if (groupWordsIqDefinition.HasSymbols) {
				groupWordsIqDefinition.TextExtended = new TextExtendedIQ(groupWordsIqDefinition.RunsWordML, eCompareTypeSpacesHyphenes.Disable);
				groupWordsIqDefinition.TextAllExtended = new TextExtendedIQ(groupWordsIqDefinition.RunsWordML, eCompareTypeSpacesHyphenes.Disable);
				groupWordsIqDefinition.CharacterTranslation = dictionaryCharacterMap;
			}
			string textKey = groupWordsIqDefinition.TextFromWords;
			// The outer key is the group text and the inner Hashtable is keyed by the group
			// itself, so distinct groups with the same text share one bucket and an equal group is
			// stored once.
			if (!dictionaryTermDefinitionTexts.ContainsKey(textKey)) {
				dictionaryTermDefinitionTexts.Add(textKey, new Hashtable());
			}
			if (!dictionaryTermDefinitionTexts[textKey].ContainsKey(groupWordsIqDefinition)) {
				dictionaryTermDefinitionTexts[textKey].Add(groupWordsIqDefinition, groupWordsIqDefinition);
			}
			groupWordsIqDefinition.Type = groupWordsIQType;
			boolDefintionDuplicated = false;
			descriptionIQ.AddDefinitionLock(groupWordsIqDefinition, ref boolDefintionDuplicated);
			return groupWordsIqDefinition;
		}

		/// <summary>
		/// A body of a single one-character word is rejected outright. Otherwise it qualifies only
		/// if some word has 'A' in its PatternCapitalized and is not a numbering pattern; an empty
		/// list gives false.
		/// </summary>
		public static bool CanProcessWordsCandidates(List<WordIQ> wordsBody) {
			if (wordsBody.Count == 1 && wordsBody[0].CharactersList.Count == 1) {
				return false;
			}
			foreach (WordIQ word in wordsBody) {
				if (word.PatternCapitalized.Any((c) => c == 'A') && word.NumberingPattern == false) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true only when the caller should go on from the updated nextSentenceWord, which
		/// is then the next paragraph word after an opening QUOTE. The ref parameters carry the
		/// moved cursor and the stop flag back to the caller.
		/// </summary>
		public static bool ProcessPunctuationWhenLookingByPrefix(DescriptionIQ descriptionIQ,
			bool boolSuffixExists, List<WordIQ> wordsBody, Dictionary<string, string> dictionaryPairedPunctuations,
			ref WordIQ nextSentenceWord, ref bool boolProcessSuffix) {
			// With a suffix, collection is delegated. Once it stops, a trailing closing limiter
			// without its partner is trimmed from the body.
			if (boolSuffixExists) {
				Tuple<bool, WordIQ> result = CollectWordsWhenWordPunctuationAndSuffixExist(nextSentenceWord, descriptionIQ,
					boolProcessSuffix, wordsBody);
				boolProcessSuffix = result.Item1;
				nextSentenceWord = result.Item2;
				if (boolProcessSuffix) {
					RemoveUnmatchedWords(dictionaryPairedPunctuations, wordsBody);
				}
			}
			else {
				// Without a suffix, an opening quote mark (QUOTE, character code 8216 or either
				// double opening quote) is taken as the first body word, but only while the body
				// is still empty.
				if (nextSentenceWord.Text[0] == DocumentIQ.QUOTE ||
					nextSentenceWord.Text[0] == Convert.ToChar(8216) ||
					nextSentenceWord.Text[0] == DocumentIQ.QUOTE_DBL_OPEN ||
					nextSentenceWord.Text[0] == DocumentIQ.QUOTE_DBL_Q_OPEN) {
					if (wordsBody.Count == 0) {
						wordsBody.Add(nextSentenceWord);
						// A plain QUOTE sends the cursor to the next paragraph word. The other
						// openers return false with boolProcessSuffix untouched, so the caller
						// keeps collecting.
						if (nextSentenceWord.Text[0] == DocumentIQ.QUOTE) {
							nextSentenceWord = nextSentenceWord.NextParagraphWord;
							return true;
						}
						return false;
					}
				}
				// Any other word ends collection without a suffix check.
				boolProcessSuffix = true;
			}
			return false;
		}

		/// <summary>
		/// The last word must be a limiter whose first character is a key of
		/// dictionaryPairedPunctuations; its value is the partner text searched for further back.
		/// If the map pairs ")" with "(", then ["(", "Term", ")"] becomes ["Term"] and ["Term",
		/// ")"] becomes ["Term"]. ["A", "(", "B", ")"] stays unchanged because its partner is found
		/// but is not first.
		/// </summary>
		private static void RemoveUnmatchedWords(Dictionary<string, string> dictionaryPairedPunctuations, List<WordIQ> wordsBody) {
			if (wordsBody.Count > 0) {
				if (wordsBody[wordsBody.Count - 1].WordType == eWordType.Limiter) {
					if (dictionaryPairedPunctuations.ContainsKey(wordsBody[wordsBody.Count - 1].CharactersList[0].Character.ToString())) {
						bool boolBeginMatched = false;
						bool boolRemoveLastWords = false;
						string pairedPunctuationSymbol = dictionaryPairedPunctuations[wordsBody[wordsBody.Count - 1].CharactersList[0].Character.ToString()];
						for (int x = wordsBody.Count - 2; x >= 0; x--) {
							if (wordsBody[x].Text == pairedPunctuationSymbol) {
								boolBeginMatched = true;
								if (x == 0) {
									boolRemoveLastWords = true;
								}
								break;
							}
						}
						if (boolRemoveLastWords) {
							// The partner is the first word, so both ends are dropped; for a
							// two-word body this leaves it empty.
							wordsBody.RemoveAt(0);
							wordsBody.RemoveAt(wordsBody.Count - 1);
						}
						else if (!boolBeginMatched) {
							wordsBody.RemoveAt(wordsBody.Count - 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Breaks each configured plural token into punctuation or separators before its body, the
		/// lowercased letters and digits of the body, and punctuation after the body. For "(s)"
		/// this gives '(' as a first element, "s" as a body and ')' as a last element. Only the
		/// keys matter; the values are null. A null or empty token list leaves all three tables
		/// empty.
		/// </summary>
		public static void FillPluralTokens(out Hashtable pluralTokensLastElements, out Hashtable pluralTokensFirstEelements,
			out Hashtable pluralTokensBodies) {
			List<string> pluralTokens = Terms.ListPluralTokens;
			pluralTokensLastElements = new Hashtable();
			pluralTokensFirstEelements = new Hashtable();
			pluralTokensBodies = new Hashtable();
			if (pluralTokens != null && pluralTokens.Count > 0) {
				for (int x = 0; x < pluralTokens.Count; x++) {
					//token body
					StringBuilder stringBuilderToken = new StringBuilder();
					//token first element
					bool boolElementPlus = false;
					//token last element
					bool boolIsPunctuation = false;
					//token has body
					bool boolHasBody = false;
					for (int y = 0; y < pluralTokens[x].Length; y++) {
						char c = pluralTokens[x][y];
						if (char.IsPunctuation(c) || char.IsSeparator(c)) {
							// Consecutive leading punctuation, as in "((s)", is all recorded as
							// first elements until a body character appears.
							if (!boolElementPlus || (boolElementPlus && !boolHasBody)) {
								if (!pluralTokensFirstEelements.ContainsKey(c)) {
									pluralTokensFirstEelements.Add(c, null);
								}
								if (boolElementPlus) {
									continue;
								}
								boolElementPlus = true;
							}
						}
						// Body characters need not be contiguous: for "s-es" the body is "ses" and
						// '-' becomes a last element.
						if (!char.IsPunctuation(c) && !char.IsSeparator(c)) {
							boolElementPlus = true;
							boolHasBody = true;
							stringBuilderToken.Append(c);
						}
						else if (char.IsPunctuation(c) || char.IsSeparator(c)) {
							if (boolElementPlus) {
								if (boolHasBody) {
									if (!pluralTokensLastElements.ContainsKey(c)) {
										pluralTokensLastElements.Add(c, null);
									}
									if (!boolIsPunctuation) {
										boolIsPunctuation = true;
									}
								}
							}
						}
					}
					if (stringBuilderToken.Length > 0) {
						// ToLower() uses the current culture.
						string strToken = stringBuilderToken.ToString().ToLower();
						if (!pluralTokensBodies.ContainsKey(strToken)) {
							pluralTokensBodies.Add(stringBuilderToken.ToString().ToLower(), null);
						}
					}
				}
			}
		}

		/// <summary>
		/// When the first and last words share a type other than Word, for example two limiters,
		/// both are dropped. The list must not be empty. A single such word is removed once and the
		/// second removal is skipped.
		/// </summary>
		public static void RemoveLimitersIfExist(List<WordIQ> wordsBody) {
			if (wordsBody[0].WordType == wordsBody[wordsBody.Count - 1].WordType && wordsBody[0].WordType != eWordType.Word) {
				wordsBody.RemoveAt(wordsBody.Count - 1);
				if (wordsBody.Count > 0) {
					wordsBody.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// When the description asks for bold, underline, italic or a style, only the trailing run
		/// of words with that formatting is kept. Non-Word entries are kept as they are passed.
		/// Walking back over [plain "the", bold "Big", bold "Term", '"'] stops at "the" and gives
		/// [Big, Term, '"']. Leading non-Word entries are then dropped, and the result may be
		/// empty. A new list is returned and the input list is left as it is.
		/// </summary>
		public static List<WordIQ> ProcessWordsBodyIfDescriptionHasFormatting(DescriptionIQ descriptionIQ, bool boolMatch, List<WordIQ> wordsBody) {
			if (boolMatch) {
				if (descriptionIQ.Bold || descriptionIQ.Underline || descriptionIQ.Italic || !string.IsNullOrEmpty(descriptionIQ.StyleName)) {
					List<WordIQ> wordsFomatted = new List<WordIQ>();
					for (int x = wordsBody.Count - 1; x >= 0; x--) {
						var word = wordsBody[x];
						if (word.WordType == eWordType.Word) {
							if (!WordIQ.CheckIfMatchItalicBoldUnderlineStyleName(descriptionIQ, word)) {
								break;
							}
							wordsFomatted.Insert(0, word);
						}
						else {
							wordsFomatted.Insert(0, word);
						}
					}
					while (wordsFomatted.Count > 0 && wordsFomatted[0].WordType != eWordType.Word) {
						wordsFomatted.RemoveAt(0);
					}
					wordsBody = wordsFomatted;
				}
			}
			return wordsBody;
		}


		/// <summary>
		/// Registers a definition found by suffix the same way as the prefix variant, but sets no
		/// DefinitionHash. It also subscribes StateChanged so the handler is removed when the group
		/// is disposed.
		/// </summary>
		public static GroupWordsIQ AddDefinedTermFoundBySuffix(DescriptionIQ descriptionIQ,
			Hashtable hashtableDefinitions, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts,
			Dispatcher dispatcher, eGroupWordsIQType groupWordsIQType, List<WordIQ> wordsBody,
			out bool boolDefinitionDuplicated) {
			for (int x = 0; x < wordsBody.Count; x++) {
				wordsBody[x].PartOfDefinition = true;
				int intHashCode = wordsBody[x].GetHashCode();
				if (!hashtableDefinitions.ContainsKey(intHashCode)) {
					hashtableDefinitions.Add(intHashCode, intHashCode);
				}
			}
			GroupWordsIQ groupWordsIqDefinition = new GroupWordsIQ(wordsBody, groupWordsIQType, dispatcher);
			//store extra information
			Hashtable dictionaryCharacterMap = (Hashtable)DataObjectIQ.SideFilters[eSideFilterType.SideFilters_InDocVocabAccess]["CharacterMap"][eSideFilterTriggersCollectionType.SideFilterTriggers_12_Table];
			if (groupWordsIqDefinition.HasSymbols) {
				groupWordsIqDefinition.TextExtended = new TextExtendedIQ(groupWordsIqDefinition.RunsWordML, eCompareTypeSpacesHyphenes.Disable);
				groupWordsIqDefinition.TextAllExtended = new TextExtendedIQ(groupWordsIqDefinition.RunsWordML, eCompareTypeSpacesHyphenes.Disable);
				groupWordsIqDefinition.CharacterTranslation = dictionaryCharacterMap;
			}
			string strTextKey = groupWordsIqDefinition.TextFromWords;
			if (!dictionaryTermDefinitionTexts.ContainsKey(strTextKey)) {
				dictionaryTermDefinitionTexts.Add(strTextKey, new Hashtable());
			}
			if (!dictionaryTermDefinitionTexts[strTextKey].ContainsKey(groupWordsIqDefinition)) {
				dictionaryTermDefinitionTexts[strTextKey].Add(groupWordsIqDefinition, groupWordsIqDefinition);
			}
			groupWordsIqDefinition.Type = groupWordsIQType;
			groupWordsIqDefinition.StateChanged += StateChanged;
			boolDefinitionDuplicated = false;
			descriptionIQ.AddDefinitionLock(groupWordsIqDefinition, ref boolDefinitionDuplicated);
			return groupWordsIqDefinition;
		}

		/// <summary>
		/// Only a Disposed operation detaches the handler; every other operation is ignored.
		/// </summary>
		private static void StateChanged(object sender, IQEventOperation e) {
			GroupWordsIQ groupWordsDefinitionIQ = sender as GroupWordsIQ;
			if (e.Operation == eOperation.Disposed)
				if (groupWordsDefinitionIQ != null)
					groupWordsDefinitionIQ.StateChanged -= StateChanged;
		}

		/// <summary>
		/// Finds term definitions laid out in tables for a Table-subtype description. For each
		/// table block it collects the paragraphs of the column chosen by InTableColumnInfo, or
		/// marks the whole block as skipped. Afterwards it withdraws skipped paragraphs already
		/// held as instances and registers the accepted ones as definitions. For each accepted term
		/// it releases exact-text words found elsewhere in the story from the instance results. An
		/// abort returns at once and leaves any partial registrations in place.
		/// </summary>
		public static void LocateTermsDefinitionsInTable(List<ParagraphIQ> paragraphsIQ, DescriptionIQ descriptionIQ,
			Hashtable hashtableDefinitions, Hashtable hashtableInstances,
			Hashtable hashtableInstancesOff, eCompareType compareType,
			Dictionary<string, Hashtable> dictionaryTermDefinitionTexts, Dispatcher dispatcher, bool isFindNotCapitalizedTerms) {
			if (descriptionIQ.DescriptionSubtype != eDescriptionSubType.Table) {
				throw new ArgumentException("description is not of Table subtype", "descriptionIQ");
			}

			// Sorts the caller's list in place into document order, which the position check below
			// depends on.
			paragraphsIQ.Sort(DocumentIQ.GetCompareParagraphsPosition());

			string[] stringsTitle													= GetTermDefinitionTableParameter_StringArray(TermDefinitionTableParameters.TableTitles, "#");
			string[] stringsColumnHeaders											= GetTermDefinitionTableParameter_StringArray(TermDefinitionTableParameters.ColumnHeaders, "#");
			bool boolTitleEnabled													= GetTermDefinitionTableParameter_Bool(TermDefinitionTableParameters.EnforceTitles);
			bool boolColumnHeadersIgnored											= GetTermDefinitionTableParameter_Bool(TermDefinitionTableParameters.IgnoreColumnHeaders);
			// Skipping tables by case applies only in the non-capitalized mode.
			bool boolSkipTableWithNotCapitalizedDefinitions							= isFindNotCapitalizedTerms && GetTermDefinitionTableParameter_Bool(TermDefinitionTableParameters.SkipTableWithNotCapitalizedDefinitions);
			bool boolAllowWrappingColumns											= GetTermDefinitionTableParameter_Bool(TermDefinitionTableParameters.AllowWrappingColumns);
			int intTitleDistance													= GetTermDefinitionTableParameter_Int(TermDefinitionTableParameters.TitleDistance);
			int intNumOfContentParagraphsAllowedBetweenTitleAndTable = GetTermDefinitionTableParameter_Int(TermDefinitionTableParameters.NumOfContentParagraphsAllowedBetweenTitleAndTable);
			int intTableBreakParagraphsCount										= GetTermDefinitionTableParameter_Int(TermDefinitionTableParameters.TableBreakParagraphsCount);

			List<ParagraphIQ> insideTableParagraphs = new List<ParagraphIQ>();
			List<ParagraphIQ> insideTableSkippedNoncapitalizedParagraphs = new List<ParagraphIQ>();
			Dictionary<int, List<ParagraphIQ>> possibleNestedTableParagraphs = new Dictionary<int, List<ParagraphIQ>>();

			ParagraphIQ paragraphIqPrevious = null;
			foreach (ParagraphIQ paragraphIQ in paragraphsIQ) {
				if (ProcessHelpers.Abort) {
					return;
				}
				bool boolUseStart = false;
				ParagraphIQ paragraphStart = paragraphIQ;

				// paragraphIqPrevious is the last paragraph of the block just handled, so
				// paragraphs up to it are passed over and each block is processed once.
				if (paragraphIqPrevious == null || paragraphIqPrevious.Position < paragraphStart.Position) {

					#region #                     PROCESS TABLE TITLE

					if (!paragraphIQ.InsideTable) {
						// When titles are enforced, a paragraph outside a table may be a title.
						// The search hops forward, up to NumOfContent+1 times, to the next
						// paragraph holding a word, to find a table below it.
						if (boolTitleEnabled && paragraphStart.WordsAll.Count > 0) {
							int intParagraphDistance = intNumOfContentParagraphsAllowedBetweenTitleAndTable;
							// The forward gap budget is the larger of the title distance and the
							// break count, and each hop uses up its own gap. With budget 2, a
							// title in P10 whose next word is in a table paragraph P11 uses a gap
							// of 1 (less than 2), so the table starts at P11.
							int intTitleDistanceMax = Math.Max(intTitleDistance, intTableBreakParagraphsCount);
							for (; intParagraphDistance >= 0 && !boolUseStart; intParagraphDistance--) {
								WordIQ wordIQTitle = DocumentIQ.SlideToWord(paragraphStart.WordsAll.LastOrDefault(),
									new List<WordIQ>(), eWordType.Word, 1, true);
								if (wordIQTitle == null || wordIQTitle.Position.ParagraphIndex - paragraphStart.Position.ParagraphIndex >=
									intTitleDistanceMax) {
									break;
								}
								intTitleDistanceMax = intTitleDistanceMax - (wordIQTitle.Position.ParagraphIndex -
										paragraphStart.Position.ParagraphIndex);
								if (wordIQTitle.Sentence.Paragraph.InsideTable) {
									boolUseStart = true;
								}
								// The start moves to the hop's paragraph even when it is outside a
								// table; the InsideTable check below then decides whether a table
								// was reached.
								paragraphStart = wordIQTitle.Sentence.Paragraph;
							}
						}
					}

					#endregion

					#region -                      PROCESS TABLE
					if (paragraphStart.InsideTable) {
						string strTableID = paragraphStart.TableCell.TableId;
						bool boolSkipTable = false;
						ParagraphIQ paragraphIqTop = paragraphStart;
						ParagraphIQ paragraphIqPreviousMain = paragraphStart;
						ParagraphIQ paragraphIqPrior = paragraphStart;
						int intSkipParagraphs = 0;
						// Walks back to the topmost table paragraph of the block. When titles are
						// enforced, up to intTableBreakParagraphsCount non-table paragraphs in a
						// row may sit between table parts of one block.
						while (paragraphIqPrior != null &&
							(paragraphIqPrior.InsideTable || (intSkipParagraphs < intTableBreakParagraphsCount && boolTitleEnabled))) {
							if (ProcessHelpers.Abort) {
								return;
							}
							if (!paragraphIqPrior.InsideTable) {
								intSkipParagraphs++;
							}
							else {
								intSkipParagraphs = 0;
								paragraphIqTop = paragraphIqPrior;
							}
							paragraphIqPrior = paragraphIqPrior.PreviousParagraph;
						}
						// A block without a matching title above its top is marked skipped, but
						// its paragraphs are still collected so any existing instances can be
						// withdrawn.
						if (boolTitleEnabled) {
							boolSkipTable = !TableHasCorrectTitle(stringsTitle, paragraphIqTop, intTitleDistance,
								intNumOfContentParagraphsAllowedBetweenTitleAndTable, dispatcher);
						}
						paragraphIqPrior = paragraphIqTop;
						intSkipParagraphs = 0;
						// Walks forward from the top and collects paragraphs by column. The loop
						// also keeps going while collected columns are pending, so a block ending
						// at the document end (cursor null) is still flushed.
						while (possibleNestedTableParagraphs.Count > 0 || (paragraphIqPrior != null &&
							(paragraphIqPrior.InsideTable || (intSkipParagraphs < intTableBreakParagraphsCount && boolTitleEnabled)))) {
							if (ProcessHelpers.Abort) {
								return;
							}
							if (paragraphIqPrior == null || !paragraphIqPrior.InsideTable) {
								intSkipParagraphs++;
								// The first non-table paragraph, or the document end, closes a
								// table part and flushes what was collected. Later gaps in the
								// same run only count toward the break limit.
								if (intSkipParagraphs == 1) {
									if (possibleNestedTableParagraphs.Keys.Count > 0) {
										// The number of distinct columns collected must equal the
										// description's column count.
										if (possibleNestedTableParagraphs.Keys.Count != descriptionIQ.TableColumnsWidth) {
											boolSkipTable = true;
										}
										// InTableColumnInfo indexes the sorted column numbers. A
										// block with fewer gathered columns is skipped.
										int[] intKeysSorted = possibleNestedTableParagraphs.Keys.OrderBy(kvp => kvp).ToArray();
										if (descriptionIQ.InTableColumnInfo >= intKeysSorted.Length) {
											boolSkipTable = true;
										}
										int intKey = boolSkipTable ? -1 : intKeysSorted[descriptionIQ.InTableColumnInfo];
										// In non-capitalized mode, a single paragraph of the
										// chosen column that fails the case test rejects the whole
										// block.
										if (boolSkipTableWithNotCapitalizedDefinitions && !boolSkipTable) {
											List<ParagraphIQ> paragraphIQsInSelectedColumn = possibleNestedTableParagraphs[intKey];

											bool anyParagraphWithNoApplicableCase = paragraphIQsInSelectedColumn.Any(x =>
												!TableParagraphHasApplicableCase(x, isFindNotCapitalizedTerms));

											if (anyParagraphWithNoApplicableCase) {
												boolSkipTable = true;
											}
										}
										// Rejected blocks send every collected paragraph, from all
										// columns, to the withdrawal list.
										if (boolSkipTable) {
											foreach (
												int intKeyColumn in possibleNestedTableParagraphs.Keys) {
												insideTableSkippedNoncapitalizedParagraphs.AddRange(possibleNestedTableParagraphs[intKeyColumn]);
											}
										}
										else {

											// Accepted blocks keep only the paragraphs of the
											// chosen column that pass the case test.
											insideTableParagraphs.AddRange(
												possibleNestedTableParagraphs[intKey]
												.Where(
													x => TableParagraphHasApplicableCase(x, isFindNotCapitalizedTerms))
												.ToList());
										}
										// boolSkipTable is not reset here, so once set it also
										// applies to later parts of the same block.
										possibleNestedTableParagraphs.Clear();
									}
								}
							}
							else {
								intSkipParagraphs = 0;
								// Cells marked as control characters are not collected, but they
								// still become paragraphIqPreviousMain below.
								if (paragraphIqPrior.TableCell.ControlCharacter == false) {
									// A column index at or beyond TableColumnsWidth rejects the
									// block unless wrapping columns are allowed.
									if (boolAllowWrappingColumns == false && paragraphIqPrior.TableCell.Column >= descriptionIQ.TableColumnsWidth) {
										boolSkipTable = true;
									}
									// A paragraph from another table id inside the walk, such as a
									// nested table, is accepted only when the previous paragraph
									// was in a column after the first. The walk then skips forward
									// to the next paragraph of the original table, and the block
									// is rejected if none follows directly.
									if (strTableID != paragraphIqPrior.TableCell.TableId) {
										if (paragraphIqPreviousMain.TableCell.ControlCharacter == false ||
											paragraphIqPrior.TableCell.Column != 0) {
											if (paragraphIqPreviousMain.TableCell.Column > 0) {
												ParagraphIQ paragraphIqPriorLeft = paragraphIqPrior;
												while (paragraphIqPriorLeft.InsideTable && paragraphIqPriorLeft.TableCell.TableId != strTableID) {
													paragraphIqPriorLeft = paragraphIqPriorLeft.NextParagraph;
												}
												if (!paragraphIqPriorLeft.InsideTable || paragraphIqPriorLeft.TableCell.TableId != strTableID) {
													boolSkipTable = true;
												}
												paragraphIqPrior = paragraphIqPriorLeft;
												paragraphIqPrevious = paragraphIqPrior.PreviousParagraph;
												continue;
											}
											// In the other cases of a differing table id the block
											// is rejected.
											boolSkipTable = true;
										}
									}
									// Requires more than one entry in WordsAll. When headers are
									// ignored, header rows and cells whose whole text equals a
									// configured header are left out.
									if (paragraphIqPrior.WordsAll.Count > 1) {
										if (boolColumnHeadersIgnored == false || (paragraphIqPrior.TableCell.HeaderRow ==
											false && PossibleColumnHeader(paragraphIqPrior, stringsColumnHeaders, dispatcher) == false)) {
											int intCurrentColumns = paragraphIqPrior.TableCell.Column;
											if (!possibleNestedTableParagraphs.ContainsKey(intCurrentColumns)) {
												possibleNestedTableParagraphs[intCurrentColumns] = new List<ParagraphIQ>();
											}
											possibleNestedTableParagraphs[intCurrentColumns].Add(paragraphIqPrior);
										}
									}
								}
								paragraphIqPreviousMain = paragraphIqPrior;
							}
							// After the document end the cursor stays null, and the loop exits
							// once the flush has cleared the pending columns.
							paragraphIqPrior = paragraphIqPrior != null ? paragraphIqPrior.NextParagraph : null;
						}
						// Records where this block ended for the position check of the outer loop.
						paragraphIqPrevious = paragraphIqPreviousMain;
					}
				}
			}
			
			#endregion

			#region .                      CLEAR INSTANCES
			// A rejected table paragraph is withdrawn only if the description already holds its
			// trimmed text as an instance; its words are then released from the term-instance
			// results.
			foreach (ParagraphIQ paragraphIQ in insideTableSkippedNoncapitalizedParagraphs) {
				if (ProcessHelpers.Abort) {
					return;
				}
				GroupWordsIQ groupWordsIqDefinition = new GroupWordsIQ(paragraphIQ.WordsAll, eGroupWordsIQType.DocumentBody, dispatcher);
				groupWordsIqDefinition.TrimLeft();
				groupWordsIqDefinition.TrimRight();
				if (groupWordsIqDefinition.Words.Count != 0 && descriptionIQ.Instances.ContainsKey(groupWordsIqDefinition)) {
					descriptionIQ.RemoveDefinition(groupWordsIqDefinition);
					for (int intWord = 0; intWord < groupWordsIqDefinition.Words.Count; intWord++) {
						groupWordsIqDefinition.Words[intWord].RunReleaseFromResultsTermsInstance();
					}
				}
			}
			#endregion


			#region +                      PROCESS DEFINITIONS

			// Each accepted paragraph becomes one definition, typed by mode, after trimming,
			// stripping of unbalanced or enclosing delimiters and removal of control words.
			foreach (ParagraphIQ paragraphIQ in insideTableParagraphs) {
				if (ProcessHelpers.Abort) {
					return;
				}
				GroupWordsIQ groupWordsIqDefinition = new GroupWordsIQ(paragraphIQ.WordsAll, isFindNotCapitalizedTerms ? eGroupWordsIQType.TableBodyNoncapitalized : eGroupWordsIQType.DocumentBody, dispatcher);
				groupWordsIqDefinition.TrimLeft();
				groupWordsIqDefinition.TrimRight();
                TrimDelimiters(groupWordsIqDefinition);
				RemoveWordsWithTypeControl(groupWordsIqDefinition);

				if (groupWordsIqDefinition.Words.Count != 0) {
					List<WordIQ> wordIQsDefinition = groupWordsIqDefinition.Words;
					for (int x = 0; x < wordIQsDefinition.Count; x++) {
						wordIQsDefinition[x].PartOfDefinition = true;
						int intHashCode = wordIQsDefinition[x].GetHashCode();
						if (!hashtableDefinitions.ContainsKey(intHashCode)) {
							hashtableDefinitions.Add(intHashCode, intHashCode);
						}
					}
					string strDefinitionText = groupWordsIqDefinition.TextFromWords;
					if (!dictionaryTermDefinitionTexts.ContainsKey(strDefinitionText)) {
						dictionaryTermDefinitionTexts.Add(strDefinitionText, new Hashtable());
					}
					if (!dictionaryTermDefinitionTexts[strDefinitionText].ContainsKey(groupWordsIqDefinition)) {
						dictionaryTermDefinitionTexts[strDefinitionText].Add(groupWordsIqDefinition, groupWordsIqDefinition);
					}
					groupWordsIqDefinition.Type = isFindNotCapitalizedTerms ? eGroupWordsIQType.TableBodyNoncapitalized : eGroupWordsIQType.TableBodyCapitalized;
					bool boolDefintionDuplicated = false;
					descriptionIQ.AddDefinitionLock(groupWordsIqDefinition, ref boolDefintionDuplicated);
					// A definition the description already holds is disposed and does not trigger
					// the release of its instances.
					if (boolDefintionDuplicated) {
						groupWordsIqDefinition.Dispose();
						continue;
					}
					// The instance search covers only the story of the definition's first word.
					List<ParagraphIQ> storyParagraphsIQ = groupWordsIqDefinition.Words[0].Sentence.Paragraph.Document.StoriesParagraphs[groupWordsIqDefinition.Words[0].Position.StoryType];
					// Each pluralized form is searched separately. Groups are skipped when they
					// are the definition itself or do not match the form exactly with ordinal
					// comparison. Any word of a remaining group that is recorded as an instance,
					// in either the on or the off table, is released.
					List<string> stringsDefinitionPluralized = DataObjectIQ.PluralizeTerm(groupWordsIqDefinition, dictionaryTermDefinitionTexts);
					for (int intDefinitionPluralized = 0; intDefinitionPluralized < stringsDefinitionPluralized.Count; intDefinitionPluralized++) {
						if (ProcessHelpers.Abort) {
							return;
						}
						List<WordIQ> wordIQsCandidate = DocumentIQ.ApplyFilters(storyParagraphsIQ, stringsDefinitionPluralized[intDefinitionPluralized], compareType);
						List<GroupWordsIQ> groupWordsCandidatesAll = DocumentIQ.GetGroupWords(wordIQsCandidate, dispatcher);
						for (int intGroupWords = 0; intGroupWords < groupWordsCandidatesAll.Count; intGroupWords++) {
							if (groupWordsIqDefinition.GetHashCode() == groupWordsCandidatesAll[intGroupWords].GetHashCode()) {
								continue;
							}
							if (string.CompareOrdinal(groupWordsCandidatesAll[intGroupWords].Text, stringsDefinitionPluralized[intDefinitionPluralized]) != 0) {
								continue;
							}
							if (hashtableDefinitions.Contains(groupWordsCandidatesAll[intGroupWords])) {
								continue;
							}
							for (int intWord = 0; intWord < groupWordsCandidatesAll[intGroupWords].Words.Count; intWord++) {
								if (hashtableInstances.ContainsKey(groupWordsCandidatesAll[intGroupWords].Words[intWord].GetHashCode()) ||
									hashtableInstancesOff.ContainsKey(groupWordsCandidatesAll[intGroupWords].Words[intWord].GetHashCode())) {
									groupWordsCandidatesAll[intGroupWords].Words[intWord].RunReleaseFromResultsTermsInstance();
								}
							}
						}
					}
				}
			}
			#endregion

		}

		/// <summary>
		/// Iterates backwards so that removing an entry does not shift indices still to be visited.
		/// </summary>
		private static void RemoveWordsWithTypeControl(GroupWordsIQ groupWordsIqDefinition) {
			for (int x = groupWordsIqDefinition.Words.Count - 1; x >= 0; x--) {
				if (groupWordsIqDefinition.Words[x].WordType == eWordType.Control) {
					groupWordsIqDefinition.Words.RemoveAt(x);
				}
			}
		}

		/// <summary>
		/// Compares the whole trimmed text of the cell, lowercased with the invariant culture, for
		/// exact equality with each header. Titles, by contrast, are matched by substring.
		/// </summary>
		private static bool PossibleColumnHeader(ParagraphIQ paragraph, string[] stringsColumnHeaders, Dispatcher dispatcher) {
			GroupWordsIQ groupWordsIqIgnore = new GroupWordsIQ(paragraph.WordsAll, eGroupWordsIQType.IgnoreMeasuring, dispatcher);
			groupWordsIqIgnore.TrimLeft();
			groupWordsIqIgnore.TrimRight();
			bool boolResult = false;
			foreach (string columnHeader in stringsColumnHeaders) {
				if (string.CompareOrdinal(groupWordsIqIgnore.TextAll.ToLower(CultureInfo.InvariantCulture), columnHeader.ToLower(CultureInfo.InvariantCulture)) == 0) {
					boolResult = true;
					break;
				}
			}
			return boolResult;
		}

        /// <summary>
        /// Works in three passes. First, a leading opener whose closer does not end the last word
        /// is dropped. Second, matching pairs are stripped from both ends while the first and last
        /// words share a type. Third, the first pass repeats for openers uncovered by the
        /// stripping. ["(", "Term", ")"] keeps its words in the first pass and becomes ["Term"] in
        /// the second; ["(", "Term"] loses "(" in the first pass.
        /// </summary>
        private static void TrimDelimiters(GroupWordsIQ groupWordsIqDefinition) {
            //Delete left words until first word is not a delimiter
            while (groupWordsIqDefinition.Words.Count > 0) {
                // The closer is looked for at the last character of the last word. QUOTE accepts
                // QUOTE or QUOTE_H as its closer here, and character code 8216 accepts either as
                // well.
                if ((groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.OPEN_PARENTHESIS &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.CLOSE_PARENTHESIS) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == '{' &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != '}') ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == '<' &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != '>') ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == '[' &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != ']') ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_H) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == Convert.ToChar(8216) &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_H &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_OPEN &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_DBL_CLOSE) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_Q_OPEN &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_DBL_Q_CLOSE) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_Q_CLOSE &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_DBL_Q_CLOSE)) {
                    groupWordsIqDefinition.Words.RemoveAt(0);
                    continue;
                }
                if (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_Q_CLOSE) {
                    if (groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_DBL_Q_CLOSE) {
                        groupWordsIqDefinition.Words.RemoveAt(0);
                        continue;
                    }
                }
                break;
            }
            //Delete left and right words when first word is opened and last is closed
            while (groupWordsIqDefinition.Words.Count > 1) {
                // Pairs are stripped only when both end words are of the same type, and the closer
                // is looked for at the first character of the last word. Here QUOTE pairs only
                // with QUOTE, and code 8216 only with QUOTE_H.
                if (groupWordsIqDefinition.FirstWord.WordType != groupWordsIqDefinition.LastWord.WordType) {
                    break;
                }
                if ((groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.OPEN_PARENTHESIS &&
                    groupWordsIqDefinition.LastWord.FirstCharacter.Character == DocumentIQ.CLOSE_PARENTHESIS) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == '{' &&
                    groupWordsIqDefinition.LastWord.FirstCharacter.Character == '}') ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == '<' &&
                    groupWordsIqDefinition.LastWord.FirstCharacter.Character == '>') ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == '[' &&
                    groupWordsIqDefinition.LastWord.FirstCharacter.Character == ']') ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE &&
                    groupWordsIqDefinition.LastWord.FirstCharacter.Character == DocumentIQ.QUOTE) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == Convert.ToChar(8216) &&
                    groupWordsIqDefinition.LastWord.FirstCharacter.Character == DocumentIQ.QUOTE_H) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_OPEN &&
                    groupWordsIqDefinition.LastWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_CLOSE) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_Q_OPEN &&
                    groupWordsIqDefinition.LastWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_Q_CLOSE)) {
                    groupWordsIqDefinition.Words.RemoveAt(groupWordsIqDefinition.Words.Count - 1);
                    groupWordsIqDefinition.Words.RemoveAt(0);
                    continue;
                }
                if (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_Q_CLOSE) {
                    if (groupWordsIqDefinition.LastWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_Q_CLOSE) {
                        groupWordsIqDefinition.Words.RemoveAt(groupWordsIqDefinition.Words.Count - 1);
                        groupWordsIqDefinition.Words.RemoveAt(0);
                        continue;
                    }
                }
                break;
            }

            //Delete left words again while first word is an unmatched delimiter
            while (groupWordsIqDefinition.Words.Count > 0) {
                if ((groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.OPEN_PARENTHESIS &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.CLOSE_PARENTHESIS) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == '{' &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != '}') ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == '<' &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != '>') ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == '[' &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != ']') ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_H) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == Convert.ToChar(8216) &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_H &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_OPEN &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_DBL_CLOSE) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_Q_OPEN &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_DBL_Q_CLOSE) ||
                    (groupWordsIqDefinition.FirstWord.FirstCharacter.Character == DocumentIQ.QUOTE_DBL_Q_CLOSE &&
                    groupWordsIqDefinition.LastWord.LastCharacter.Character != DocumentIQ.QUOTE_DBL_Q_CLOSE)) {
                    groupWordsIqDefinition.Words.RemoveAt(0);
                    continue;
                }
                break;
            }
        }

		/// <summary>
		/// Classifies a table cell by case, looking only at Word-type words. A word is lowercase
		/// when it is not Capitalized, CapitalizedMixed or Uppercase. A lowercase first word other
		/// than "the", or a lowercase later word longer than four characters, is a hit. With no
		/// hit, the last word decides, and no word at all counts like a lowercase last word. In
		/// capitalized mode "Effective Date" and "the Company" pass, while "Agreement means this"
		/// (hit on "means") and "Term of" (last word "of") fail. Non-capitalized mode returns the
		/// opposite.
		/// </summary>
		private static bool TableParagraphHasApplicableCase(ParagraphIQ paragraph, bool isFindNotCapitalizedTerms) {
			List<WordIQ> paragraphWords = paragraph.WordsAll;
			bool isFirstWord = true;
			WordIQ currentWord = null;

			if (isFindNotCapitalizedTerms) {
				foreach (var word in paragraphWords) {
					if (word.WordType == eWordType.Word) {
						if ((isFirstWord && word.Capitalized == false && word.CapitalizedMixed == false && word.Uppercase == false && word.Text != "the" ||
							 (isFirstWord == false && word.Capitalized == false && word.CapitalizedMixed == false && word.Uppercase == false && word.Text.Length > 4))) {
							return true;
						}
						else {
							currentWord = word;
							isFirstWord = false;
						}
					}
				}

				if (currentWord == null || (currentWord.Capitalized == false && currentWord.CapitalizedMixed == false && currentWord.Uppercase == false)) {
					// all words lowercase, this is a continued term description
					return true;
				}
				else {
					return false;
				}
			}

			else {
				foreach (var word in paragraphWords) {
					if (word.WordType == eWordType.Word) {
						if ((isFirstWord && word.Capitalized == false && word.CapitalizedMixed == false && word.Uppercase == false && word.Text != "the" ||
							 (isFirstWord == false && word.Capitalized == false && word.CapitalizedMixed == false && word.Uppercase == false && word.Text.Length > 4))) {
							return false;
						}
						else {
							currentWord = word;
							isFirstWord = false;
						}
					}
				}

				if (currentWord == null || (currentWord.Capitalized == false && currentWord.CapitalizedMixed == false && currentWord.Uppercase == false)) {
					// all words lowercase, this is a failed or partial term definition
					return false;
				}
				else {
					return true;
				}
			}
		}

		/// <summary>
		/// Checks whether a configured title appears above the table that holds paragraphIQ. It
		/// moves to the first paragraph of the contiguous table run and then hops back, up to
		/// numOfContentParagraphsAllowedBetween+1 times, to the nearest paragraph holding a word. A
		/// hop fails if that word is more than titleDistance paragraphs away or sits inside a
		/// table. Success is a case-insensitive substring match of any title in that paragraph's
		/// full text. With no titles configured the result is always false, so enforcing titles
		/// then rejects every table.
		/// </summary>
		private static bool TableHasCorrectTitle(string[] stringsTitle, ParagraphIQ paragraphIQ, int titleDistance, int numOfContentParagraphsAllowedBetween, Dispatcher dispatcher) {
			if (paragraphIQ == null) {
				return false;
			}
			if (!paragraphIQ.InsideTable) {
				return false;
			}
			ParagraphIQ paragraphIQPrev = paragraphIQ;
			while (paragraphIQPrev.PreviousParagraph != null && paragraphIQPrev.PreviousParagraph.InsideTable) {
				paragraphIQPrev = paragraphIQPrev.PreviousParagraph;
			}
			if (stringsTitle != null && stringsTitle.Length > 0) {
				for (; numOfContentParagraphsAllowedBetween >= 0; numOfContentParagraphsAllowedBetween--) {
					// The first paragraph of the run must have at least one sentence with at least
					// one word.
					WordIQ wordIQ = paragraphIQPrev.Sentences[0].Words[0];
					WordIQ wordIQFound = DocumentIQ.SlideToWord(wordIQ, new List<WordIQ>(), eWordType.Word, 1, false);
					if (wordIQFound == null || (wordIQ.Position.ParagraphIndex - wordIQFound.Position.ParagraphIndex) > titleDistance) {
						return false;
					}
					if (wordIQFound.Sentence.Paragraph.InsideTable) {
						return false;
					}
					GroupWordsIQ groupWordsIqIgnore = new GroupWordsIQ(wordIQFound.Sentence.Paragraph.WordsAll, eGroupWordsIQType.IgnoreMeasuring, dispatcher);
					foreach (string title in stringsTitle) {
						if (groupWordsIqIgnore.TextAll.ToLower(CultureInfo.InvariantCulture).Contains(title.ToLower(CultureInfo.InvariantCulture))) {
							return true;
						}
					}
					paragraphIQPrev = wordIQFound.Sentence.Paragraph;
				}
			}
			return false;
		}
        /// <summary>
        /// Read once when the type's static fields are initialized; an entry that is missing or not
        /// a Hashtable gives an empty list, so no body counts as a pronoun.
        /// </summary>
        public static readonly Hashtable PronounsExclusionList = DataObjectIQ.SideFilters[eSideFilterType.SideFilters_Pronouns]["Pronouns"][eSideFilterTriggersCollectionType.SideFilterTriggers_12_Table] as Hashtable
                            ?? new Hashtable();
        /// <summary>
        /// Only a body of exactly one word can be a pronoun; its normalized text is looked up.
        /// </summary>
        public static bool IsPronoun(List<WordIQ> wordsBody) {
            return wordsBody.Count == 1 && PronounsExclusionList.ContainsKey(wordsBody[0].TextNormalized);
        }

		/// <summary>
		/// Provides the rank comparison of DefinedTermsDescriptionsComparer for sorting
		/// descriptions.
		/// </summary>
		public static Comparison<DescriptionIQ> GetComparisonDescription() {
			return DefinedTermsDescriptionsComparer.CompareRanks;
		}

		/// <summary>
		/// Writes nothing unless logging is enabled; the entry is labelled with the operation text
		/// "AddDefintion".
		/// </summary>
		public static void LogAddDefinition(string rootFunction, int level, WordIQ word, string functionName, string filter, string callingFunction) {
			if (DataObjectIQ.LoggingEnabled) {
				string msg = WordIQ.GetFormattedMessageWithFilterAndWord(rootFunction, level, word, filter, callingFunction, "AddDefintion", false);
				Logger.Write(msg);
			}
		}

		/// <summary>
		/// Same as LogAddDefinition but labels the entry "AddInstance".
		/// </summary>
		public static void LogAddInstance(string rootFunction, int level, WordIQ word, string functionName, string filter, string callingFunction) {
			if (DataObjectIQ.LoggingEnabled) {
				string msg = WordIQ.GetFormattedMessageWithFilterAndWord(rootFunction, level, word, filter, callingFunction, "AddInstance", false);
				Logger.Write(msg);
			}
		}

	}
}
