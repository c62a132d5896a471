/*
 * Matches any word whose Capitalized flag is set, and throws on a null word like the other
 * patterns.
 */
using System;
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    internal class IsCapitalized : IWordPattern
    {
        public bool Match(WordIQ wordIq)
        {
            if (wordIq == null)
                throw new ArgumentNullException("wordIq");

            return wordIq.Capitalized;
        }
    }
}
