/*
 * Holds the text of a single term, which is set at construction and can be changed afterwards.
 */
namespace Symenex.Filters.IgnoredTerms
{
    public class Term
    {
        public string Text { get; set; }

        public Term(string terms)
        {
            Text = terms;
        }
    }
}
