/*
 * Marks the paragraphs that contain instances of defined terms, then classifies each unlinked
 * definition by where it sits and stamps document details on its word groups. Process first gives
 * unlinked definitions that have no DocumentId the current document's number and file name. It
 * then makes three passes over one shared list of term and definition descriptions. The first pass
 * stores the paragraph hashes spanned by each term instance in the run-data dictionary
 * "rd_definitionTermsParagraphs". The second pass tags each definition group "TB", "SE" or "IL"
 * and passes it to ProcessHelpers.FindDefinitionsForDefinedTerms. The third pass splits DocumentId
 * into a number and a name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.IO;
using Microsoft.Win32;
using Symenex.IQ.Build;

namespace Symenex.Filters.PreProcessors
{
    public class LoadDefinitionParagraphsPP : IPreProcessor
    {
        #region --- Public properties

        /// <summary>
        /// base.GetType() returns the runtime type, so a subclass reports its own class name as Id.
        /// </summary>
        public string Id { get { return base.GetType().Name; } }
        /// <summary>
        /// Prerequisite preprocessors are listed by type name, so they stay in step if those
        /// classes are renamed.
        /// </summary>
        string[] IPreProcessor.PreProcessors { get { return new string[] { typeof(LocateTermsDefinitions).Name, typeof(LocateSection).Name, typeof(LocateTermsInstances).Name }; } }
        public eRunScope RunScope { get { return eRunScope.Single; } }
        #endregion

        #region --- Public methods

        /// <summary>
        /// This preprocess marks paragraphs in the definition sections
        /// 
        /// At the beginning of the preprocess a dictionary is prepared to receive the data:
        /// 
        /// <para>'rd_definitionTermsParagraphs'   run data Dictionary&lt;'ParagraphIQ.Position.ParagraphPositionHash' [int], 'true'&gt;</para>
        /// 
        /// </summary>
        /// <param name="documentIq"></param>
        /// <param name="paragraphsIq"></param>
        /// <param name="dataObjectIq"></param>
        /// <param name="dispatcher"></param>
        public void Process(DocumentIQ documentIq, List<ParagraphIQ> paragraphsIq, DataObjectIQ dataObjectIq, Dispatcher dispatcher)
        {
            // An existing dictionary is cleared rather than replaced, so any other holder of the
            // same reference sees this run's contents.
            Dictionary<int, bool> RD_definitionTermsParagraphs = (Dictionary<int, bool>)dataObjectIq.GetRunData("rd_definitionTermsParagraphs");
            if (RD_definitionTermsParagraphs == null)
            {
                RD_definitionTermsParagraphs = new Dictionary<int, bool>();
                dataObjectIq.SetRunData("rd_definitionTermsParagraphs", RD_definitionTermsParagraphs);
            }
            else
            {
                RD_definitionTermsParagraphs.Clear();
            }
            
            // Definitions without a document id belong to the current document (number 1)
            string documentFullName = dataObjectIq.GetRunData("rd_documentfullname").ToString();
            List<DescriptionIQ> definitionsIq = dataObjectIq.GetRunDescriptions(eDescriptionType.Definition);
            foreach (DescriptionIQ definition in definitionsIq)
            {
                // The type test repeats the filter already applied by GetRunDescriptions; linked
                // definitions keep whatever DocumentId they already have.
                if ((definition.DescriptionType == eDescriptionType.Definition) && (!definition.Linked) && String.IsNullOrEmpty(definition.DocumentId))
                {
                    // For example, a full name of C:\docs\Lease.docx yields "1: Lease.docx", which
                    // the last pass splits into number 1 and name "Lease.docx".
                    definition.DocumentId = "1: " + Path.GetFileName(documentFullName);
                }
            }

            // Term descriptions come first and definitions after; the later passes iterate this
            // same list and select by type.
            List<DescriptionIQ> IQDescriptions = new List<DescriptionIQ>();
            IQDescriptions.AddRange(dataObjectIq.GetRunDescriptions(eDescriptionType.DefinitionTerm));
            IQDescriptions.AddRange(dataObjectIq.GetRunDescriptions(eDescriptionType.Definition));
            foreach (DescriptionIQ IQDescription in IQDescriptions)
            {
                if (ProcessHelpers.Abort)
                {
                    return;
                }
                // Only the inner values of Instances are used; each value is a word group whose
                // first and last words bound the paragraphs to mark.
                if ((IQDescription.DescriptionType == eDescriptionType.DefinitionTerm) && (!IQDescription.Linked) && (IQDescription.Instances.Count > 0))
                {
                    foreach (KeyValuePair<GroupWordsIQ, Dictionary<GroupWordsIQ, GroupWordsIQ>> myDictionary in IQDescription.Instances)
                    {
                        if (ProcessHelpers.Abort)
                        {
                            return;
                        }
                        foreach (KeyValuePair<GroupWordsIQ, GroupWordsIQ> myKeyValuePair in myDictionary.Value)
                        {
                            if (ProcessHelpers.Abort)
                            {
                                return;
                            }
                            // The first word's story selects the paragraph list, and both index
                            // bounds are read against that list; the group must hold at least one
                            // word.
                            StoryType storyType = myKeyValuePair.Value.Words[0].Position.StoryType;
                            int paragraphFirstIndex = myKeyValuePair.Value.Words[0].Position.ParagraphIndex;
                            int paragraphLastIndex = myKeyValuePair.Value.Words[myKeyValuePair.Value.Words.Count - 1].Position.ParagraphIndex;
                            List<ParagraphIQ> proces = documentIq.StoriesParagraphs[storyType];
                            // For example, an instance running from paragraph 7 to paragraph 8 of
                            // its story marks the hashes of both paragraphs.
                            for (int paragraphIndex = paragraphFirstIndex; paragraphIndex <= paragraphLastIndex; paragraphIndex++)
                            {
                                int key = proces[paragraphIndex].Position.ParagraphPositionHash;
                                // Overlapping instances can reach the same paragraph, and
                                // Dictionary.Add throws on a duplicate key.
                                if (!RD_definitionTermsParagraphs.ContainsKey(key))
                                {
                                    RD_definitionTermsParagraphs.Add(key, true);
                                }
                            }
                        }
                    }
                }
            }

            foreach (DescriptionIQ IQDefinition in IQDescriptions)
            {
                if (IQDefinition.DescriptionType == eDescriptionType.Definition && !IQDefinition.Linked)
                {
                    foreach (GroupWordsIQ myDefinition in IQDefinition.Definitions)
                    {
                        // TO subtype wins regardless of position; otherwise "SE" means the
                        // definition's first word lies in a paragraph marked above, and "IL"
                        // covers the rest, including a null FirstWord.
                        if (IQDefinition.DescriptionSubtype == eDescriptionSubType.TO)
                        {
                            myDefinition.Identifier = "TB";
                        }
                        else if ((myDefinition.FirstWord != null) && (RD_definitionTermsParagraphs.ContainsKey(myDefinition.FirstWord.Sentence.Paragraph.Position.ParagraphPositionHash)))
                        {
                            myDefinition.Identifier = "SE";
                        }
                        else
                        {
                            myDefinition.Identifier = "IL";
                        }
                        // Each group is passed alone, in a new one-element list, after its
                        // Identifier is set.
                        ProcessHelpers.FindDefinitionsForDefinedTerms(new List<GroupWordsIQ>() { myDefinition });
                    }
                }
            }

            // this bit of code goes last in the pre-processor.
            foreach (DescriptionIQ IQDescription in IQDescriptions)
            {
                // Linked descriptions of any type are included here. DocumentId must contain a
                // colon: IndexOf returns -1 otherwise, and Substring throws. The part before the
                // colon must parse as an integer, or Convert.ToInt32 throws.
                if (IQDescription.DescriptionType == eDescriptionType.Definition || IQDescription.Linked)
                {
                    // For example, "3: Schedule.docx" gives position 1, documentId 3 and
                    // documentName "Schedule.docx".
                    int position = IQDescription.DocumentId.IndexOf(':');
                    Int32 documentId = Convert.ToInt32(IQDescription.DocumentId.Substring(0, position).Trim());
                    String documentName = IQDescription.DocumentId.Substring(position + 1).Trim();
                    foreach (GroupWordsIQ myDefinition in IQDescription.Definitions)
                    {
                        myDefinition.DocumentNumber = documentId;
                        myDefinition.DocumentName = documentName;
                    }
                }
            }
        }
        #endregion
    }
}
