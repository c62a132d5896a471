using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;
using Symenex.IQ.Build.Numbering;

namespace Symenex.IQ.Build
{
    public static partial class ProcessHelpers
    {
        public static Dictionary<GroupWordsIQ, GroupWordsIQ> GetReferences(List<ParagraphIQ> paragraphs, Dictionary<int, bool> dictionaryParagraphsExclusions, Dispatcher dispatcher, List<GroupWordsIQ> legislationsFound)
        {
            throw new NotImplementedException();
        }

        public static GroupWordsIQ GetFollowingReference(GroupWordsIQ groupWordsIQ, Dispatcher dispatcher)
        {
            throw new NotImplementedException();
        }

        public static List<NumberingElement> CheckReferences(
            GroupWordsIQ reference,
            Dictionary<string, List<NumberingElement>> numberingElementsByRawPatternNoPunctuation,
            Dictionary<string, List<NumberingElement>> numberingElementsByPattern,
            Dictionary<NumberingElement, int> allNumberingElementsIndexByNumberingElement,
            List<NumberingElement> allNumberingElementsIndexKeys,
            Dispatcher dispatcher)
        {
            throw new NotImplementedException();
        }

        public static void ProcessReferenceForPreceedingKeyWord(GroupWordsIQ previousReference, GroupWordsIQ reference, Hashtable hashtableNumberingKeyWords)
        {
            throw new NotImplementedException();
        }

        public static void RemoveElementsWhoseEndPathDoNotMatch(List<NumberingElement> numberingElements, GroupWordsIQ reference)
        {
            throw new NotImplementedException();
        }

        public static List<NumberingElement> FilterByLocatorTrigger(List<NumberingElement> numberingElements, GroupWordsIQ reference, NumberingEngine numberingEngine)
        {
            throw new NotImplementedException();
        }

        public static void RemoveReferencesThatExists(Dictionary<GroupWordsIQ, GroupWordsIQ> references, List<NumberingElement> allNumberingElements)
        {
            throw new NotImplementedException();
        }
    }
}
