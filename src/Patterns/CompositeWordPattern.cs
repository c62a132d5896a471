/*
 * Combines several word patterns into one that matches a word only when every child pattern
 * matches it.
 */
using System;
using System.Linq;
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    internal class CompositeWordPattern : IWordPattern
    {
        private readonly IWordPattern[] _children;

        public CompositeWordPattern(params IWordPattern[] children)
        {
            _children = children.ToArray();
        }

        public bool Match(WordIQ wordIq)
        {
            if (wordIq == null)
                throw new ArgumentNullException("wordIq");

            // With no children, All returns true, so any non-null word matches.
            return _children.All(x => x.Match(wordIq));
        }
    }
}
