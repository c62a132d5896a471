/*
 * Finds definitions laid out as a section: a short, heading-like first sentence that matches a
 * term, followed by paragraphs that already contain definition words. Process resets each
 * definition-term description of the run and hands it to LocateTermDefinitionsAsSection, together
 * with run-data hashtables shared with other preprocessors. That method searches the main story
 * for the term's text, keeps only matches that open a paragraph and pass the case and formatting
 * tests, then walks the following paragraphs to bound the section. For each section found, it
 * flags the heading words as part of a definition, records their hashes in
 * rd_hashtableDefinitions, and adds a definition group and a first-to-last-word instance span to
 * the description. Setting ProcessHelpers.Abort ends the work at the next loop check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Symenex.IQ.Build;

namespace Symenex.Filters.PreProcessors
{
    public class LocateSection : IPreProcessor
    {
        #region --- Public properties

        public string Id { get { return base.GetType().Name; } }
        string[] IPreProcessor.PreProcessors { get { return new string[] { }; } }
        public eRunScope RunScope { get { return eRunScope.Single; } }
        #endregion

        #region --- Public methods

        /// <summary>
        /// For each definition term defined in the document, 
        /// searches the document for definitions laid out as a section.
        ///     rd_hashtableDefinitions: Hashtable of words that are part of a definition
        ///     rd_hashtableInstances: Hashtable of instances
        ///     rd_hashtableInstancesOff: Hashtable of instances turned off
        /// </summary>
        /// <param name="documentIq">Symenex.IQ.Build.DocumentIQ</param>
        /// <param name="paragraphsIq">List of paragraphs</param>
        /// <param name="dataObjectIq">Symenex.IQ.Build.DataObjectIQ</param>
        /// <param name="dispatcher">System.Windows.Threading.Dispatcher</param>
        public void Process(DocumentIQ documentIq, List<ParagraphIQ> paragraphsIq, DataObjectIQ dataObjectIq, Dispatcher dispatcher)
        {
            eCompareType compareType = eCompareType.IsCapitalized;
            List<DescriptionIQ> descriptions = dataObjectIq.GetRunDescriptions(eDescriptionType.DefinitionTerm);
            // A null or empty list of term descriptions leaves the run data untouched.
            if (descriptions != null)
            {
                if (descriptions.Count > 0)
                {
                    // Get all definitions
                    Hashtable RD_hashtableDefinitions = dataObjectIq.GetRunDataHashtable("rd_hashtableDefinitions");
                    // Get all instances found
                    Hashtable RD_hashtableInstances = dataObjectIq.GetRunDataHashtable("rd_hashtableInstances");
                    // Get all instances turned off
                    Hashtable RD_hashtableInstancesOff = dataObjectIq.GetRunDataHashtable("rd_hashtableInstancesOff");
                    Dictionary<string, Hashtable> RD_dictionaryTermDefinitionTexts = (Dictionary<string, Hashtable>)dataObjectIq.GetRunData("rd_dictionaryTermDefinitionTexts");
                    for (int index = 0; index < descriptions.Count; index++)
                    {
                        if (ProcessHelpers.Abort)
                        {
                            return;
                        }
                        // resets instances for the current description (definition term)
                        descriptions[index].Reset();
                        LocateTermDefinitionsAsSection(documentIq, paragraphsIq, descriptions[index], RD_hashtableDefinitions, RD_hashtableInstances, RD_hashtableInstancesOff, compareType, RD_dictionaryTermDefinitionTexts, dispatcher);
                    }
                }
            }
        }
        #endregion

        #region --- Private methods

        /// <summary>
        /// Function to find Sections in the document
        /// Algorithm:
        ///  For each instance of the term found at the beginning of a paragraph, scan the following paragraphs
        ///     for words that are part of a definition.
        ///  This way, via Definitions we found the instances of corresponding sections.
        /// </summary>
        /// <param name="documentIQ">The Symenex.IQ.Build.DocumentIQ object</param>
        /// <param name="paragraphsIQ">List of paragraphs</param>
        /// <param name="descriptionIQ">A definition term as a descriptionIQ (Symenex.IQ.Build.DescriptionIQ)</param>
        /// <param name="hashtableDefinitions">Hashtable of words that are part of a definition</param>
        /// <param name="hashtableInstances">Hashtable of instances</param>
        /// <param name="hashtableInstancesOff">Hashtable of instances turned off</param>
        /// <param name="compareType">Compare method</param>
        /// <param name="dictionaryTermDefinitionTexts">Definition texts of the terms</param>
        /// <param name="dispatcher">The Dispatcher object.</param>
        private void LocateTermDefinitionsAsSection(DocumentIQ documentIQ, List<ParagraphIQ> paragraphsIQ,
                                                    DescriptionIQ descriptionIQ,
                                                    Hashtable hashtableDefinitions, Hashtable hashtableInstances, Hashtable hashtableInstancesOff,
                                                    eCompareType compareType, Dictionary<string, Hashtable> dictionaryTermDefinitionTexts,
                                                    Dispatcher dispatcher)
        {
            descriptionIQ.ResetInstances();

            // Only the main paragraph story is searched; the filtered words are then joined into
            // contiguous groups by GetGroupWords.
            List<WordIQ> listWordsAll = DocumentIQ.ApplyFilters(documentIQ.StoriesParagraphs[StoryType.Paragraphs], descriptionIQ.PatternBody, eCompareType.Normal);
            if (listWordsAll.Count > 0)
            {
                List<GroupWordsIQ> listGroupWords = DocumentIQ.GetGroupWords(listWordsAll, dispatcher);
                for (int index = 0; index < listGroupWords.Count; index++)
                {
                    if (ProcessHelpers.Abort)
                    {
                        return;
                    }
                    GroupWordsIQ models = listGroupWords[index];
                    // Only groups whose whole text equals the pattern, ignoring case, are
                    // considered; a group holding extra words is skipped.
                    if (String.Compare(descriptionIQ.PatternBody, models.Text, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Every test below can only clear this flag. For example, a paragraph
                        // opening with "Lease Term" passes, while "The Lease Term shall mean the
                        // period of the lease" fails the word count.
                        bool isMatchOk = true;
                        if (models.Words.Count > 0)
                        {
                            // The model has been found to be at paragraph begin.
                            if (models.Words[0].Sentence.Position.SentenceIndex == 0)
                            {
                                // Either the description and the sentence are both capitalized
                                // (mixed case and upper case also count), or both are upper case.
                                if ((descriptionIQ.Capitalized && models.Words[0].Sentence.CapitalizedOrCapitalizedMixedOrUppercase) ||
                                    (descriptionIQ.Uppercase && models.Words[0].Sentence.Uppercase))
                                {
                                    // A first sentence of more than five words, not counting
                                    // numbering, reads as running text rather than a heading.
                                    if (models.Words[0].Sentence.WordCountContentNotNumbering() > 5)
                                    {
                                        isMatchOk = false;
                                    }
                                }
                                else
                                {
                                    isMatchOk = false;
                                }
                            }
                            else
                            {
                                isMatchOk = false;
                            }
                        }
                        else
                        {
                            isMatchOk = false;
                        }

                        if (isMatchOk)
                        {
                            // Formatting is compared only when the description records italic,
                            // bold, underline or a style name; otherwise text, position and case
                            // decide.
                            if (descriptionIQ.Italic || descriptionIQ.Bold || descriptionIQ.Underline || !String.IsNullOrEmpty(descriptionIQ.StyleName))
                            {
                                isMatchOk = GroupWordsIQ.CheckIfMatchItalicBoldUnderlineStyleNameHiddenFontColorFontHighlight(descriptionIQ, models);
                            }
                        }
                        if (isMatchOk)
                        {
                            // These words mark the start and end of the section instance; wordLast
                            // stays null unless some paragraph holds definition words.
                            WordIQ wordFirst = null;
                            WordIQ wordLast = null;
                            // Always start at the paragraph after the paragraph where the term was found:
                            ParagraphIQ paragraphIQ = models.Words[0].Sentence.Paragraph.NextParagraph;
                            // A definition hash of 0 means no definition has been chosen yet, so
                            // any definition word qualifies. After the first match, only words
                            // with the same hash do. The sentence and word indexes remember where
                            // the last match was.
                            int distanceFromDefinition = 0;
                            bool definitionsLocated = false;
                            int scanningDefinitionHash = 0;
                            int scanningSentenceIndex = -1;
                            int scanningWordIndex = -1;

                            for (; paragraphIQ != null; paragraphIQ = paragraphIQ.NextParagraph)
                            {
                                if (ProcessHelpers.Abort)
                                {
                                    return;
                                }
                                if (wordFirst == null)
                                {
                                    // Set once, from the first paragraph after the heading; that
                                    // paragraph needs at least one sentence holding at least one
                                    // word.
                                    wordFirst = paragraphIQ.Sentences[0].Words[0];
                                }
                                bool definitionsLocated2 = false;
                                // Each paragraph contributes at most one qualifying word;
                                // definitionsLocated2 records whether this paragraph had one.
                                for (int sentenceIndex = 0; sentenceIndex < paragraphIQ.Sentences.Count; sentenceIndex++)
                                {
                                    // After a match, sentences past the last matched sentence
                                    // index are not searched; for example, if the last match was
                                    // in sentence 0, later paragraphs check only their sentence 0.
                                    if (definitionsLocated && scanningSentenceIndex < sentenceIndex)
                                    {
                                        break;
                                    }
                                    for (int wordIndex = 0; wordIndex < paragraphIQ.Sentences[sentenceIndex].Words.Count; wordIndex++)
                                    {
                                        // After a match, words past one beyond the last matched
                                        // word index are not examined; a last match at word 2
                                        // limits the search to words 0 to 3.
                                        if (definitionsLocated && scanningWordIndex + 1 < wordIndex)
                                        {
                                            break;
                                        }
                                        // Numbering words such as list markers never count, even
                                        // when they are flagged as part of a definition.
                                        if (!paragraphIQ.Sentences[sentenceIndex].Words[wordIndex].NumberingPattern &&
                                            paragraphIQ.Sentences[sentenceIndex].Words[wordIndex].PartOfDefinition)
                                        {
                                            if (paragraphIQ.Sentences[sentenceIndex].Words[wordIndex].DefinitionHash == scanningDefinitionHash || scanningDefinitionHash == 0)
                                            {
                                                if (definitionsLocated)
                                                {
                                                    // Words more than one place before the last match in
                                                    // the same sentence index, or more than one place
                                                    // after it, are skipped. A last match at word 2
                                                    // therefore accepts only words 1 to 3.
                                                    if (scanningSentenceIndex == paragraphIQ.Sentences[sentenceIndex].Words[wordIndex].Position.SentenceIndex && paragraphIQ.Sentences[sentenceIndex].Words[wordIndex].Position.WordIndex < scanningWordIndex - 1)
                                                    {
                                                        continue;
                                                    }
                                                    if (paragraphIQ.Sentences[sentenceIndex].Words[wordIndex].Position.WordIndex > scanningWordIndex + 1)
                                                    {
                                                        continue;
                                                    }
                                                }
                                                
                                                // Records the match position and its definition,
                                                // then stops searching this paragraph at its first
                                                // qualifying word.
                                                scanningSentenceIndex = paragraphIQ.Sentences[sentenceIndex].Words[wordIndex].Position.SentenceIndex;
                                                scanningWordIndex = paragraphIQ.Sentences[sentenceIndex].Words[wordIndex].Position.WordIndex;

                                                scanningDefinitionHash = paragraphIQ.Sentences[sentenceIndex].Words[wordIndex].DefinitionHash;
                                                definitionsLocated2 = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (definitionsLocated2)
                                    {
                                        break;
                                    }
                                }
                                if (definitionsLocated2)
                                {
                                    distanceFromDefinition = 0;
                                    // The span end moves to the last word of the last sentence of
                                    // the latest matching paragraph; that sentence must hold at
                                    // least one word.
                                    wordLast = paragraphIQ.Sentences[paragraphIQ.Sentences.Count - 1].Words[paragraphIQ.Sentences[paragraphIQ.Sentences.Count - 1].Words.Count - 1];
                                    definitionsLocated = true;
                                }
                                else if (!definitionsLocated)
                                {
                                    // Before any match, every paragraph counts toward the gap,
                                    // including empty ones. After a match, only paragraphs with
                                    // text count, so blank lines do not end the section.
                                    distanceFromDefinition++;
                                }
                                else if (definitionsLocated && paragraphIQ.Text.Length > 0)
                                {
                                    distanceFromDefinition++;
                                }
                                // && binds tighter than ||. Without a match, the walk ends at the
                                // fourth paragraph. After a match, it ends at the twenty-fifth
                                // counted paragraph without definition words.
                                if (definitionsLocated && distanceFromDefinition > 24 || !definitionsLocated && distanceFromDefinition > 3)
                                {
                                    break;
                                }
                            }
                            // A section is recorded only when at least one following paragraph
                            // held definition words; otherwise wordLast is still null.
                            if ((wordFirst != null) && (wordLast != null))
                            {
                                for (int j = 0; j < models.Words.Count; j++)
                                {
                                    WordIQ word = models.Words[j];
                                    // Heading words join the definition; each hash is stored as
                                    // both key and value, and the ContainsKey test avoids
                                    // Hashtable.Add throwing on a duplicate.
                                    word.PartOfDefinition = true;
                                    int hash = word.GetHashCode();
                                    if (!hashtableDefinitions.ContainsKey(hash))
                                    {
                                        hashtableDefinitions.Add(hash, hash);
                                    }
                                }
                                GroupWordsIQ newGroupWordsIQ = new GroupWordsIQ(models.Words, eGroupWordsIQType.EDefinitionWord, dispatcher);
                                newGroupWordsIQ.Type = eGroupWordsIQType.EDefinitionWord;
                                // The subscription is removed again by StateChanged when the group
                                // reports disposal.
                                newGroupWordsIQ.StateChanged += StateChanged;

                                bool exists = false;
                                // AddDefinitionLock reports through exists whether an equal
                                // definition was already present, and in that case the new group
                                // is disposed rather than kept.
                                descriptionIQ.AddDefinitionLock(newGroupWordsIQ, ref exists);
                                if (exists)
                                {
                                    newGroupWordsIQ.Dispose();
                                }

                                List<WordIQ> words = new List<WordIQ>();
                                words.Add(wordFirst);
                                if (wordLast != null)
                                {
                                    words.Add(wordLast);
                                }
                                bool exists2 = false;
                                GroupWordsIQ groupWordsIQ = new GroupWordsIQ(words, eGroupWordsIQType.EDefinitionWord, dispatcher);
                                // The span group runs from the first word after the heading to the
                                // last word of the last matching paragraph; exists2 reports a
                                // duplicate span, which is then disposed.
                                descriptionIQ.AddDefinitionInstance(newGroupWordsIQ, ref exists, groupWordsIQ, ref exists2);
                                if (exists2)
                                {
                                    groupWordsIQ.Dispose();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches this handler when a group reports DISPOSE. The sender must be a GroupWordsIQ,
        /// or the unsubscribe fails on a null reference.
        /// </summary>
        private void StateChanged(object sender, IQEventOperation e)
        {
            GroupWordsIQ group = sender as GroupWordsIQ;
            if (e.Operation == eOperation.DISPOSE)
            {
                group.StateChanged -= StateChanged;
            }
        }
        #endregion
    }
}
