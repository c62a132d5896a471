/*
 * Matches any word whose WordType marks it as a space, and throws on a null word.
 */
using System;
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    internal class IsSpace : IWordPattern
    {
        public bool Match(WordIQ wordIq)
        {
            if (wordIq == null)
                throw new ArgumentNullException("wordIq");

            return wordIq.WordType == eWordType.Space;
        }
    }
}
