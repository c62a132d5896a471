/*
 * Configures the shared reference filter to report references tied to legislation. Its ignored and
 * reviewed lists are cached under the references-to-legislation keys. It inherits the base
 * legislation filter unchanged, and it leaves the candidate dictionary untouched at the
 * existing-reference step.
 */
using System.Collections.Generic;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;
using Symenex.Filters.IgnoredTerms;

namespace Symenex.Filters
{
    internal class ReferencesToLegislation : ReferencesUsedNotMappedBase
    {
        public ReferencesToLegislation()
        {
            // The factory is created first because both handlers take it; the two
            // RemoveInvalidItems instances are separate, one for each list.
            IgnoredErrorFactory = new IgnoredTermFactory(this);
            DocumentIgnoreHandler = new TermIgnoreHandler(IgnoredErrorFactory);            
            RemoveInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);
            DocumentReviewHandler = new TermReviewHandler(IgnoredErrorFactory);
            RemoveInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);
        }

        protected override void CreateAndCacheReferencesIgnoredErrorList(DocumentIQ documentIQ)
        {
            Common.CreateAndCacheReferencesToLegislationIgnoredErrorList(
                DataObjectIQ,
                documentIQ,
                IgnoredErrorFactory,
                DocumentIgnoreHandler,
                RemoveInvalidIgnoredErrorsAndMapToLive);

            // Reading the list back from the cache makes IgnoredTermList the instance returned by
            // the same getter that the ignored-terms view deletes from.
            IgnoredTermList = Common.GetCachedReferencesToLegislationIgnoredErrorList(DataObjectIQ);
        }

        protected override void CreateAndCacheReferencesReviewedTermList(DocumentIQ documentIQ)
        {
            Common.CreateAndCacheReferencesToLegislationReviewedTermList(
                DataObjectIQ,
                documentIQ,
                IgnoredErrorFactory,
                DocumentReviewHandler,
                RemoveInvalidReviewedTermsAndMapToLive);

            // PopulateResult reads review marks from this cached list.
            ReviewedTermList = Common.GetCachedReferencesToLegislationReviewedTermList(DataObjectIQ);
        }

        /// <summary>
        /// Empty, so no candidate is removed at this step and every remaining candidate reaches
        /// FilterReferencesToLegislation.
        /// </summary>
        protected override void RemoveReferencesThatExists(
            Dictionary<GroupWordsIQ, GroupWordsIQ> dictionaryGroupWordIQParagraphReferences,
            List<NumberingElement> listAllNumberingElements)
        {
        }
    }
}
