using System;
using System.Collections;
using System.Collections.Generic;

namespace Symenex.IQ.Build.Numbering
{
    /// <summary>
    /// Recognises the numbering of a document's paragraphs and builds its numbering elements on
    /// first use.
    /// </summary>
    public partial class NumberingEngine
    {
        public NumberingEngine(DocumentIQ documentIQ)
        {
            throw new NotImplementedException();
        }

        public bool IgnoreWxyzInListNums { get; set; }

        public Dictionary<int, bool> DictionaryParagraphsExclusions { get; set; }

        public Dictionary<string, List<NumberingElement>> NumberingElementsByPattern { get { throw new NotImplementedException(); } }

        public Dictionary<string, List<NumberingElement>> NumberingElementsByRawPatternNoPunctuation { get { throw new NotImplementedException(); } }

        public Dictionary<NumberingElement, ParagraphIQ> AllNumberingElements { get { throw new NotImplementedException(); } }

        public Dictionary<NumberingElement, int> AllNumberingElementsIndexByNumberingElement { get { throw new NotImplementedException(); } }

        public static Hashtable HashtableNumberingKeyWords { get { throw new NotImplementedException(); } }

        public static Hashtable HashtableReferenceKeyWords { get { throw new NotImplementedException(); } }

        public NumberingElement GetNumberingElement(ParagraphIQ paragraphIQ)
        {
            throw new NotImplementedException();
        }

        public Dictionary<int, NumberingElement> GetListNums(ParagraphIQ paragraphIQ)
        {
            throw new NotImplementedException();
        }

        public List<NumberingElement> GetNumberingElementsWithNumberingProblems(bool boolSuppressResultFromNumbering)
        {
            throw new NotImplementedException();
        }

        public static bool CheckIfRomanCandidate(string text)
        {
            throw new NotImplementedException();
        }
    }
}
