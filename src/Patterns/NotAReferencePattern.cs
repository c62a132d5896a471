/*
 * Word pattern that matches any word not flagged as a reference pattern; a null word throws
 * ArgumentNullException.
 */
using System;
using Unity;
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    class NotAReferencePattern : IWordPattern
    {
        public bool Match(WordIQ wordIq)
        {
            if (wordIq == null)
                throw new ArgumentNullException("wordIq");

            return !wordIq.ReferencePattern;
        }
    }
}
