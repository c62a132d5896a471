/*
 * Gives WordIQ a large set of static yes/no tests that the filters call on one word at a time.
 * Each predicate works out a boolean and hands it to Status, which logs it when logging is enabled
 * and returns it unchanged, so logging never alters a result. The log entry carries the tracing
 * arguments and the predicate's own name, picked up through CallerMemberName. Neighbours are
 * reached through three separate link chains: NextWord/PreviousWord, the sentence links and the
 * paragraph link. Null-conditional access and the null checks in the private type helpers make a
 * missing neighbour count as false. The passed word itself must not be null, because almost every
 * predicate dereferences it directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Symenex.IQ.Build.Numbering;
using Symenex.Logging;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// Static word predicates used by the filters. Each takes the tracing arguments (root function,
    /// call level, filter, calling function), tests the given word or one of its neighbours, logs
    /// the outcome under its own name through LogStatus and returns it. "InSentence" variants walk
    /// the sentence links, "InParagraph" the paragraph links, the others the plain word chain;
    /// a missing neighbour makes a test false.
    /// </summary>
    public partial class WordIQ
    {
        /// <summary>Marker written in log lines.</summary>
        public const string Info = "INFO";

        /// <summary>Label for group words in log lines.</summary>
        public const string GroupWords = "GroupWords";

        #region Neighbours exist
        /// <summary>
        /// Tests only whether the link is set, without looking at the neighbour's type, so a space
        /// or punctuation word counts as an existing next word.
        /// </summary>
        public static bool NextWordExists(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NextWord != null);
        /// <summary>
        /// The ?. stops at a missing first neighbour, so the whole expression becomes null and the
        /// test is false both for the last word and for the one before it.
        /// </summary>
        public static bool NextNextWordExists(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NextWord?.NextWord != null);
        /// <summary>
        /// Follows NextSentenceWord instead of NextWord, so the answer comes from the sentence
        /// links and can differ from NextWordExists on the same word.
        /// </summary>
        public static bool NextWordInSentenceExists(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NextSentenceWord != null);
        public static bool NextNextWordInSentenceExists(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NextSentenceWord?.NextSentenceWord != null);
        /// <summary>
        /// Uses the paragraph link, which is the only predicate in this file that walks
        /// NextParagraphWord.
        /// </summary>
        public static bool NextWordInParagraphExists(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NextParagraphWord != null);
        /// <summary>
        /// Mirror of NextWordExists on the backward plain chain; the first word of the chain gives
        /// false.
        /// </summary>
        public static bool PreviousWordExists(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousWord != null);
        /// <summary>
        /// Two steps back; when PreviousWord is null the ?. makes the expression null, so the
        /// result is false rather than an exception.
        /// </summary>
        public static bool PreviousPreviousWordExists(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousWord?.PreviousWord != null);
        /// <summary>
        /// Backward sentence link; for the first word of a sentence this gives false even if a
        /// plain previous word exists, as long as the sentence link is null.
        /// </summary>
        public static bool PreviousWordInSentenceExists(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousSentenceWord != null);
        /// <summary>
        /// Like PreviousPreviousWordExists, but both steps follow the sentence links.
        /// </summary>
        public static bool PreviousPreviousWordInSentenceExists(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousSentenceWord?.PreviousSentenceWord != null);
        #endregion

        #region Word types
        /// <summary>
        /// IsContentType treats Word, Number and DoubleByteWord as content, so punctuation, spaces
        /// and control words make this false.
        /// </summary>
        public static bool TypeAContent(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsContentType(word));
        /// <summary>
        /// The explicit null check matters because IsContentType(null) is false, and negating it
        /// alone would report a missing word as "not content".
        /// </summary>
        public static bool TypeNotAContent(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word != null && !IsContentType(word));
        /// <summary>
        /// Control words are a separate eWordType value, so a word is never both control and
        /// content here.
        /// </summary>
        public static bool TypeAControl(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsControlType(word));
        /// <summary>
        /// True only for words whose WordType is Punctuation; the text itself is not inspected.
        /// </summary>
        public static bool TypeAPunctuation(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsPunctuationType(word));
        /// <summary>
        /// Only the WordType is compared, so a word made of several space characters still counts
        /// as one space word.
        /// </summary>
        public static bool TypeASpace(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsSpaceType(word));
        /// <summary>
        /// Every character must lie from FIELD_BEGIN to FIELD_END inclusive, which also admits the
        /// one code point between them; an empty text gives false through the length check.
        /// </summary>
        public static bool TypeAFieldCode(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsFieldCode(word));
        /// <summary>
        /// A missing next word reaches IsSpaceType as null and gives false, so no separate
        /// existence check is needed.
        /// </summary>
        public static bool NextWordTypeASpace(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsSpaceType(word.NextWord));
        /// <summary>
        /// Needs its own null check for the same reason as TypeNotAContent: without it the last
        /// word of the chain would pass as "next is not a space".
        /// </summary>
        public static bool NextWordTypeNotASpace(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NextWord != null && !IsSpaceType(word.NextWord));
        /// <summary>
        /// False at the end of the chain, since IsPunctuationType returns false for null.
        /// </summary>
        public static bool NextWordTypeAPunctuation(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsPunctuationType(word.NextWord));
        /// <summary>
        /// Tests the next word along the sentence links, not the plain chain.
        /// </summary>
        public static bool NextWordInSentenceASpace(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsSpaceType(word.NextSentenceWord));
        /// <summary>
        /// True only when a sentence neighbour exists and is a word, number or double-byte word.
        /// </summary>
        public static bool NextWordInSentenceAContent(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsContentType(word.NextSentenceWord));
        /// <summary>
        /// False when there is no next sentence word.
        /// </summary>
        public static bool NextWordInSentenceAControl(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsControlType(word.NextSentenceWord));
        /// <summary>
        /// Looks back on the plain chain; the first word gives false.
        /// </summary>
        public static bool PreviousWordTypeAControl(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsControlType(word.PreviousWord));
        /// <summary>
        /// Same null handling as the other type tests: no previous word gives false.
        /// </summary>
        public static bool PreviousWordTypeAPunctuation(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsPunctuationType(word.PreviousWord));
        /// <summary>
        /// The plain previous word being a space word; used where a filter needs a gap before the
        /// word.
        /// </summary>
        public static bool PreviousWordTypeASpace(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsSpaceType(word.PreviousWord));
        /// <summary>
        /// Same test along the backward sentence link.
        /// </summary>
        public static bool PreviousWordInSentenceASpace(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsSpaceType(word.PreviousSentenceWord));
        /// <summary>
        /// Two steps back on the plain chain; a missing word at either step passes null and gives
        /// false.
        /// </summary>
        public static bool PreviousPreviousWordTypeAContent(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsContentType(word.PreviousWord?.PreviousWord));
        /// <summary>
        /// Two steps back along the sentence links, with the same null handling.
        /// </summary>
        public static bool PreviousPreviousWordInSentenceAContent(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsContentType(word.PreviousSentenceWord?.PreviousSentenceWord));
        /// <summary>
        /// IsTcCode checks the sentence neighbour's text for "TC" and then looks at that
        /// neighbour's plain PreviousWord for the field-begin character, so both link chains are
        /// involved.
        /// </summary>
        public static bool PreviousWordInSentenceATcCode(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsTcCode(word.PreviousSentenceWord));
        /// <summary>
        /// Same TC test, two sentence steps back.
        /// </summary>
        public static bool PreviousPreviousWordInSentenceATcCode(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, IsTcCode(word.PreviousSentenceWord?.PreviousSentenceWord));

        /// <summary>True when the words on both sides exist and have the same word type.</summary>
        public static bool PreviousAndNextWordTypeAreSame(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousWord != null && word.NextWord != null && word.PreviousWord.WordType == word.NextWord.WordType);
        #endregion

        #region Case, numbers, length
        /// <summary>
        /// Reads the word's own Capitalized flag; the word must not be null.
        /// </summary>
        public static bool IsCapitalized(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Capitalized);
        /// <summary>
        /// Plain negation of Capitalized, so a word with no letters is "not capitalised" whenever
        /// Capitalized is false for it.
        /// </summary>
        public static bool IsNotCapitalized(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, !word.Capitalized);
        /// <summary>
        /// Mixed capitalisation is a separate flag from Capitalized; the two predicates do not
        /// imply each other here.
        /// </summary>
        public static bool IsCapitalizedMixed(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.CapitalizedMixed);
        /// <summary>
        /// Uppercase is read as the word reports it, without looking at the text here.
        /// </summary>
        public static bool IsUppercase(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Uppercase);
        /// <summary>
        /// Numeric is the word's own flag; this does not look at WordType Number.
        /// </summary>
        public static bool IsNumeric(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Numeric);
        /// <summary>
        /// Negation of Numeric; unlike TypeNotAContent there is no null guard, so the word must be
        /// present.
        /// </summary>
        public static bool IsNotNumeric(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, !word.Numeric);
        /// <summary>
        /// Comparing the nullable result with true turns a missing neighbour, which gives null,
        /// into false.
        /// </summary>
        public static bool NextNextWordInSentenceCapitalized(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NextSentenceWord?.NextSentenceWord?.Capitalized == true);
        /// <summary>
        /// Same two-step sentence walk as above, testing CapitalizedMixed.
        /// </summary>
        public static bool NextNextWordInSentenceCapitalizedMixed(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NextSentenceWord?.NextSentenceWord?.CapitalizedMixed == true);
        /// <summary>
        /// Two steps back on the plain chain, usually across a space word between two real words.
        /// </summary>
        public static bool PreviousPreviousWordCapitalized(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousWord?.PreviousWord?.Capitalized == true);
        /// <summary>
        /// Same walk, testing CapitalizedMixed; a missing neighbour gives null and so false.
        /// </summary>
        public static bool PreviousPreviousWordCapitalizedMixed(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousWord?.PreviousWord?.CapitalizedMixed == true);
        /// <summary>
        /// A missing neighbour gives null, and null == true is false.
        /// </summary>
        public static bool PreviousPreviousWordNumeric(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousWord?.PreviousWord?.Numeric == true);
        /// <summary>
        /// Two steps back along the sentence links, requiring the Uppercase flag.
        /// </summary>
        public static bool PreviousPreviousWordInSentenceAnUppercase(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousSentenceWord?.PreviousSentenceWord?.Uppercase == true);
        /// <summary>
        /// A lifted comparison: when a neighbour is missing, Length is an int? null and null &gt; 1
        /// is false; a neighbour of length 1 also gives false.
        /// </summary>
        public static bool PreviousPreviousWordInSentenceLengthGreaterThanOne(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousSentenceWord?.PreviousSentenceWord?.Length > 1);
        /// <summary>
        /// Strictly under four: a word of Length 3 passes and one of Length 4 does not.
        /// </summary>
        public static bool LengthLessThan4(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Length < 4);
        /// <summary>
        /// Strictly under five, so Length 4 passes and Length 5 fails.
        /// </summary>
        public static bool LengthLessThan5(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Length < 5);
        /// <summary>
        /// Uses Text.Length rather than Length, and char.IsLetter is Unicode-aware, so "a" and "é"
        /// pass while "1" and "." fail.
        /// </summary>
        public static bool IsASingleLetterWord(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Text.Length == 1 && char.IsLetter(word.Text[0]));

        /// <summary>True when the whole sentence of the word is capitalised (title-like).</summary>
        public static bool SentenceCapitalized(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Sentence.CapitalizedOrCapitalizedMixedOrUppercase);

        /// <summary>A title is a paragraph made of a single capitalised sentence, such as a heading.</summary>
        public static bool CheckIfWordInTitle(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, InTitle(word));
        /// <summary>
        /// Negation of InTitle; like InTitle it dereferences the word's Sentence and that
        /// sentence's Paragraph, so both must be set.
        /// </summary>
        public static bool WordIsNotInTitle(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, !InTitle(word));
        #endregion

        #region Capitalisation pattern (A letter, N digit, other characters as they are)
        /// <summary>
        /// Exact ordinal equality with the whole pattern, so "AN" matches but "ANN" or "AAN" do
        /// not; each length has its own predicate.
        /// </summary>
        public static bool PatternCapitalizedIsAN(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PatternCapitalized == "AN");
        /// <summary>
        /// Exactly three pattern characters: one A followed by two N.
        /// </summary>
        public static bool PatternCapitalizedIsANN(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PatternCapitalized == "ANN");
        /// <summary>
        /// A, N, A in that order and nothing more.
        /// </summary>
        public static bool PatternCapitalizedIsANA(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PatternCapitalized == "ANA");
        /// <summary>
        /// Two A followed by one N.
        /// </summary>
        public static bool PatternCapitalizedIsAAN(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PatternCapitalized == "AAN");
        /// <summary>
        /// Two A followed by two N.
        /// </summary>
        public static bool PatternCapitalizedIsAANN(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PatternCapitalized == "AANN");
        /// <summary>
        /// Two A, one N, then one A.
        /// </summary>
        public static bool PatternCapitalizedIsAANA(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PatternCapitalized == "AANA");
        /// <summary>
        /// Character search is ordinal, so only a capital 'A' counts; an empty pattern has no 'A'
        /// and gives true.
        /// </summary>
        public static bool PatternCapitalizedDoesNotContainA(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PatternCapitalized.IndexOf('A') < 0);
        /// <summary>
        /// True when the pattern has no 'N', for example for a pattern of letters only; an empty
        /// pattern also gives true.
        /// </summary>
        public static bool PatternCapitalizedDoesNotContainN(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PatternCapitalized.IndexOf('N') < 0);
        /// <summary>
        /// Ordinal StartsWith; an empty pattern gives false.
        /// </summary>
        public static bool PatternCapitalizedStartsWithN(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PatternCapitalized.StartsWith("N", StringComparison.Ordinal));
        #endregion

        #region Numbering and abbreviations
        /// <summary>
        /// NumberingCandidate is the word's own flag.
        /// </summary>
        public static bool IsNumberingCandidate(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NumberingCandidate);
        /// <summary>
        /// Plain negation of NumberingCandidate, with no null guard on the word.
        /// </summary>
        public static bool IsNotANumberingCandidate(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, !word.NumberingCandidate);
        /// <summary>
        /// Two sentence steps forward; a missing neighbour yields null, which is not equal to true.
        /// </summary>
        public static bool NextNextWordInSentenceANumberingCandidate(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NextSentenceWord?.NextSentenceWord?.NumberingCandidate == true);
        /// <summary>
        /// Negation of NumberingPattern, the same flag HasTypedNumbering reports.
        /// </summary>
        public static bool IsNotANumberingPattern(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, !word.NumberingPattern);

        /// <summary>True when the word is typed numbering, i.e. part of a numbering pattern written in the text.</summary>
        public static bool HasTypedNumbering(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NumberingPattern);

        /// <summary>Numbering keywords such as "Section" or "Schedule" (NumberingEngine.HashtableNumberingKeyWords).</summary>
        public static bool APredefinedNumberingKeyword(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, NumberingEngine.HashtableNumberingKeyWords.ContainsKey(word.TextNormalized));
        /// <summary>
        /// Abbreviation is the word's own flag, separate from the company list checked by
        /// AnAbbreviationCompany.
        /// </summary>
        public static bool IsAnAbbreviation(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Abbreviation);
        /// <summary>
        /// Negation of the Abbreviation flag.
        /// </summary>
        public static bool IsNotAnAbbreviation(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, !word.Abbreviation);

        /// <summary>Company abbreviations such as "Ltd" or "Inc" (DocumentIQ.AbbreviationsCompany).</summary>
        public static bool AnAbbreviationCompany(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, DocumentIQ.AbbreviationsCompany.ContainsKey(word.Text));
        #endregion

        #region Characters, quotes, brackets, colons
        /// <summary>
        /// Counts the word's CharactersList entries, not Text, so the two can disagree only through
        /// the word's own data.
        /// </summary>
        public static bool ThereAreCharactersInWord(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.CharactersList.Count > 0);
        /// <summary>
        /// When NextWord is null, Count becomes int? null and the comparison with 0 is false.
        /// </summary>
        public static bool ThereAreCharactersInNextWord(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.NextWord?.CharactersList.Count > 0);
        /// <summary>
        /// Same lifted comparison on the plain previous word.
        /// </summary>
        public static bool PreviousWordHasCharacters(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousWord?.CharactersList.Count > 0);
        /// <summary>
        /// FirstCharacterIs compares only the first entry of CharactersList with
        /// DocumentIQ.PARAGRAPH_END.
        /// </summary>
        public static bool FirstCharacterOfWordAParagraphEnd(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, FirstCharacterIs(word, DocumentIQ.PARAGRAPH_END));
        /// <summary>
        /// Same test on the plain previous word; a missing word gives false through the ?. inside
        /// FirstCharacterIs.
        /// </summary>
        public static bool FirstCharacterOfPreviousWordAParagraphEnd(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, FirstCharacterIs(word.PreviousWord, DocumentIQ.PARAGRAPH_END));
        /// <summary>
        /// The Count &gt; 0 test comes first and &amp;&amp; short-circuits, so the index Count - 1
        /// is never -1; a missing previous word gives null &gt; 0, which is false.
        /// </summary>
        public static bool LastCharacterOfPreviousWordIsColon(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousWord?.CharactersList.Count > 0 && word.PreviousWord.CharactersList[word.PreviousWord.CharactersList.Count - 1].Character == ':');
        /// <summary>
        /// The whole text must equal the quote character, so a word such as a quote joined to
        /// letters does not match.
        /// </summary>
        public static bool WordAQuote(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Text == DocumentIQ.QUOTE.ToString());
        /// <summary>
        /// Same whole-text test for the QUOTE_H character.
        /// </summary>
        public static bool WordAQuote_H(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Text == DocumentIQ.QUOTE_H.ToString());
        /// <summary>
        /// At the start of a sentence the neighbour is null, and null != text is true, so a missing
        /// neighbour passes this "not a quote" test.
        /// </summary>
        public static bool PreviousWordInSentenceNotAQuote(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousSentenceWord?.Text != DocumentIQ.QUOTE.ToString());
        /// <summary>
        /// Same as above for QUOTE_H: no previous sentence word also gives true.
        /// </summary>
        public static bool PreviousWordInSentenceNotAQuote_H(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.PreviousSentenceWord?.Text != DocumentIQ.QUOTE_H.ToString());
        /// <summary>
        /// One-character words only, among the six round, square and curly brackets; "(a)" as one
        /// word gives false.
        /// </summary>
        public static bool IsFromParenthesesFamily(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Text.Length == 1 && "()[]{}".IndexOf(word.Text[0]) >= 0);
        /// <summary>
        /// Only the three opening brackets; a closing bracket gives false.
        /// </summary>
        public static bool IsFromParenthesesOpenFamily(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Text.Length == 1 && "([{".IndexOf(word.Text[0]) >= 0);

        /// <summary>True when the nearest word before, spaces skipped, ends with a colon.</summary>
        public static bool WordIsAfterColon(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {
            // Starts from the plain previous word; only space words are skipped, so punctuation or
            // control words stop the walk.
            WordIQ previous = word.PreviousWord;
            while (previous != null && IsSpaceType(previous))
            {
                // Moves one step back on the plain chain each time a space word is met.
                previous = previous.PreviousWord;
            }
            // EndsWith covers both a colon split into its own word ":" and one kept on the word,
            // as in "follows:". A missing word after all the skipped spaces gives false.
            return Status(rootFunction, level, word, filter, callingFunction, previous != null && previous.Text.EndsWith(":", StringComparison.Ordinal));
        }

        /// <summary>
        /// True when no word before this one in its sentence has content (letters or numbers); a
        /// numbering label typed at the start ("1.", "(a)") does not count.
        /// </summary>
        public static bool CheckIfFollowsNoContentNoNumbersInSentence(string rootFunction, int level, WordIQ word, string filter, string callingFunction)
        {
            // Starts true, so the first word of a sentence, with no previous sentence word,
            // passes.
            bool status = true;
            for (WordIQ previous = word.PreviousSentenceWord; previous != null && status; previous = previous.PreviousSentenceWord)
            {
                // The loop condition stops at the first content word that is not typed numbering.
                // For example, at "Buyer" in "1. The Buyer" the word "The" makes the result false.
                status = !IsContentType(previous) || previous.NumberingPattern;
            }
            // Logged once with the final outcome, not per step of the walk.
            return Status(rootFunction, level, word, filter, callingFunction, status);
        }
        #endregion

        #region Texts (compass points, times, P.O. Box, small words); case is ignored
        /// <summary>
        /// TextIs compares the whole text, ignoring case, so "ne" and "Ne" match but "NEW" does
        /// not.
        /// </summary>
        public static bool WordIsNE(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "NE");
        /// <summary>
        /// Whole-text, case-ignoring match for "NW".
        /// </summary>
        public static bool WordIsNW(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "NW");
        /// <summary>
        /// Whole-text, case-ignoring match for "SE".
        /// </summary>
        public static bool WordIsSE(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "SE");
        /// <summary>
        /// Whole-text, case-ignoring match for "SW".
        /// </summary>
        public static bool WordIsSW(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "SW");
        /// <summary>
        /// Each dotted or dashed spelling is its own predicate: "N.E" does not match "N.E.", which
        /// WordIsNDotEDot tests instead.
        /// </summary>
        public static bool WordIsNDotE(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "N.E");
        public static bool WordIsNDotW(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "N.W");
        public static bool WordIsSDotE(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "S.E");
        public static bool WordIsSDotW(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "S.W");
        /// <summary>
        /// A trailing dot is part of the compared text, so "N.E." matches here but not in
        /// WordIsNDotE.
        /// </summary>
        public static bool WordIsNDotEDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "N.E.");
        public static bool WordIsNDotWDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "N.W.");
        public static bool WordIsSDotEDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "S.E.");
        public static bool WordIsSDotWDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "S.W.");
        /// <summary>
        /// Dashed spellings are compared as whole texts as well, so these only match when the text
        /// reaches this code as one word.
        /// </summary>
        public static bool WordIsNDashE(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "N-E");
        public static bool WordIsNDashW(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "N-W");
        public static bool WordIsSDashE(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "S-E");
        public static bool WordIsSDashW(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "S-W");
        /// <summary>
        /// Dashed form with a trailing dot, again as a whole-text match.
        /// </summary>
        public static bool WordIsNDashEDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "N-E.");
        public static bool WordIsNDashWDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "N-W.");
        public static bool WordIsSDashEDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "S-E.");
        public static bool WordIsSDashWDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "S-W.");
        /// <summary>
        /// Exact text "AM" in any case, so "am" matches as well.
        /// </summary>
        public static bool WordIsAM(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "AM");
        public static bool WordIsPM(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "PM");
        /// <summary>
        /// "AM." with its dot; "AM" alone is matched by WordIsAM instead.
        /// </summary>
        public static bool WordIsAMDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "AM.");
        public static bool WordIsPMDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "PM.");
        /// <summary>
        /// A prefix test, not equality: "a.m." and "A.M." also pass, so every word that passes
        /// WordStartWithADotMDot also passes this one.
        /// </summary>
        public static bool WordStartWithADotM(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Text.StartsWith("A.M", StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// Prefix test for "P.M", ignoring case.
        /// </summary>
        public static bool WordStartWithPDotM(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Text.StartsWith("P.M", StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// Requires the second dot as well; "A.M" alone fails here.
        /// </summary>
        public static bool WordStartWithADotMDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Text.StartsWith("A.M.", StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// Requires both dots of "P.M.", ignoring case.
        /// </summary>
        public static bool WordStartWithPDotMDot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, word.Text.StartsWith("P.M.", StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// The undotted spelling of P.O., as a whole-text match.
        /// </summary>
        public static bool WordIsPO(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "PO");
        public static bool WordIsPDotO(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "P.O");
        /// <summary>
        /// Fully dotted form; each spelling of P.O. has its own predicate.
        /// </summary>
        public static bool WordIsPDotODot(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "P.O.");
        /// <summary>
        /// Single-letter "P" (any case), for when the letters of P.O. come as separate words.
        /// </summary>
        public static bool WordIsP(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "P");
        /// <summary>
        /// Single-letter "O", in either case.
        /// </summary>
        public static bool WordIsO(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "O");
        /// <summary>
        /// "Box" in any case; "Boxes" does not match.
        /// </summary>
        public static bool WordIsBox(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "Box");
        /// <summary>
        /// Case is ignored, so a sentence-initial "The" also matches.
        /// </summary>
        public static bool WordIsThe(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "the");
        /// <summary>
        /// Whole-text, case-ignoring match for "of".
        /// </summary>
        public static bool WordIsOf(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "of");
        /// <summary>
        /// Whole-text, case-ignoring match for "or".
        /// </summary>
        public static bool WordIsOr(string rootFunction, int level, WordIQ word, string filter, string callingFunction) => TextIs(rootFunction, level, word, filter, callingFunction, "or");
        #endregion

        #region Other helpers called by the filters
        /// <summary>True when the word's hash code is a key of the processed table.</summary>
        public static bool AlreadyProcessed(string rootFunction, int level, Hashtable hashtableProcessed, WordIQ word, string filter, string callingFunction) => Status(rootFunction, level, word, filter, callingFunction, hashtableProcessed.ContainsKey(word.GetHashCode()));

        /// <summary>
        /// True when the second word comes right after the first one; unless strict, space words
        /// between them are skipped.
        /// </summary>
        public static bool ContinuousWords(WordIQ wordFirst, WordIQ wordSecond, bool boolStrict)
        {
            // A null first word gives a null start, and the method returns false.
            WordIQ next = wordFirst?.NextWord;
            // In non-strict mode the walk stops on reaching wordSecond even when it is a space
            // word, and otherwise stops at the first non-space word. For example, in the chain
            // "A", " ", "B", (A, B) gives false when strict and true when not.
            while (!boolStrict && next != null && next != wordSecond && IsSpaceType(next))
            {
                next = next.NextWord;
            }
            // A null wordSecond can never be reached, because the walk ends either at a non-space
            // word or at null, and both give false.
            return next != null && next == wordSecond;
        }

        /// <summary>
        /// Splits a text into its word strings as the document splits its paragraphs
        /// (DocumentIQ.SplitIntoWordStrings), so that joining them gives the text back.
        /// </summary>
        public static List<string> ParseStringIntoWordStrings(string text) => DocumentIQ.SplitIntoWordStrings(text ?? string.Empty);
        #endregion

        #region Logging
        /// <summary>Builds a log line for a word, indented by the call level.</summary>
        public static string GetFormattedMessageWithFilterAndWord(string rootFunction, int level, WordIQ word, string filter, string callingFunction, string message, bool showPosition = false)
        {
            // Indents two spaces per level, and negative levels count as 0; level 3 gives six
            // spaces before rootFunction.
            return string.Format("{0}{1} Lvl: {2} {3} {4} Filter: {5} {6} : {7}", new string(' ', 2 * Math.Max(level, 0)), rootFunction, level, Info, message, filter, Describe(word, showPosition), callingFunction);
        }

        /// <summary>Builds a log line for a group of words and, when given, one of its words.</summary>
        public static string GetFormattedMessageWithFilterWordAndGroupWord(string rootFunction, int level, GroupWordsIQ groupWord, WordIQ word, string filter, string callingFunction, string message, bool showPosition = false)
        {
            // A null group prints "()"; the first word's position is added only when showPosition
            // is set and the group has a first word.
            string group = groupWord == null ? "()" : string.Format("{0}: ({1}) ({2}){3}", GroupWords, groupWord.Text, groupWord.GetHashCode(), showPosition && groupWord.FirstWord != null ? " " + groupWord.FirstWord.Position : string.Empty);
            // The group description is added to the message, so it appears before "Filter:" in the
            // word line.
            return GetFormattedMessageWithFilterAndWord(rootFunction, level, word, filter, callingFunction, message + " " + group, showPosition);
        }

        /// <summary>Logs the outcome of a test when logging is enabled.</summary>
        public static void LogStatus(string rootFunction, int level, string message, bool status, string filter, string callingFunction)
        {
            // Passes a null word, which Describe writes as "()".
            LogStatus(rootFunction, level, null, message, status, filter, callingFunction);
        }

        /// <summary>Logs the outcome of a test on a word (which may be null) when logging is enabled.</summary>
        public static void LogStatus(string rootFunction, int level, WordIQ word, string message, bool status, string filter, string callingFunction)
        {
            // Checked before any formatting, so no log text is built while logging is off.
            if (DataObjectIQ.LoggingEnabled)
            {
                // The outcome is appended as "name = True" or "name = False", and positions are
                // always shown on this path.
                Logger.Write(GetFormattedMessageWithFilterAndWord(rootFunction, level, word, filter, callingFunction, message + " = " + status, true));
            }
        }

        /// <summary>Logs the outcome of a test on a group of words when logging is enabled.</summary>
        public static void LogStatus(string rootFunction, int level, GroupWordsIQ groupWord, WordIQ word, string message, bool status, string filter, string callingFunction)
        {
            if (DataObjectIQ.LoggingEnabled)
            {
                // Same gate and layout as the word overload, with the group description added.
                Logger.Write(GetFormattedMessageWithFilterWordAndGroupWord(rootFunction, level, groupWord, word, filter, callingFunction, message + " = " + status, true));
            }
        }

        /// <summary>
        /// Writes the text and hash code in brackets, then the position when asked; a null word
        /// gives "()".
        /// </summary>
        private static string Describe(WordIQ word, bool showPosition)
        {
            // The hash code tells apart words with the same text in the log.
            return word == null ? "()" : string.Format("({0}) ({1}){2}", word.Text, word.GetHashCode(), showPosition ? " " + word.Position : string.Empty);
        }

        /// <summary>Logs a predicate's outcome under the predicate's name and returns it.</summary>
        private static bool Status(string rootFunction, int level, WordIQ word, string filter, string callingFunction, bool status, [CallerMemberName] string name = null)
        {
            // The name comes from CallerMemberName, so each predicate that calls Status directly
            // is logged under its own method name with no string written by hand.
            LogStatus(rootFunction, level, word, name, status, filter, callingFunction);
            // Returns the value unchanged, so a predicate gives the same result whether logging is
            // on or off.
            return status;
        }

        /// <summary>
        /// Takes its own CallerMemberName and passes it on; otherwise Status would record "TextIs"
        /// instead of names such as "WordIsNE".
        /// </summary>
        private static bool TextIs(string rootFunction, int level, WordIQ word, string filter, string callingFunction, string text, [CallerMemberName] string name = null)
        {
            // Ordinal comparison that ignores case; the word's Text must not be null.
            return Status(rootFunction, level, word, filter, callingFunction, string.Equals(word.Text, text, StringComparison.OrdinalIgnoreCase), name);
        }
        #endregion

        #region Word model helpers
        /// <summary>Field characters as Word writes them in a text shown with its field codes.</summary>
        private const char FIELD_BEGIN = '\u0013', FIELD_END = '\u0015';

        /// <summary>Content words are words and numbers.</summary>
        private static bool IsContentType(WordIQ word) => word != null && (word.WordType == eWordType.Word || word.WordType == eWordType.Number || word.WordType == eWordType.DoubleByteWord);
        /// <summary>
        /// All these type helpers return false for null, which the neighbour predicates depend on.
        /// </summary>
        private static bool IsSpaceType(WordIQ word) => word != null && word.WordType == eWordType.Space;
        /// <summary>
        /// False for null; otherwise the WordType must be Punctuation.
        /// </summary>
        private static bool IsPunctuationType(WordIQ word) => word != null && word.WordType == eWordType.Punctuation;
        /// <summary>
        /// False for null; otherwise the WordType must be Control.
        /// </summary>
        private static bool IsControlType(WordIQ word) => word != null && word.WordType == eWordType.Control;
        /// <summary>
        /// All must hold for every character, and the length check keeps an empty text from passing
        /// vacuously.
        /// </summary>
        private static bool IsFieldCode(WordIQ word) => word != null && word.Text.Length > 0 && word.Text.All(c => c >= FIELD_BEGIN && c <= FIELD_END);

        /// <summary>A TC (table of contents entry) field code: the keyword TC right after a field begin.</summary>
        private static bool IsTcCode(WordIQ word) => word != null && word.Text == "TC" && word.PreviousWord != null && word.PreviousWord.Text == FIELD_BEGIN.ToString();
        /// <summary>
        /// Null-safe on the word; a word with no characters gives null &gt; 0 or 0 &gt; 0, both
        /// false.
        /// </summary>
        private static bool FirstCharacterIs(WordIQ word, char character) => word?.CharactersList.Count > 0 && word.CharactersList[0].Character == character;
        /// <summary>
        /// Only a paragraph of exactly one sentence can be a title, and that sentence must report
        /// capitalised, mixed or upper case; the word's Sentence and its Paragraph must be set.
        /// </summary>
        private static bool InTitle(WordIQ word) => word.Sentence.Paragraph.Sentences.Count == 1 && word.Sentence.CapitalizedOrCapitalizedMixedOrUppercase;

        /// <summary>True when the word has every formatting that the description asks for.</summary>
        public static bool CheckIfMatchItalicBoldUnderlineStyleName(DescriptionIQ descriptionIQ, WordIQ word)
        {
            // Each flag on the description is a requirement only when set, and extra formatting on
            // the word is allowed. A Bold-only description accepts a bold italic word, and an
            // empty StyleName accepts any style.
            return (!descriptionIQ.Bold || word.Bold) && (!descriptionIQ.Italic || word.Italic) && (!descriptionIQ.Underline || word.Underline)
                   && (string.IsNullOrEmpty(descriptionIQ.StyleName) || string.Equals(descriptionIQ.StyleName, word.StyleName, StringComparison.OrdinalIgnoreCase));
        }
        #endregion
    }
}
