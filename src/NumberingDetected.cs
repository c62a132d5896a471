/*
 * Finds numbered paragraphs across the whole document and records each one's numbering as a group
 * in a DataResult. Process reads run data, merges the table-of-contents and table-of-authorities
 * paragraph dictionaries into one exclusion set, and calls RunReset_ExistsInCurrentResults(null)
 * before loading and RunReleaseFromGui_BasedOn_ExistsInCurrentResults after, so the load must sit
 * between those two calls. A paragraph with a numbering element gets a group filled with its
 * leading numbering words, keyed by its numbering fields. Any list-num fields become child groups
 * under that paragraph's group. CreateDataResult writes the caption into the static
 * DataObjectIQ.DataDescriptions dictionary, keyed by Id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;

namespace Symenex.Filters
{
    class NumberingDetected : IFilter
    {
        public string Id
        {
            get
            {
                // The runtime type name, "NumberingDetected", also serves as the key into
                // DataObjectIQ.DataDescriptions and as the DataResult id.
                return this.GetType().Name;
            }
        }

        public string[] PreProcessors
        {
            get
            {
                // Preprocessor names this filter declares, returned as a new array on each read.
                return new string[] { "LocateTermsDefinitions", "LocateSection", "LocateTermsInstances", "LoadDefinitionParagraphsPP" };
            }
        }

        public eRunScope RunScope
        {
            get
            {
                return eRunScope.Document;
            }
        }
        public DataResult CreateDataResult(string stringCaption, Dispatcher dispatcher)
        {
            var result = new DataResult(Id, dispatcher);
            result.RemoveChildless = true;

            // Add throws on a duplicate key, so an existing entry is overwritten instead; repeated
            // calls keep the latest caption, which the Header is then built from.
            if (!DataObjectIQ.DataDescriptions.ContainsKey(Id))
            {
                DataObjectIQ.DataDescriptions.Add(Id, stringCaption);
            }
            else
            {
                DataObjectIQ.DataDescriptions[Id] = stringCaption;
            }
            result.Header = DataObjectIQ.GetTitleDescription(DataObjectIQ.DataDescriptions, Id, string.Empty);
            return result;
        }
        public void Process(DataResult dataResult, DocumentIQ documentIQ, DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            // The unbox to int assumes the run data holds a boxed int under this key; a missing or
            // null value makes the cast throw.
            var intMaxLengthDescription = (int)dataObjectIQ.GetRunData("rd_intMaxLengthDescription");

            var dictionaryParagraphsTOC = (Dictionary<int, bool>)dataObjectIQ.GetRunData("rd_dictionary_toc_paragraphs");
            var dictionaryParagraphsTOA = (Dictionary<int, bool>)dataObjectIQ.GetRunData("rd_dictionary_toa_paragraphs");

            var dictionaryParagraphsExclusions = new Dictionary<int, bool>();
            // Both dictionaries merge into one set keyed by paragraph position hash, which the
            // loop checks per paragraph.
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryParagraphsTOC);
            ProcessHelpers.LoadExclusions(dictionaryParagraphsExclusions, dictionaryParagraphsTOA);

            // Passing null, unlike ReferencesDetected which passes its paragraph list, leaves the
            // reset unscoped, matching the load below that walks every paragraph.
            dataResult.RunReset_ExistsInCurrentResults(null);
            // StoriesParagraphsAll goes into the parameter named paragraphsChanged, so every
            // paragraph is scanned, not only edited ones.
            LoadResultsNumberingDetected(dataResult, documentIQ.StoriesParagraphsAll, intMaxLengthDescription, dictionaryParagraphsExclusions, dispatcher);
            dataResult.RunReleaseFromGui_BasedOn_ExistsInCurrentResults();
        }
        private static void LoadResultsNumberingDetected(DataResult dataResult, List<ParagraphIQ> paragraphsChanged, int intMaxLengthDescription, Dictionary<int, bool> dictionaryParagraphsExclusions, Dispatcher dispatcher)
        {
            for (var paragraphsIndex = 0; paragraphsIndex < paragraphsChanged.Count; paragraphsIndex++)
            {
                var paragraphIQ = paragraphsChanged[paragraphsIndex];

                if (dictionaryParagraphsExclusions.ContainsKey(paragraphIQ.Position.ParagraphPositionHash))
                {
                    continue;
                }
                // A paragraph qualifies with either a numbering element or list-num fields; each
                // branch below re-queries its own source.
                if (paragraphIQ.Document.NumberingEngine.GetNumberingElement(paragraphIQ) != null || paragraphIQ.Document.NumberingEngine.GetListNums(paragraphIQ) != null)
                {
                    // Stays null when only list-num fields exist, which lets the list branch
                    // create a fallback parent group.
                    GroupWordsIQ groupNumbering = null;

                    var numberingElement = paragraphIQ.Document.NumberingEngine.GetNumberingElement(paragraphIQ);

                    if (numberingElement != null)
                    {
                        var text = paragraphIQ.Text;
                        // Example: with a maximum of 50 and an 80-character paragraph, only the
                        // first 50 characters are kept.
                        if (text.Length > intMaxLengthDescription)
                        {
                            text = text.Substring(0, intMaxLengthDescription);
                        }

                        var sb = new StringBuilder();

                        // Pattern types are joined with '|', added only once the builder is
                        // non-empty, so types A, B, C give "A|B|C".
                        for (int index = 0; index < numberingElement.PatternArrayRawNoPunctuationTypes.Count; index++)
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append('|');
                            }

                            sb.Append(numberingElement.PatternArrayRawNoPunctuationTypes[index]);
                        }

                        // Two paragraphs with equal indent, level, T, NumId, style, pattern types
                        // and full-path key yield the same key string.
                        var key = numberingElement != null ? $"I({numberingElement.Indent})L({numberingElement.IlvlGUI})P({numberingElement.T})ID({numberingElement.NumId})S({numberingElement.PStyle})T({sb.ToString()})FP({numberingElement.KeyBasedOnPatternFullPathNoParentDuplication})" : text;
                        groupNumbering = new GroupWordsIQ(key, text, dispatcher);
                        groupNumbering.NumberingType = numberingElement.Type;

                        // Collects only the first unbroken run of words flagged NumberingPattern,
                        // across sentence boundaries. Unflagged words before the run are skipped,
                        // and the first unflagged word after it ends both loops. Example: words
                        // "1", ".", "Scope" with the first two flagged adds "1" and ".".
                        if (paragraphIQ.NumberingPattern)
                        {
                            var numberingFound = false;
                            var stopSearching = false;
                            for (int i = 0; i < paragraphIQ.Sentences.Count; i++)
                            {
                                for (int j = 0; j < paragraphIQ.Sentences[i].Words.Count; j++)
                                {
                                    if (paragraphIQ.Sentences[i].Words[j].NumberingPattern)
                                    {
                                        numberingFound = true;
                                        groupNumbering.AddWord(paragraphIQ.Sentences[i].Words[j], eGroupWordsIQType.Numbering);
                                    }
                                    else
                                    {
                                        if (numberingFound)
                                        {
                                            stopSearching = true;
                                            break;
                                        }
                                    }
                                }
                                if (stopSearching)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Without the paragraph flag, the whole first sentence is taken, which
                            // requires at least one sentence.
                            groupNumbering.AddWords(paragraphIQ.Sentences[0].Words, eGroupWordsIQType.Numbering);
                        }
                        // Passed by ref, so the call can replace the local reference that the list
                        // branch later uses as the parent.
                        dataResult.AddGroupWordsIQ(ref groupNumbering);
                    }
                    Dictionary<int, NumberingElement> dictionaryListNumberingElement = paragraphIQ.Document.NumberingEngine.GetListNums(paragraphIQ);
                    if (dictionaryListNumberingElement != null)
                    {
                        if (groupNumbering == null)
                        {
                            String text = paragraphIQ.Text;
                            if (text.Length > intMaxLengthDescription)
                            {
                                text = text.Substring(0, intMaxLengthDescription);
                            }
                            // The fallback group uses the truncated paragraph text as both key and
                            // text and takes every word of the paragraph.
                            groupNumbering = new GroupWordsIQ(text, text, dispatcher);
                            groupNumbering.AddWords(paragraphIQ.WordsAll, eGroupWordsIQType.Numbering);
                            // The group returned here is the one the list-num children are
                            // attached to.
                            groupNumbering = dataResult.AddGroupWordsIQ(ref groupNumbering);
                        }
                        var nums = dictionaryListNumberingElement.Values.ToList<NumberingElement>();
                        // Dictionary order is not used; children are ordered by the comparer from
                        // GetCompareListnumParagraphsPosition.
                        nums.Sort(NumberingElement.GetCompareListnumParagraphsPosition());
                        for (var i = 0; i < nums.Count; i++)
                        {
                            var listNumberingElement = nums[i];

                            var sb = new StringBuilder();

                            int index;
                            for (index = 0; index < listNumberingElement.PatternArrayRawNoPunctuationTypes.Count; index++)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append('|');
                                }

                                sb.Append(listNumberingElement.PatternArrayRawNoPunctuationTypes[index]);
                            }

                            var key = string.Empty;
                            // NumberingML elements fill the level and style slots from IlvlGUI and
                            // PStyle; other types use ListNumLevel and ListNumListName.
                            if (listNumberingElement.Type == eNumberingType.NumberingML)
                            {
                                key = $"I({listNumberingElement.Indent})L({listNumberingElement.IlvlGUI})P({listNumberingElement.T})ID({listNumberingElement.NumId})S({listNumberingElement.PStyle})T({sb.ToString()})FP({listNumberingElement.KeyBasedOnPatternFullPathNoParentDuplication})";
                            }
                            else
                            {
                                key = $"I({listNumberingElement.Indent})L({listNumberingElement.ListNumLevel})P({listNumberingElement.T})ID({listNumberingElement.NumId})S({listNumberingElement.ListNumListName})T({sb.ToString()})FP({listNumberingElement.KeyBasedOnPatternFullPathNoParentDuplication})";
                            }

                            // The key string is used as key, Text and TextAll, so the child
                            // displays the numbering key rather than paragraph text.
                            var groupWordsIQ = new GroupWordsIQ(key, key, dispatcher);

                            if (nums[i].Words != null && nums[i].Words.Count > 0)
                            {
                                groupWordsIQ.AddWords(nums[i].Words, eGroupWordsIQType.Numbering);
                            }
                            groupWordsIQ.Text = key;
                            groupWordsIQ.TextAll = key;

                            groupNumbering.AddGroupWordsIQ(groupWordsIQ);
                            // Both parent and child are flagged as present in this run.
                            groupNumbering.ExistsInCurrentResult = true;
                            groupWordsIQ.ExistsInCurrentResult = true;
                        }
                    }
                }
            }
        }

        public void LoadResults(DataResult dataResult, bool loadAll)
        {
            throw new NotImplementedException();
        }

        public DataResult CachedDataResult
        {
            get { throw new NotImplementedException(); }
        }
    }
}
