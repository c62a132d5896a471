using System.Xml.Linq;

namespace Symenex.Filters.IgnoredTerms.ReferencesToLegislation
{
    /// <summary>
    /// The references to legislation ignored error xml doc creator.
    /// </summary>
    public class ReferencesToLegislationIgnoredErrorXmlDocCreator : IgnoredItemXmlDocCreator
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferencesToLegislationIgnoredErrorXmlDocCreator"/> class.
        /// </summary>
        /// <param name="namespaceToUse">
        /// The namespace to use.
        /// </param>
        /// <param name="filterTag">
        /// The filter tag.
        /// </param>
        public ReferencesToLegislationIgnoredErrorXmlDocCreator(XNamespace namespaceToUse, string filterTag)
            : base(namespaceToUse, filterTag, "IgnoredErrors")
        {
        }

        #endregion
    }
}
