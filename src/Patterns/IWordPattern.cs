/*
 * Internal contract for a predicate that tests one WordIQ and reports whether it matches.
 */
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    interface IWordPattern
    {
        bool Match(WordIQ wordIq);
    }
}
