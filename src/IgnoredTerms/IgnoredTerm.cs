/*
 * Ignored item that pairs a term with its parent term, on top of the base identifier.
 */
using System;
using Symenex.IQ.Extensions.IgnoredItem;

namespace Symenex.Filters.IgnoredTerms
{
    public class IgnoredTerm : IgnoredItem
    {
        public Term ParentTerm { get; set; }
        public Term Term { get; set; }


        public IgnoredTerm(Guid id) : base(id)
        {
        }
    }
}
