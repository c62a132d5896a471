/*
 * Matches a word only when it equals the single WordIQ given at construction.
 */
using System;
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    internal class EqualsTo : IWordPattern
    {
        private readonly WordIQ _word;

        public EqualsTo(WordIQ wordIq)
        {
            _word = wordIq;
        }

        public bool Match(WordIQ wordIq)
        {
            if (wordIq == null)
                throw new ArgumentNullException("wordIq");

            // The tested word's own Equals decides the result, with the stored word as its
            // argument.
            return wordIq.Equals(_word);
        }
    }
}
