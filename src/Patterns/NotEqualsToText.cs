/*
 * Word pattern that matches words whose text differs from the text given at construction, compared
 * ordinally and case-sensitively; a null word throws ArgumentNullException.
 */
using System;
using Unity;
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    class NotEqualsToText : IWordPattern
    {
        private readonly string _text;

        public NotEqualsToText(string text)
        {
            _text = text;
        }

        public bool Match(WordIQ wordIq)
        {
            if (wordIq == null)
                throw new ArgumentNullException("wordIq");

            return !wordIq.Text.Equals(_text);
        }
    }
}
