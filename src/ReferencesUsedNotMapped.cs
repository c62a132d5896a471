/*
 * Reports references that resolve to no numbering element and are not tied to legislation. Its
 * ignored and reviewed lists are cached under the references-used-not-mapped keys. It prunes
 * existing references through ProcessHelpers and inverts the base legislation filter, so the
 * references the base would keep are the ones dropped here.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;
using Symenex.Filters.IgnoredTerms;

namespace Symenex.Filters
{
    internal class ReferencesUsedNotMapped : ReferencesUsedNotMappedBase
    {
        public ReferencesUsedNotMapped()
        {
            // Same wiring as ReferencesToLegislation: the factory comes before the handlers that
            // take it, and each list gets its own remover.
            IgnoredErrorFactory = new IgnoredTermFactory(this);
            DocumentIgnoreHandler = new TermIgnoreHandler(IgnoredErrorFactory);
            RemoveInvalidIgnoredErrorsAndMapToLive = new RemoveInvalidItems(this);
            DocumentReviewHandler = new TermReviewHandler(IgnoredErrorFactory);
            RemoveInvalidReviewedTermsAndMapToLive = new RemoveInvalidItems(this);
        }

        #region Overrides of ReferencesUsedNotMappedBase

        protected override void CreateAndCacheReferencesIgnoredErrorList(DocumentIQ documentIQ)
        {
            Common.CreateAndCacheReferencesUsedNotMappedIgnoredErrorList(
                DataObjectIQ,
                documentIQ,
                IgnoredErrorFactory,
                DocumentIgnoreHandler,
                RemoveInvalidIgnoredErrorsAndMapToLive);

            // Points IgnoredTermList at the cached list so PopulateResult checks parents against
            // it.
            IgnoredTermList = Common.GetCachedReferencesUsedNotMappedIgnoredErrorList(DataObjectIQ);
        }

        /// <summary>
        /// Returns the complement of the base filter, in the original order. Example: with
        /// candidates A, B and C, where the base keeps B because its paragraph holds legislation, A
        /// and C are returned.
        /// </summary>
        protected override IEnumerable<GroupWordsIQ> FilterReferencesToLegislation(List<GroupWordsIQ> referencesFound, List<GroupWordsIQ> legislationFound)
        {
            var referencesToLegislation = base.FilterReferencesToLegislation(referencesFound, legislationFound);
            return referencesFound.Where(x => !referencesToLegislation.Contains(x));
        }

        protected override void CreateAndCacheReferencesReviewedTermList(DocumentIQ documentIQ)
        {
            Common.CreateAndCacheReferencesUsedNotMappedReviewedTermList(
                DataObjectIQ,
                documentIQ,
                IgnoredErrorFactory,
                DocumentReviewHandler,
                RemoveInvalidReviewedTermsAndMapToLive);

            ReviewedTermList = Common.GetCachedReferencesUsedNotMappedReviewedTermList(DataObjectIQ);
        }

        protected override void RemoveReferencesThatExists(
            Dictionary<GroupWordsIQ, GroupWordsIQ> dictionaryGroupWordIQParagraphReferences,
            List<NumberingElement> listAllNumberingElements)
        {
            // Unlike ReferencesToLegislation, this hands the candidates to ProcessHelpers before
            // the remaining keys are read back and passed to the legislation filter.
            ProcessHelpers.RemoveReferencesThatExists(dictionaryGroupWordIQParagraphReferences, listAllNumberingElements);
        }
        #endregion
    }
}
