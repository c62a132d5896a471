/*
 * Matches a punctuation word whose first character is the one punctuation character given at
 * construction.
 */
using System;
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    internal class IsAPunctuation : IWordPattern
    {
        private readonly char _punctuationCharacter;

        public IsAPunctuation(char punctuationCharacter)
        {
            _punctuationCharacter = punctuationCharacter;
        }

        public bool Match(WordIQ wordIq)
        {
            if (wordIq == null)
                throw new ArgumentNullException("wordIq");

            // The WordType test runs first, so the first character is read only for punctuation
            // words; later characters are ignored.
            return wordIq.WordType == eWordType.Punctuation && wordIq.CharactersList[0].Character == _punctuationCharacter;
        }
    }
}
