using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesMapped
{
    /// <summary>
    /// The review term xml doc creator.
    /// </summary>
    public class ReferencesMappedReviewedTermXmlDocCreator : IgnoredItemXmlDocCreator
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferencesMappedReviewedTermXmlDocCreator"/> class.
        /// </summary>
        /// <param name="namespaceToUse">
        /// The namespace to use.
        /// </param>
        /// <param name="filterTag">
        /// The filter tag.
        /// </param>
        public ReferencesMappedReviewedTermXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "ReviewedTerms")
        {
        }

        #endregion
    }
}
