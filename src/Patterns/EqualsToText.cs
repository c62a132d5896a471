/*
 * Matches a word whose text is exactly the given string, using an ordinal, case-sensitive
 * comparison.
 */
using System;
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    internal class EqualsToText : IWordPattern
    {
        private readonly string _text;

        public EqualsToText(string text)
        {
            _text = text;
        }

        public bool Match(WordIQ wordIq)
        {
            if (wordIq == null)
                throw new ArgumentNullException("wordIq");

            return wordIq.Text.Equals(_text);
        }
    }
}
