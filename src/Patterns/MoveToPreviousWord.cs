/*
 * Matches a word only when it has a previous word that satisfies the wrapped pattern; a null
 * wrapped pattern accepts any previous word, and a null input word throws ArgumentNullException.
 */
using System;
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    internal class MoveToPreviousWord : IWordPattern
    {
        private readonly IWordPattern _childPattern;

        public MoveToPreviousWord(IWordPattern patternForPreviousWord)
        {
            _childPattern = patternForPreviousWord;
        }

        private bool CheckChildPattern(WordIQ wordIq)
        {
            return _childPattern == null || _childPattern.Match(wordIq);
        }

        public bool Match(WordIQ wordIq)
        {
            if (wordIq == null)
            {
                throw new ArgumentNullException("wordIq");
            }

            return wordIq.PreviousWord != null && CheckChildPattern(wordIq.PreviousWord);
        }
    }
}
