/*
 * Shared helpers for the dynamic document filters, built around per-run data held in a
 * DataObjectIQ. The string constants are the keys under which result sets and ignored or reviewed
 * lists are stored. The CreateAndCache methods build each IgnoredTermList from the document
 * through an IgnoredTermListAdapter only when its key is empty, store it, and then bind that one
 * instance to a handler and usually an IRemoveInvalidAndMapToLive. The GetCached methods read
 * those entries back and throw when an entry is absent, so the matching CreateAndCache call must
 * come first in a run. ApplySidedFiltersDynamic and StringTag move terms that match side-filter
 * triggers and regexes into named category buckets, using helpers for splitting, location and
 * legislation rules. The remaining methods refresh paragraph views, edit the user's stored ignore
 * triggers and write log entries when logging is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Xml.Linq;
using Unity;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.IgnoredTerms.InconsistentNumbering;
using Symenex.Filters.IgnoredTerms.InconsistentPhrases;
using Symenex.Filters.IgnoredTerms.ReferencesMapped;
using Symenex.Filters.IgnoredTerms.ReferencesMappedDocument;
using Symenex.Filters.IgnoredTerms.ReferencesMappedKeyWord;
using Symenex.Filters.IgnoredTerms.ReferencesMappedMultipleHits;
using Symenex.Filters.IgnoredTerms.ReferencesToLegislation;
using Symenex.Filters.IgnoredTerms.ReferencesUsedNotMapped;
using Symenex.Filters.IgnoredTerms.TermsDefinedAfterUsed;
using Symenex.Filters.IgnoredTerms.TermsDefinedButNotCapitalized;
using Symenex.Filters.IgnoredTerms.TermsDefinedDuplicates;
using Symenex.Filters.IgnoredTerms.TermsDefinedInconsistentFormatting;
using Symenex.Filters.IgnoredTerms.TermsDefinedNotUsed;
using Symenex.Filters.IgnoredTerms.TermsDefinedSectionNoOrder;
using Symenex.Filters.IgnoredTerms.TermsUsedNotDefined;
using Symenex.Filters.IgnoredTerms.UnPairedPunctuation;
using Symenex.IQ.Build;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Xml;

using Symenex.Logging;
using Symenex.IQ.Extensions.IgnoredItem;

namespace Symenex.Filters
{
    /// <summary>
    /// The common methods and variable used between the dynamic filters
    /// </summary>
    public static class Common
    {
        #region "Common - Special consts"

        /// <summary>
        /// The ignored error root node name constant
        /// </summary>
        public const string IgnoredErrorRootNodeName = "IgnoredErrors";

        /// <summary>
        /// The ignored terms used not defined list constant
        /// </summary>
        public const string IgnoredTermsUsedNotDefinedList = "IGNORED_TERMS_USED_NOT_DEFINED_LIST";

        /// <summary>
        /// The ignored terms defined not used list constant
        /// </summary>
        public const string IgnoredTermsDefinedNotUsedList = "IGNORED_TERMS_DEFINED_BUT_NOT_USED_LIST";

        /// <summary>
        /// The ignored terms defined after used list constant
        /// </summary>
        public const string IgnoredTermsDefinedAfterUsedList = "IGNORED_TERMS_DEFINED_AFTER_USED_LIST";

        /// <summary>
        /// The ignored terms defined duplicates list constant
        /// </summary>
        public const string IgnoredTermsDefinedDuplicatesList = "IGNORED_TERMS_DEFINED_DUPLICATES_LIST";

        /// <summary>
        /// The ignored terms defined inconsistent formatting constant
        /// </summary>
        public const string IgnoredTermsDefinedInconsistentFormattingList = "IGNORED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST";

        /// <summary>
        /// The ignored terms defined section no order constant
        /// </summary>
        public const string IgnoredTermsDefinedSectionNoOrderList = "IGNORED_TERMS_DEFINED_SECTION_NO_ORDER_LIST";
        
        /// <summary>
        /// The ignored inconsistent numbering list constant
        /// </summary>
        public const string IgnoredInconsistentNumberingList = "IGNORED_INCONSISTENT_NUMBERING_LIST";
        
        /// <summary>
        /// The ignored references mapped key word list constant
        /// </summary>
        public const string IgnoredReferencesMappedKeyWordList = "IGNORED_DEFINITION_REFERENCES_LIST";
        
        /// <summary>
        /// The ignored references mapped document list constant
        /// </summary>
        public const string IgnoredReferencesMappedDocumentList = "IGNORED_EXTERNAL_DOCUMENT_REFERENCES_LIST";

        /// <summary>
        /// The ignored references mapped multiple hits list constant
        /// </summary>
        public const string IgnoredReferencesMappedMultipleHitsList = "IGNORED_AMBIGUOUS_SECTION_REFERENCES_LIST";
        
        /// <summary>
        /// The ignored references mapped list constant
        /// </summary>
        public const string IgnoredReferencesMappedList = "IGNORED_SECTION_REFERENCES_LIST";
        
        /// <summary>
        /// The ignored references used not mapped list constant
        /// </summary>
        public const string IgnoredReferencesUsedNotMappedList = "IGNORED_SECTION_REFERENCES_NOT_FOUND_LIST";

        /// <summary>
        /// The ignored references to legislation list constant
        /// </summary>
        public const string IgnoredReferencesToLegislationList = "IGNORED_LEGISLATION_SECTION_REFERENCES_LIST";

        /// <summary>
        /// The ignored inconsistent phrases list constant
        /// </summary>
        public const string IgnoredInconsistentPhrasesList = "IGNORED_INCONSISTENT_PHRASES_LIST";


        /// <summary>
        /// Run-data key for the unpaired punctuation ignored list.
        /// CreateAndCacheUnPairedPunctuationDocumentIgnoredErrorList fills it, and
        /// GetCachedUnPairedPunctuationIgnoredErrorList reads it back.
        /// </summary>
        public const string IgnoredUnPairedPunctuationList = "IGNORED_UNPAIRED_PUNCTUATION_LIST";

        /// <summary>
        /// Run-data key for the ignored list of terms defined but not capitalized.
        /// CreateAndCacheTermsDefinedButNotCapitalizedDocumentIgnoredErrorList fills it, and the
        /// matching GetCached method throws while it is still empty.
        /// </summary>
        public const string IgnoredTermsDefinedButNotCapitalizedList = "IGNORED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST";

        /// <summary>
        /// Const root node for the mark as reviewed terms
        /// </summary>
        public const string MarkAsReviewedRootNodeName = "ReviewedTerms";
        
        #region Mark as Reviewed List Keys

        /// <summary>
        /// The reviewed terms used not defined list constant
        /// </summary>
        public const string ReviewedTermsUsedNotDefinedList = "REVIEWED_TERMS_USED_NOT_DEFINED_LIST";
        /// <summary>
        /// The reviewed terms defined after used list constant
        /// </summary>
        public const string ReviewedTermsDefinedAfterUsedList = "REVIEWED_TERMS_DEFINED_AFTER_USED_LIST";

        /// <summary>
        /// The reviewed terms defined not used list constant
        /// </summary>
        public const string ReviewedTermsDefinedNotUsedList = "REVIEWED_TERMS_DEFINED_BUT_NOT_USED_LIST";

        /// <summary>
        /// Run-data key for the reviewed list of terms defined but not capitalized, filled by
        /// CreateAndCacheTermsDefinedButNotCapitalizedDocumentReviewedTermList.
        /// </summary>
        public const string ReviewedTermsDefinedButNotCapitalizedList = "REVIEWED_TERMS_DEFINED_BUT_NOT_CAPITALIZED_LIST";

        /// <summary>
        /// The reviewed terms defined duplicates list constant
        /// </summary>
        public const string ReviewedTermsDefinedDuplicatesList = "REVIEWED_TERMS_DEFINED_DUPLICATES_LIST";

        /// <summary>
        /// The reviewed terms defined inconsistent formatting list constant
        /// </summary>
        public const string ReviewedTermsDefinedInconsistentFormattingList = "REVIEWED_TERMS_DEFINED_INCONSISTENT_FORMATTING_LIST";

        /// <summary>
        /// The reviewed terms defined section no order list constant
        /// </summary>
        public const string ReviewedTermsDefinedSectionNoOrderList = "REVIEWED_TERMS_DEFINED_SECTION_NO_ORDER_LIST";
        
        /// <summary>
        /// The Reviewed inconsistent numbering list constant
        /// </summary>
        public const string ReviewedInconsistentNumberingList = "REVIEWED_INCONSISTENT_NUMBERING_LIST";

        /// <summary>
        /// The Reviewed phrases list constant
        /// </summary>
        public const string ReviewedInconsistentPhrasesList = "REVIEWED_INCONSISTENT_PHRASES_LIST";

        /// <summary>
        /// The reviewed unpaired punctuation list constant
        /// </summary>
        public const string ReviewedUnPairedPunctuationList = "REVIEWED_UNPAIRED_PUNCTUATION_LIST";
        
        /// <summary>
        /// The reviewed references mapped key word list constant
        /// </summary>
        public const string ReviewedReferencesMappedKeyWordList = "REVIEWED_DEFINITION_REFERENCES_LIST";
        
        /// <summary>
        /// The reviewed references mapped list constant
        /// </summary>
        public const string ReviewedReferencesMappedList = "REVIEWED_SECTION_REFERENCES_LIST";
        
        /// <summary>
        /// The reviewed references mapped document list constant
        /// </summary>
        public const string ReviewedReferencesMappedDocumentList = "REVIEWED_EXTERNAL_DOCUMENT_REFERENCES_LIST";

        /// <summary>
        /// The reviewed references mapped multiple hits list constant
        /// </summary>
        public const string ReviewedReferencesMappedMultipleHitsList = "REVIEWED_AMBIGUOUS_SECTION_REFERENCES_LIST";
        
        /// <summary>
        /// The reviewed references used not mapped list constant
        /// </summary>
        public const string ReviewedReferencesUsedNotMappedList = "REVIEWED_SECTION_REFERENCES_NOT_FOUND_LIST";

        /// <summary>
        /// The reviewed references to legislation list constant
        /// </summary>
        public const string ReviewedReferencesToLegislationList = "REVIEWED_LEGISLATION_SECTION_REFERENCES_LIST";

        #endregion "Mark as Reviewed List Keys"

        /// <summary>
        /// The terms used not defined list constant
        /// </summary>
        public const string TermsUsedNotDefinedList = "TERMS_USED_NOT_DEFINED_LIST";

        /// <summary>
        /// The terms used not defined by category constant
        /// </summary>
        public const string TermsUsedNotDefinedByCategory = "TERMS_USED_NOT_DEFINED_BY_CATEGORY";

        /// <summary>
        /// The inconsistent phrases list constant
        /// </summary>
        public const string InconsistentPhrasesList = "INCONSISTENT_PHRASES_LIST";

        /// <summary>
        /// Show menu dropdown constant
        /// </summary>
        public const string ShowMenuDropDown = "ShowMenuDropDown";

        /// <summary>
        /// Custom List Tag
        /// </summary>
        public const string CustomListTag = "Ignored Entries";

        /// <summary>
        /// Locations Tag
        /// </summary>
        public const string LocationsTag = "Locations";

        /// <summary>
        /// Companies and Organizations Tag
        /// </summary>
        public const string CompaniesAndOrganizationsTag = "Companies and Organizations";
        
        /// <summary>
        /// Whole-word separator used by ProcessLocationsWithSplittingByAND. The lookup goes through
        /// a default Hashtable, so only the exact lower-case token matches and a word written "And"
        /// does not split a location.
        /// </summary>
        public const string LocationsDelimiter_AND = "and";
        
        /// <summary>
        /// Padded form of the same separator, searched case-insensitively in
        /// CheckIfPartOfLocationsWithAnd. The spaces stop "and" inside a longer word, for example
        /// the tail of "Highland", from counting as a joiner.
        /// </summary>
        public const string LocationsDelimiter_ANDWithSpaces = " and ";

        /// <summary>
        /// Legislation Tag
        /// </summary>
        public const string LegislationTag = "Legislation";

        /// <summary>
        /// Legislation with instance
        /// </summary>
        public const string LegislationWithInstancesTag = "LegislationWithInstances";

        /// <summary>
        /// Column Caption
        /// </summary>
        public const string TermsUsedNotDefined = "Used But Not Defined";

        /// <summary>
        /// Column Caption
        /// </summary>
        public const string TermsDefinedNotUsed = "Defined But Not Used";

        /// <summary>
        /// Column Caption
        /// </summary>
        public const string TermsDefinedAfterUsed = "Used Before Defined";

        /// <summary>
        /// Column Caption
        /// </summary>
        public const string TermsDefinedDuplicates = "Duplicated Terms";

        /// <summary>
        /// Column Caption
        /// </summary>
        public const string TermsDefinedInconsistentFormatting = "Inconsistent Capitalization";

        /// <summary>
        /// Column Caption
        /// </summary>
        public const string TermsDefinedSectionNoOrder = "Out of Alphabetical Order";
        #endregion

        #region "TermExistInIgnoredList"

        /// <summary>
        /// Term Exist In Ignored List
        /// </summary>
        /// <param name="term">The term</param>
        /// <param name="ignoredTerms">The terms</param>
        /// <returns>true / false</returns>
        internal static bool TermExistInIgnoredList(string term, IgnoredTermList ignoredTerms)
        {
            // The term is trimmed before hashing, so "Term " and "Term" produce the same lookup
            // value. A null term throws here.
            string ignoedTermTrimmed = term.Trim();
			// Only non-empty text is hashed. A blank term keeps its trimmed text and is compared
			// as it stands.
			if (!String.IsNullOrEmpty(ignoedTermTrimmed))
			{
                // Stored term text is compared with the ToString form of
                // StringExtensions.GetHashCode64, so the input is converted the same way before
                // the ordinal comparison below.
                ignoedTermTrimmed = StringExtensions.GetHashCode64(ignoedTermTrimmed).ToString();
			}
            // Linear scan. The first parentless match returns at once, so duplicate entries in the
            // list do not change the result.
            foreach (IgnoredItem ignoredItem in ignoredTerms.IgnoredItems)
            {
                // Items of other IgnoredItem kinds are skipped, because only IgnoredTerm entries
                // carry term text to compare.
                if (ignoredItem is IgnoredTerm)
                {
                    var ignoredTerm = ignoredItem as IgnoredTerm;
                    string parentTerm = string.Empty;
                    // A missing ParentTerm is treated the same as a ParentTerm with blank text.
                    if (ignoredTerm.ParentTerm != null)
                    {
                        parentTerm = ignoredTerm.ParentTerm.Text.Trim();
                    }
                    // Entries with a parent term are tied to that parent (RestoreIgnoredChildren
                    // removes them by the parent's hash). Only parentless entries count as
                    // ignoring the term on its own.
                    if (string.IsNullOrEmpty(parentTerm))
                    {
                        string ignoredTermText = ignoredTerm.Term.Text.Trim();
                        // Exact ordinal match against the trimmed stored text. Any difference in
                        // the stored value means no match.
                        if (String.CompareOrdinal(ignoedTermTrimmed, ignoredTermText) == 0)
                        {
                            return true;
                        }
                    }
                }
            }

            // Also reached when the list has no items at all.
            return false;
        }

        /// <summary>
        /// Overload for a live term. An item matches when its GroupWordsIQ reports the same
        /// GetHashCode as term, so what counts as the same term depends on how GroupWordsIQ
        /// computes its hash code. Items with no GroupWordsIQ are skipped.
        /// </summary>
        internal static bool TermExistInIgnoredList(GroupWordsIQ term, IgnoredTermList ignoredTerms)
        {
            foreach (IgnoredItem ignoredItem in ignoredTerms.IgnoredItems)
            {
                // term.GetHashCode is evaluated only for items that hold a GroupWordsIQ, so a null
                // term throws only once such an item is reached.
                if (ignoredItem.GroupWordsIQ != null && ignoredItem.GroupWordsIQ.GetHashCode() == term.GetHashCode())
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region "CreateAndCacheTermsUsedNotDefinedList"

        /// <summary>
        /// Create and store the terms used not defined results in the cache - plain and by category
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="dispatcher">The dispatcher</param>
        public static void CreateAndCacheTermsUsedNotDefinedList(DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            // The call can be repeated within a run. An existing DataResult under the key is kept,
            // so results gathered earlier are not replaced by an empty one.
            if (dataObjectIQ.GetRunData(TermsUsedNotDefinedList) == null)
            {
                // The plain result is named "TermCandidates" and receives the caller's dispatcher.
                var dataResult = new DataResult("TermCandidates", dispatcher);
                dataObjectIQ.SetRunData(TermsUsedNotDefinedList, dataResult);
            }
            // Checked separately from the plain list, so if only one of the two keys was set
            // earlier, the other is still created here.
            if (dataObjectIQ.GetRunData(TermsUsedNotDefinedByCategory) == null)
            {
                var dataResultByCategory = new DataResult("TermCandidatesByCategory", dispatcher);
                // Only the by-category result has RemoveChildless switched on. The plain list
                // keeps the DataResult default.
                dataResultByCategory.RemoveChildless = true;
                dataObjectIQ.SetRunData(TermsUsedNotDefinedByCategory, dataResultByCategory);
            }
        }
        #endregion

        #region "CreateAndCacheDocumentIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the term used not defined
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        public static void CreateAndCacheDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ)
        {
            // This older variant uses the same IgnoredTermsUsedNotDefinedList key as
            // CreateAndCacheTermsUsedNotDefinedDocumentIgnoredErrorList. Whichever of the two runs
            // first in a run decides which format's list the key holds, and the other then finds
            // it filled.
            if (dataObjectIQ.GetRunData(IgnoredTermsUsedNotDefinedList) == null)
            {
                #region Document Ignored Error XML Document

                // The adapter reads items under this namespace. It has no ".From3Dot0" suffix, so
                // items stored in the older format stay apart from the newer ones.
                XNamespace ignoredErrorNamespace = "Symenex.TermsUsedNotDefined.IgnoredErrors";

                // The older XML creator, tagged "TermsUsedNotDefined". Unlike the later methods,
                // this one builds its factory locally instead of taking one from the caller.
                var filterCreator = new TermsUsedNotDefinedIgnoredErrorXmlDocCreatorBefore3Dot0(ignoredErrorNamespace, "TermsUsedNotDefined");

                var termsUsedNotDefinedIgnoredTermFactory = new TermsUsedNotDefinedIgnoredTermFactory();
                #endregion

                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, termsUsedNotDefinedIgnoredTermFactory, filterCreator);
                var ignoredTermList = new IgnoredTermList(ignoredTermAdapter);
                // Items are loaded from the document before the list is cached, so later readers
                // of the key get a populated list without loading again.
                ignoredTermList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredTermsUsedNotDefinedList, ignoredTermList);
            }
        }
        #endregion
        
        #region CreateTermsUsedNotDefinedIgnoredErrorList2Dot0
        
        /// <summary>
        /// Same construction as the older cached method, but nothing is stored in the run data.
        /// Each call reads the document again and returns a new list that belongs to the caller.
        /// </summary>
        public static IgnoredTermList CreateTermsUsedNotDefined2Dot0DocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ)
        {
            #region Document Ignored Error XML Document
            
            XNamespace ignoredErrorNamespace = "Symenex.TermsUsedNotDefined.IgnoredErrors";
            
            var termsUsedNotDefinedIgnoredErrorFactory = new TermsUsedNotDefinedIgnoredTermFactory();
            
            // Uses the same older-format creator and namespace as
            // CreateAndCacheDocumentIgnoredErrorList, so both read the same stored items.
            var filterCreator = new TermsUsedNotDefinedIgnoredErrorXmlDocCreatorBefore3Dot0(ignoredErrorNamespace, "TermsUsedNotDefined");
            #endregion
            
            var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, termsUsedNotDefinedIgnoredErrorFactory, filterCreator);
            var ignoredTermList = new IgnoredTermList(ignoredTermAdapter);
            
            // The list is loaded before it is returned, so the caller receives it ready to use.
            ignoredTermList.LoadIgnoredItems();
            return ignoredTermList;
        }
        #endregion

        #region "CreateAndCacheTermsUsedNotDefinedDocumentIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the terms used not defined
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        public static void CreateAndCacheTermsUsedNotDefinedDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Every CreateAndCache list method below follows this pattern: read the key, build and
            // load the list only when it is missing, store it, then bind the cached instance to
            // the collaborators. The cast throws InvalidCastException if some other type is stored
            // under the key.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsUsedNotDefinedList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                // Newer storage namespace with a ".From3Dot0" suffix, kept apart from the older
                // namespace used by CreateAndCacheDocumentIgnoredErrorList.
                XNamespace ignoredErrorNamespace = "Symenex.TermsUsedNotDefined.IgnoredErrors.From3Dot0";
                
                // FilterTag is written onto the caller's factory, so that factory stays tagged
                // "TermsUsedNotDefined" afterwards. On a cache hit the factory is not touched.
                ignoredErrorFactory.FilterTag = "TermsUsedNotDefined";
                
                // The newer XML creator, paired with the newer namespace above. Changing one
                // without the other would make the list read a different store from the one it
                // writes.
                var filterCreator = new TermsUsedNotDefinedIgnoredErrorXmlDocCreatorFrom3Dot0(ignoredErrorNamespace, "TermsUsedNotDefined");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                // LoadIgnoredItems runs once per run for this key. Every later call reuses the
                // loaded instance.
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredTermsUsedNotDefinedList, ignoredList);
            }
            // Bound on every call, whether or not the list was cached already, so the handler and
            // the remover always share the one cached list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesMappedIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references mapped
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The factory which initializes the ignored error</param>
        /// <param name="handler">The IgnoredTerm handler</param>
        /// <param name="removeInvalidAndMapToLive">The IRemoveInvalidAndMapToLive which contains the ignored terms that are usable.</param>
        public static void CreateAndCacheReferencesMappedIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Ignored section references, keyed by IgnoredReferencesMappedList. Same lazy build as
            // above, with the "ReferencesMapped" tag, namespace and creator.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesMappedList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.ReferencesMapped.IgnoredErrors";
                // The factory tag and the creator's tag argument are the same literal. Both need
                // to change together if the tag ever changes.
                ignoredErrorFactory.FilterTag = "ReferencesMapped";
                
                var filterCreator = new ReferencesMappedIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "ReferencesMapped");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredReferencesMappedList, ignoredList);
            }
            // The handler and the remover are bound to the cached list even when it existed before
            // this call.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesMappedMultipleHitsIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references mapped mulitple hits
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory.</param>
        /// <param name="handler">The term ignore handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheReferencesMappedMultipleHitsIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Ambiguous section references, keyed by IgnoredReferencesMappedMultipleHitsList.
            // Built with the "ReferencesMappedMultipleHits" namespace, tag and creator.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesMappedMultipleHitsList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.ReferencesMappedMultipleHits.IgnoredErrors";
                // As elsewhere, the tag is set only when the list is built, so on a cache hit the
                // factory keeps whatever tag it had.
                ignoredErrorFactory.FilterTag = "ReferencesMappedMultipleHits";
                
                var filterCreator = new ReferencesMappedMultipleHitsIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "ReferencesMappedMultipleHits");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredReferencesMappedMultipleHitsList, ignoredList);
            }
            // Both collaborators receive the same reference, so an item added or deleted through
            // one is visible through the other.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesMappedDocumentIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references mapped document
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory.</param>
        /// <param name="handler">The term ignore handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheReferencesMappedDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // External document references. The run-data key value and the document tag
            // "ReferencesMappedDocument" are separate names, so renaming one does not affect the
            // other.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesMappedDocumentList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.ReferencesMappedDocument.IgnoredErrors";
                // The tag is set on the factory only while building. A second call that passes a
                // different factory leaves that factory's tag unchanged.
                ignoredErrorFactory.FilterTag = "ReferencesMappedDocument";
                
                var filterCreator = new ReferencesMappedDocumentIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "ReferencesMappedDocument");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                // Loaded before storing, so the cached list always has the document's items.
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredReferencesMappedDocumentList, ignoredList);
            }
            // Rebinding the collaborators on every call lets a new handler instance pick up the
            // existing list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }

        /// <summary>
        /// Create and store the ignored list in the cache - for the references mapped key word
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory.</param>
        /// <param name="handler">The term ignore handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheReferencesMappedKeyWordIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Definition references, keyed by IgnoredReferencesMappedKeyWordList and built with
            // the "ReferencesMappedKeyWord" tag, namespace and creator.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesMappedKeyWordList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.ReferencesMappedKeyWord.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "ReferencesMappedKeyWord";
                
                var filterCreator = new ReferencesMappedKeyWordIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "ReferencesMappedKeyWord");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                // Stored under the key only after loading, so a reader never sees an unloaded list
                // from this method.
                dataObjectIQ.SetRunData(IgnoredReferencesMappedKeyWordList, ignoredList);
            }
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesUsedNotMappedIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references used not mapped
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        internal static void CreateAndCacheReferencesUsedNotMappedIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Internal, like the legislation variant below. Builds the ignored list for section
            // references that were not found, keyed by IgnoredReferencesUsedNotMappedList with the
            // "ReferencesUsedNotMapped" tag.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesUsedNotMappedList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.ReferencesUsedNotMapped.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "ReferencesUsedNotMapped";
                
                var filterCreator = new ReferencesUsedNotMappedIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "ReferencesUsedNotMapped");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredReferencesUsedNotMappedList, ignoredList);
            }
            // The same list instance goes to both collaborators.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesToLegislationIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references to legislation
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        internal static void CreateAndCacheReferencesToLegislationIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Ignored legislation references, keyed by IgnoredReferencesToLegislationList and
            // built with the "ReferencesToLegislation" tag.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesToLegislationList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.ReferencesToLegislation.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "ReferencesToLegislation";
                
                var filterCreator = new ReferencesToLegislationIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "ReferencesToLegislation");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredReferencesToLegislationList, ignoredList);
            }
            // Bound on every call, whether or not the list was built now.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheInconsistentNumberingIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq.</param>
        /// <param name="handler">The term ignore handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheInconsistentNumberingDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Ignored inconsistent numbering items. The namespace, the tag and the creator all use
            // "InconsistentNumbering".
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredInconsistentNumberingList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.InconsistentNumbering.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "InconsistentNumbering";
                
                var filterCreator = new InconsistentNumberingIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "InconsistentNumbering");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredInconsistentNumberingList, ignoredList);
            }
            // The handler and the remover share the cached list for numbering.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheTermsDefinedAfterUsedIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the terms defined not after used
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory.</param>
        /// <param name="handler">The term ignore handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheTermsDefinedAfterUsedDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Ignored items for terms used before they are defined, under the
            // "TermsDefinedAfterUsed" tag and namespace.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedAfterUsedList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.TermsDefinedAfterUsed.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "TermsDefinedAfterUsed";
                
                var filterCreator = new TermsDefinedAfterUsedIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "TermsDefinedAfterUsed");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredTermsDefinedAfterUsedList, ignoredList);
            }
            // Both collaborators end up holding the single cached list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheTermsDefinedDuplicatesIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the terms defined duplicates
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory.</param>
        /// <param name="handler">The term ignore handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheTermsDefinedDuplicatesDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Ignored duplicated-definition items, built with the "TermsDefinedDuplicates"
            // namespace, tag and creator.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedDuplicatesList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.TermsDefinedDuplicates.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "TermsDefinedDuplicates";
                
                var filterCreator = new TermsDefinedDuplicatesIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "TermsDefinedDuplicates");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredTermsDefinedDuplicatesList, ignoredList);
            }
            // Bound on every call, so a fresh handler picks up the existing list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheTermsDefinedInconsistentFormattingIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the term defined inconsistent formatting
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        public static void CreateAndCacheTermsDefinedInconsistentFormattingDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)        {
            // Ignored inconsistent-capitalization items, under the
            // "TermsDefinedInconsistentFormatting" tag and namespace.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedInconsistentFormattingList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.TermsDefinedInconsistentFormatting.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "TermsDefinedInconsistentFormatting";
                
                var filterCreator = new TermsDefinedInconsistentFormattingIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "TermsDefinedInconsistentFormatting");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredTermsDefinedInconsistentFormattingList, ignoredList);
            }
            // Shared binding of the cached list to both collaborators.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheDefinedNotUsedIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the terms defined not used
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        public static void CreateAndCacheDefinedNotUsedDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Ignored items for terms defined but never used, keyed by
            // IgnoredTermsDefinedNotUsedList.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedNotUsedList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.TermsDefinedNotUsed.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "TermsDefinedNotUsed";
                
                var filterCreator = new TermsDefinedNotUsedIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "TermsDefinedNotUsed");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredTermsDefinedNotUsedList, ignoredList);
            }
            // The same instance goes to both collaborators.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheTermsDefinedSectionNoOrderIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the terms defined section no order
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        public static void CreateAndCacheTermsDefinedSectionNoOrderDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Ignored out-of-alphabetical-order items, under the "TermsDefinedSectionNoOrder" tag
            // and namespace.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedSectionNoOrderList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.TermsDefinedSectionNoOrder.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "TermsDefinedSectionNoOrder";
                
                var filterCreator = new TermsDefinedSectionNoOrderIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "TermsDefinedSectionNoOrder");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredTermsDefinedSectionNoOrderList, ignoredList);
            }
            // Bound on every call, whether or not the list was built now.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion
        
        #region "CreateAndCacheInconsistentPhrasesList"

        /// <summary>
        /// Create and store the inconsistent phrases results in the cache
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="dispatcher">The dispactcher</param>
        public static void CreateAndCacheInconsistentPhrasesList(DataObjectIQ dataObjectIQ, Dispatcher dispatcher)
        {
            // The first caller in a run creates the inconsistent phrases DataResult, and later
            // callers keep it.
            if (dataObjectIQ.GetRunData(InconsistentPhrasesList) == null)
            {
                var dataResult = new DataResult("InconsistentPhrasesCache", dispatcher);
                // FirstLoad is set to true only on a freshly created result. An existing result
                // keeps whatever FirstLoad value it has.
                dataResult.FirstLoad = true;
                dataObjectIQ.SetRunData(InconsistentPhrasesList, dataResult);
            }
        }
        #endregion

        #region "CreateAndCacheInconsistentPhrasesIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq.</param>
        /// <param name="handler">The term ignore handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheInconsistentPhrasesDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Ignored inconsistent phrases, keyed by IgnoredInconsistentPhrasesList with the
            // "InconsistentPhrases" tag.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredInconsistentPhrasesList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.InconsistentPhrases.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "InconsistentPhrases";
                
                var filterCreator = new InconsistentPhrasesIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "InconsistentPhrases");
                #endregion

                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredInconsistentPhrasesList, ignoredList);
            }
            // Both collaborators share the cached phrases list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion
        

        #region "CreateAndCacheUnPairedPunctuationIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq.</param>
        /// <param name="handler">The term ignore handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheUnPairedPunctuationDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Ignored unpaired punctuation, keyed by IgnoredUnPairedPunctuationList with the
            // "UnPairedPunctuation" tag.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredUnPairedPunctuationList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.UnPairedPunctuation.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "UnPairedPunctuation";
                
                var filterCreator = new UnPairedPunctuationIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "UnPairedPunctuation");
                #endregion

                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredUnPairedPunctuationList, ignoredList);
            }
            // Bound on every call, so later handlers see the existing list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheTermsDefinedButNotCapitalizedIgnoredErrorList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the terms defined but not capitalized
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        public static void CreateAndCacheTermsDefinedButNotCapitalizedDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermIgnoreHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)        {
            // Ignored items for terms defined but not capitalized, keyed by
            // IgnoredTermsDefinedButNotCapitalizedList.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedButNotCapitalizedList);
            if (ignoredList == null)
            {
                #region Document Ignored Error XML Document
                
                XNamespace ignoredErrorNamespace = "Symenex.TermsDefinedButNotCapitalized.IgnoredErrors";
                ignoredErrorFactory.FilterTag = "TermsDefinedButNotCapitalized";
                
                var filterCreator = new TermsDefinedButNotCapitalizedIgnoredErrorXmlDocCreator(ignoredErrorNamespace, "TermsDefinedButNotCapitalized");
                #endregion

                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(IgnoredTermsDefinedButNotCapitalizedList, ignoredList);
            }
            // The same instance goes to both collaborators.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region createAndCacheTermsDefinedAfterUsedReviewedTermList
        /// <summary>
        /// Createa and store the ignored lit in the cache - for the term defined after used reviewed
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored factory which handles the xml creation for the ignored terms</param>
        public static void CreateAndCacheTermsDefinedAfterUsedDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Reviewed lists use their own run-data keys, so the ignored and the reviewed list of
            // one filter are separate instances, each loaded from its own namespace.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedAfterUsedList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                // Reviewed lists share the ignored-list classes but use a ".ReviewedTerms"
                // namespace. For example, "Symenex.TermsDefinedAfterUsed.ReviewedTerms".
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.TermsDefinedAfterUsed.{0}", MarkAsReviewedRootNodeName);
                // The tag is the same as in the ignored variant. Only the namespace and the
                // reviewed-term creator tell the two stores apart.
                ignoredErrorFactory.FilterTag = "TermsDefinedAfterUsed";
                
                var filterCreator = new TermsDefinedAfterUsedReviewedTermXmlDocCreator(ignoredErrorNamespace, "TermsDefinedAfterUsed");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedTermsDefinedAfterUsedList, ignoredList);
            }
            // Here the handler is a TermReviewHandler, but it is bound the same way as the ignore
            // handlers.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region createAndCacheTermsDefinedNotUsedReviewedTermList
        /// <summary>
        /// Createa and store the ignored lit in the cache - for the term defined not used reviewed
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored factory which handles the xml creation for the ignored terms</param>
        public static void CreateAndCacheTermsDefinedNotUsedDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Reviewed list for terms defined but never used, keyed by
            // ReviewedTermsDefinedNotUsedList.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedNotUsedList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                // The namespace is the filter name plus MarkAsReviewedRootNodeName, which gives a
                // different store from the ignored-errors namespace of the same filter.
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.TermsDefinedNotUsed.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "TermsDefinedNotUsed";
                
                var filterCreator = new TermsDefinedNotUsedReviewedTermXmlDocCreator(ignoredErrorNamespace, "TermsDefinedNotUsed");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedTermsDefinedNotUsedList, ignoredList);
            }
            // The review handler and the remover share this reviewed list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region createAndCacheTermsDefinedButNotCapitalizedReviewedTermList
        /// <summary>
        /// Createa and store the ignored lit in the cache - for the term defined but not capitalized reviewed
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored factory which handles the xml creation for the ignored terms</param>
        public static void CreateAndCacheTermsDefinedButNotCapitalizedDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Reviewed list for terms defined but not capitalized.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedButNotCapitalizedList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.TermsDefinedButNotCapitalized.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "TermsDefinedButNotCapitalized";
                
                // Reviewed-term creator for this filter, paired with the reviewed namespace above.
                var filterCreator = new TermsDefinedButNotCapitalizedReviewedTermXmlDocCreator(ignoredErrorNamespace, "TermsDefinedButNotCapitalized");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedTermsDefinedButNotCapitalizedList, ignoredList);
            }
            // Bound on every call, cache hit or not.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region createAndCacheTermsDefinedDuplicatesReviewedTermList
        /// <summary>
        /// Createa and store the ignored lit in the cache - for the term defined duplicates reviewed
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored factory which handles the xml creation for the ignored terms</param>
        public static void CreateAndCacheTermsDefinedDuplicatesDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive) 
        {
            // Reviewed list for duplicated definitions, keyed by
            // ReviewedTermsDefinedDuplicatesList.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedDuplicatesList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.TermsDefinedDuplicates.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "TermsDefinedDuplicates";
                
                var filterCreator = new TermsDefinedDuplicatesReviewedTermXmlDocCreator(ignoredErrorNamespace, "TermsDefinedDuplicates");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedTermsDefinedDuplicatesList, ignoredList);
            }
            // The same instance goes to both collaborators.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region createAndCacheTermsDefinedInconsistentFormattingReviewedTermList
        /// <summary>
        /// Createa and store the ignored lit in the cache - for the term defined inconsistent formatting reviewed
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory which handles the xml creation for the ignored terms</param>
        public static void CreateAndCacheTermsDefinedInconsistentFormattingDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive) 
        {
            // Reviewed list for inconsistent capitalization of defined terms.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedInconsistentFormattingList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.TermsDefinedInconsistentFormatting.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "TermsDefinedInconsistentFormatting";
                
                var filterCreator = new TermsDefinedInconsistentFormattingReviewedTermXmlDocCreator(ignoredErrorNamespace, "TermsDefinedInconsistentFormatting");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedTermsDefinedInconsistentFormattingList, ignoredList);
            }
            // Shared binding of the cached reviewed list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region createAndCacheTermsDefinedSectionNoOrderReviewedTermList
        /// <summary>
        /// Createa and store the ignored lit in the cache - for the term defined section no order reviewed
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory which handles the xml creation for the ignored terms</param>
        public static void CreateAndCacheTermsDefinedSectionNoOrderDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Reviewed list for definitions out of alphabetical order.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedSectionNoOrderList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.TermsDefinedSectionNoOrder.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "TermsDefinedSectionNoOrder";
                
                var filterCreator = new TermsDefinedSectionNoOrderReviewedTermXmlDocCreator(ignoredErrorNamespace, "TermsDefinedSectionNoOrder");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedTermsDefinedSectionNoOrderList, ignoredList);
            }
            // Bound on every call, so a new handler sees the list already loaded.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheTermsUsedNotDefinedReviewedTermList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the term used not defined
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory with the correct tag for the variable to set</param>
        /// <param name="handler">The review handler for the ignored term list should be set.</param>
        public static void CreateAndCacheTermsUsedNotDefinedDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler)
        {
            // Unlike the other reviewed variants, this one takes no IRemoveInvalidAndMapToLive, so
            // only the review handler is bound to the list.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsUsedNotDefinedList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.TermsUsedNotDefined.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "TermsUsedNotDefined";
                // Reviewed-term creator for terms used but not defined, using the same tag literal
                // that the factory receives.
                var filterCreator = new TermsUsedNotDefinedReviewedTermXmlDocCreator(ignoredErrorNamespace, "TermsUsedNotDefined");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                // Set after loading and only when the list is first built, so the cached instance
                // keeps CheckParentTermForMatches switched on. The unpaired punctuation reviewed
                // list is the only other list in this class that sets it.
                ignoredList.CheckParentTermForMatches = true;
                dataObjectIQ.SetRunData(ReviewedTermsUsedNotDefinedList, ignoredList);
            }
            handler.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheInconsistentNumberingReviewedTermList"

        /// <summary>
        /// Create and store the ignored list in the cache
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq.</param>
        /// <param name="handler">The handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheInconsistentNumberingDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive) 
        {
            // Reviewed list for inconsistent numbering, keyed by
            // ReviewedInconsistentNumberingList.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedInconsistentNumberingList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.InconsistentNumbering.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "InconsistentNumbering";
                
                var filterCreator = new InconsistentNumberingReviewedTermXmlDocCreator(ignoredErrorNamespace, "InconsistentNumbering");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedInconsistentNumberingList, ignoredList);
            }
            // The review handler and the remover share the cached list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheInconsistentPhrasesReviewedTermList"

        /// <summary>
        /// Create and store the ignored list in the cache
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq.</param>
        /// <param name="handler">The handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheInconsistentPhrasesDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, InconsistentPhraseReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // This is the only reviewed variant whose handler is an
            // InconsistentPhraseReviewHandler rather than a TermReviewHandler. The list itself is
            // built the same way.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedInconsistentPhrasesList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.InconsistentPhrases.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "InconsistentPhrases";
                
                var filterCreator = new InconsistentPhrasesReviewedTermXmlDocCreator(ignoredErrorNamespace, "InconsistentPhrases");
                #endregion

                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedInconsistentPhrasesList, ignoredList);
            }

            // Bound on every call, whether or not the list was built now.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheUnPairedPunctuationReviewedTermList"

        /// <summary>
        /// Create and store the ignored list in the cache
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq.</param>
        /// <param name="handler">The handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheUnPairedPunctuationDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Reviewed list for unpaired punctuation.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedUnPairedPunctuationList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.UnPairedPunctuation.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "UnPairedPunctuation";
                
                var filterCreator = new UnPairedPunctuationReviewedTermXmlDocCreator(ignoredErrorNamespace, "UnPairedPunctuation");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                // As with the used-but-not-defined reviewed list, parent-term matching is switched
                // on, and only when the list is first built.
                ignoredList.CheckParentTermForMatches = true;
                dataObjectIQ.SetRunData(ReviewedUnPairedPunctuationList, ignoredList);
            }
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesMappedKeyWordReviewedTermList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references mapped key word
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory with the correct tag for the variable to set</param>
        /// <param name="handler">The review handler for the ignored term list should be set.</param>
        public static void CreateAndCacheReferencesMappedKeyWordReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Reviewed list for definition references, keyed by
            // ReviewedReferencesMappedKeyWordList.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesMappedKeyWordList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.ReferencesMappedKeyWord.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "ReferencesMappedKeyWord";
                
                var filterCreator = new ReferencesMappedKeyWordReviewedTermXmlDocCreator(ignoredErrorNamespace, "ReferencesMappedKeyWord");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedReferencesMappedKeyWordList, ignoredList);
            }
            // The same instance goes to both collaborators.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesMappedReviewedTermList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references mapped
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory with the correct tag for the variable to set</param>
        /// <param name="handler">The review handler for the ignored term list should be set.</param>
        public static void CreateAndCacheReferencesMappedReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Reviewed list for section references, keyed by ReviewedReferencesMappedList.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesMappedList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.ReferencesMapped.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "ReferencesMapped";
                
                var filterCreator = new ReferencesMappedReviewedTermXmlDocCreator(ignoredErrorNamespace, "ReferencesMapped");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedReferencesMappedList, ignoredList);
            }
            // Shared binding of the cached list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesMappedDocumentReviewedTermList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references mapped document
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory with the correct tag for the variable to set</param>
        /// <param name="handler">The review handler for the ignored term list should be set.</param>
        public static void CreateAndCacheReferencesMappedDocumentReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Reviewed list for external document references.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesMappedDocumentList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.ReferencesMappedDocument.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "ReferencesMappedDocument";
                
                var filterCreator = new ReferencesMappedDocumentReviewedTermXmlDocCreator(ignoredErrorNamespace, "ReferencesMappedDocument");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedReferencesMappedDocumentList, ignoredList);
            }
            // Bound on every call.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesMappedMultipleHitsReviewedTermList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references mapped mulitple hits
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory.</param>
        /// <param name="handler">The term review handler.</param>
        /// <param name="removeInvalidAndMapToLive">The remove invalid and map to live.</param>
        public static void CreateAndCacheReferencesMappedMultipleHitsReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Reviewed list for ambiguous section references.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesMappedMultipleHitsList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.ReferencesMappedMultipleHits.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "ReferencesMappedMultipleHits";
                
                var filterCreator = new ReferencesMappedMultipleHitsReviewedTermXmlDocCreator(ignoredErrorNamespace, "ReferencesMappedMultipleHits");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedReferencesMappedMultipleHitsList, ignoredList);
            }
            // Both collaborators hold the cached reviewed list.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesUsedNotMappedReviewedTermList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references used not mapped
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory with the correct tag for the variable to set</param>
        /// <param name="handler">The review handler for the ignored term list should be set.</param>
        internal static void CreateAndCacheReferencesUsedNotMappedReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Internal reviewed list for section references that were not found.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesUsedNotMappedList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.ReferencesUsedNotMapped.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "ReferencesUsedNotMapped";
                
                var filterCreator = new ReferencesUsedNotMappedReviewedTermXmlDocCreator(ignoredErrorNamespace, "ReferencesUsedNotMapped");
                #endregion
                
                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedReferencesUsedNotMappedList, ignoredList);
            }
            // The same instance goes to both collaborators.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "CreateAndCacheReferencesToLegislationReviewedTermList"

        /// <summary>
        /// Create and store the ignored list in the cache - for the references to legislation
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <param name="documentIQ">The document iq</param>
        /// <param name="ignoredErrorFactory">The ignored error factory with the correct tag for the variable to set</param>
        /// <param name="handler">The review handler for the ignored term list should be set.</param>
        internal static void CreateAndCacheReferencesToLegislationReviewedTermList(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ, IgnoredTermFactory ignoredErrorFactory, TermReviewHandler handler, IRemoveInvalidAndMapToLive removeInvalidAndMapToLive)
        {
            // Internal reviewed list for legislation references.
            var ignoredList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesToLegislationList);
            if (ignoredList == null)
            {
                #region Document "Mark as Reviewed" Term XML Document
                
                XNamespace ignoredErrorNamespace = (XNamespace)string.Format("Symenex.ReferencesToLegislation.{0}", MarkAsReviewedRootNodeName);
                ignoredErrorFactory.FilterTag = "ReferencesToLegislation";
                
                var filterCreator = new ReferencesToLegislationReviewedTermXmlDocCreator(ignoredErrorNamespace, "ReferencesToLegislation");
                #endregion

                var ignoredTermAdapter = new IgnoredTermListAdapter(documentIQ, ignoredErrorNamespace, ignoredErrorFactory, filterCreator);
                ignoredList = new IgnoredTermList(ignoredTermAdapter);
                ignoredList.LoadIgnoredItems();
                dataObjectIQ.SetRunData(ReviewedReferencesToLegislationList, ignoredList);
            }
            // Bound on every call, whether or not the list was built now.
            handler.IgnoredTermList = ignoredList;
            removeInvalidAndMapToLive.IgnoredTermList = ignoredList;
        }
        #endregion

        #region "GetCachedTermsUsedNotDefinedIgnoredErrorList"

        /// <summary>
        /// Get the cached terms used not defined ignored terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The terms used not defined list</returns>
        internal static IgnoredTermList GetCachedTermsUsedNotDefinedIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Reads the cached list and never creates it, so a CreateAndCache method for this key
            // must have run earlier in the run. A value of another type under the key throws
            // InvalidCastException.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsUsedNotDefinedList);
            if (ignoredTermList == null)
            {
                // The exception text names the missing key, for example
                // "IGNORED_TERMS_USED_NOT_DEFINED_LIST not set in dataObjectIQ".
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredTermsUsedNotDefinedList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedTermsUsedNotDefinedList"

        /// <summary>
        /// Get the cached terms used not defined results
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The terms used not defined list</returns>
        internal static DataResult GetCachedTermsUsedNotDefinedList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheTermsUsedNotDefinedList to have run. Returns the shared
            // DataResult itself, so changes made through it are seen by every other reader of the
            // key.
            var dataResult = (DataResult)dataObjectIQ.GetRunData(TermsUsedNotDefinedList);
            if (dataResult == null)
            {
                // Thrown when the plain result has not been created yet in this run.
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", TermsUsedNotDefinedList));
            }

            return dataResult;
        }


        #endregion

        /// <summary>
        /// Collects the terms filed under the two legislation categories of the by-category result.
        /// Throws through GetCachedTermsUsedNotDefinedByCategory when that result has not been
        /// created.
        /// </summary>
        internal static List<GroupWordsIQ> GetLegislationsList(DataObjectIQ dataObjectIQ)
        {
            var retVal= new List<GroupWordsIQ>();
            var dataResult = GetCachedTermsUsedNotDefinedByCategory(dataObjectIQ);
            // The keys are copied with ToList before the loop, so the loop works on a snapshot of
            // the category nodes.
            var list = dataResult.Results.Keys.ToList();
            foreach (var category in list)
            {
                // Category text is compared exactly with both legislation tags, so a category
                // named in any other casing is not collected.
                if (category.Text==LegislationWithInstancesTag || category.Text==LegislationTag)
                {
                    // The child keys of both categories are appended in result order. A term
                    // present under both categories appears twice.
                    retVal.AddRange(category.Children.Keys);
                }
            }
            return retVal;
        }

        #region "GetCachedTermsUsedNotDefinedByCategory"

        /// <summary>
        /// Get the cached terms used not defined by category results
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The terms used not defined by category list</returns>
        internal static DataResult GetCachedTermsUsedNotDefinedByCategory(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheTermsUsedNotDefinedList, which creates the by-category result
            // together with the plain one.
            var dataResult = (DataResult)dataObjectIQ.GetRunData(TermsUsedNotDefinedByCategory);
            if (dataResult == null)
            {
                // The message names TermsUsedNotDefinedByCategory as the missing key.
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", TermsUsedNotDefinedByCategory));
            }

            return dataResult;
        }


        #endregion

        #region "GetCachedDefinedNotUsedIgnoredErrorList"

        /// <summary>
        /// Get the cached defined not used ignored terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined not used list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedNotUsedIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheDefinedNotUsedDocumentIgnoredErrorList to have run first in the
            // run.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedNotUsedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredTermsDefinedNotUsedList));
            }
            
            return ignoredTermList;
        }
        #endregion

        #region "GetCachedDefinedAfterUsedIgnoredErrorList"

        /// <summary>
        /// Get the cached terms defined after used ignored terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined after used list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedAfterUsedIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheTermsDefinedAfterUsedDocumentIgnoredErrorList to have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedAfterUsedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredTermsDefinedAfterUsedList));
            }

            return ignoredTermList;
        }


        #endregion

        #region "GetCachedDefinedDuplicatesIgnoredErrorList"

        /// <summary>
        /// Get the cached terms defined duplicates ignored terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined duplicates list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedDuplicatesIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheTermsDefinedDuplicatesDocumentIgnoredErrorList to have run
            // first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedDuplicatesList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredTermsDefinedDuplicatesList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedDefinedInconsistentFormattingIgnoredErrorList"

        /// <summary>
        /// Get the cached terms defined inconsistent formatting ignored terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined inconsistent formatting list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedInconsistentFormattingIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheTermsDefinedInconsistentFormattingDocumentIgnoredErrorList to
            // have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedInconsistentFormattingList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredTermsDefinedInconsistentFormattingList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedDefinedSectionNoOrderIgnoredErrorList"

        /// <summary>
        /// Get the cached terms defined section no order ignored terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined section not order list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedSectionNoOrderIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheTermsDefinedSectionNoOrderDocumentIgnoredErrorList to have run
            // first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedSectionNoOrderList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredTermsDefinedSectionNoOrderList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedInconsistentNumberingIgnoredErrorList"

        /// <summary>
        /// Get the cached Inconsistent Numbering ignored list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The inconsistent numbering list</returns>
        internal static IgnoredTermList GetCachedInconsistentNumberingIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheInconsistentNumberingDocumentIgnoredErrorList to have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredInconsistentNumberingList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredInconsistentNumberingList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedReferencesMappedKeyWordIgnoredErrorList"

        /// <summary>
        /// Get the cached References Mapped Key Word ignored list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references mapped key word list</returns>
        internal static IgnoredTermList GetCachedReferencesMappedKeyWordIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheReferencesMappedKeyWordIgnoredErrorList to have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesMappedKeyWordList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredReferencesMappedKeyWordList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedReferencesMappedDocumentIgnoredErrorList"

        /// <summary>
        /// Get the cached References Mapped Document ignored list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references mapped document list</returns>
        internal static IgnoredTermList GetCachedReferencesMappedDocumentIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheReferencesMappedDocumentIgnoredErrorList to have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesMappedDocumentList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredReferencesMappedDocumentList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedReferencesMappedMultipleHitsIgnoredErrorList"

        /// <summary>
        /// Get the cached References Mapped Multiple Hits ignored list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references mapped multiple hits list</returns>
        internal static IgnoredTermList GetCachedReferencesMappedMultipleHitsIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheReferencesMappedMultipleHitsIgnoredErrorList to have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesMappedMultipleHitsList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredReferencesMappedMultipleHitsList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedReferencesMappedIgnoredErrorList"

        /// <summary>
        /// Get the cached References Mapped ignored list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references mapped list</returns>
        internal static IgnoredTermList GetCachedReferencesMappedIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheReferencesMappedIgnoredErrorList to have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesMappedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredReferencesMappedList));
            }

            return ignoredTermList;
        }


        #endregion

        #region "GetCachedReferencesUsedNotMappedIgnoredErrorList"

        /// <summary>
        /// Get the cached References Used Not Mapped ignored list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references used not mapped list</returns>
        internal static IgnoredTermList GetCachedReferencesUsedNotMappedIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheReferencesUsedNotMappedIgnoredErrorList to have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesUsedNotMappedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredReferencesUsedNotMappedList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedReferencesToLegislationIgnoredErrorList"

        /// <summary>
        /// Get the cached References To Legislation ignored list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references to legislation list</returns>
        internal static IgnoredTermList GetCachedReferencesToLegislationIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheReferencesToLegislationIgnoredErrorList to have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredReferencesToLegislationList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredReferencesToLegislationList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedInconsistentPhrasesList"

        /// <summary>
        /// Get the cached inconsistent phrases results
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The inconsistent phrases list</returns>
        internal static DataResult GetCachedInconsistentPhrasesList(DataObjectIQ dataObjectIQ)
        {
            // Reads the phrases DataResult created by CreateAndCacheInconsistentPhrasesList, and
            // throws if that has not run.
            var dataResult = (DataResult)dataObjectIQ.GetRunData(InconsistentPhrasesList);
            if (dataResult == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", InconsistentPhrasesList));
            }

            return dataResult;
        }


        #endregion

        #region "GetCachedInconsistentPhrasesIgnoredErrorList"

        /// <summary>
        /// Get the cached inconsistent phrases ignored list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The inconsistent phrases list</returns>
        internal static IgnoredTermList GetCachedInconsistentPhrasesIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheInconsistentPhrasesDocumentIgnoredErrorList to have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredInconsistentPhrasesList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredInconsistentPhrasesList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedUnPairedPunctuationIgnoredErrorList"

        /// <summary>
        /// Get the cached UnPaired Punctuation ignored list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The UnPaired Punctuation list</returns>
        internal static IgnoredTermList GetCachedUnPairedPunctuationIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheUnPairedPunctuationDocumentIgnoredErrorList to have run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredUnPairedPunctuationList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredUnPairedPunctuationList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedTermsDefinedButNotCapitalizedIgnoredErrorList"

        /// <summary>
        /// Get the cached terms defined but not capitalized ignored terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined but not capitalized list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedButNotCapitalizedIgnoredErrorList(DataObjectIQ dataObjectIQ)
        {
            // Needs CreateAndCacheTermsDefinedButNotCapitalizedDocumentIgnoredErrorList to have
            // run first.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(IgnoredTermsDefinedButNotCapitalizedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", IgnoredTermsDefinedButNotCapitalizedList));
            }

            return ignoredTermList;
        }


        #endregion

        #region "GetCachedTermsUsedNotDefinedReviewedTermList"

        /// <summary>
        /// Get the cached used not defined review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The used not defined list</returns>
        internal static IgnoredTermList GetCachedTermsUsedNotDefinedReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheTermsUsedNotDefinedDocumentReviewedTermList. That cached instance has
            // CheckParentTermForMatches switched on.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsUsedNotDefinedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedTermsUsedNotDefinedList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedTermsDefinedAfterUsedReviewedTermList"

        /// <summary>
        /// Get the cached defined after used review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined after used list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedAfterUsedReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheTermsDefinedAfterUsedDocumentReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedAfterUsedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedTermsDefinedAfterUsedList));
            }

            return ignoredTermList;
        }


        #endregion

        #region "GetCachedTermsDefinedNotUsedReviewedTermList"

        /// <summary>
        /// Get the cached defined not used review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined not used list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedNotUsedReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheTermsDefinedNotUsedDocumentReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedNotUsedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedTermsDefinedNotUsedList));
            }

            return ignoredTermList;
        }


        #endregion
        
        #region "GetCachedTermsDefinedButNotCapitalizedReviewedTermList"

        /// <summary>
        /// Get the cached defined but not capitalized review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined but not capitalized list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedButNotCapitalizedReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheTermsDefinedButNotCapitalizedDocumentReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedButNotCapitalizedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedTermsDefinedButNotCapitalizedList));
            }

            return ignoredTermList;
        }


        #endregion

        #region "GetCachedTermsDefinedDuplicatesReviewedTermList"

        /// <summary>
        /// Get the cached defined duplicates review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined duplicates list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedDuplicatesReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheTermsDefinedDuplicatesDocumentReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedDuplicatesList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedTermsDefinedDuplicatesList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedTermsDefinedInconsistentFormattingReviewedTermList"

        /// <summary>
        /// Get the cached defined inconsistent formatting review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined inconsistent formatting list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedInconsistentFormattingReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheTermsDefinedInconsistentFormattingDocumentReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedInconsistentFormattingList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedTermsDefinedInconsistentFormattingList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedTermsDefinedSectionNoOrderReviewedTermList"

        /// <summary>
        /// Get the cached defined section not order
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The defined section not order list</returns>
        internal static IgnoredTermList GetCachedTermsDefinedSectionNoOrderReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheTermsDefinedSectionNoOrderDocumentReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedTermsDefinedSectionNoOrderList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedTermsDefinedSectionNoOrderList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedInconsistentNumberingReviewedTermList"

        /// <summary>
        /// Get the cached inconsistent numbering review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The inconsistent numbering list</returns>
        internal static IgnoredTermList GetCachedInconsistentNumberingReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheInconsistentNumberingDocumentReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedInconsistentNumberingList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedInconsistentNumberingList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedInconsistentPhrasesReviewedTermList"

        /// <summary>
        /// Get the cached inconsistent phrases review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The inconsistent phrases list</returns>
        internal static IgnoredTermList GetCachedInconsistentPhrasesReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheInconsistentPhrasesDocumentReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedInconsistentPhrasesList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedInconsistentPhrasesList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedUnPairedPunctuationReviewedTermList"

        /// <summary>
        /// Get the cached un paired punctuation review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The un paired punctuation list</returns>
        internal static IgnoredTermList GetCachedUnPairedPunctuationReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheUnPairedPunctuationDocumentReviewedTermList, which has parent-term
            // matching switched on.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedUnPairedPunctuationList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedUnPairedPunctuationList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedReferencesMappedKeyWordReviewedTermList"

        /// <summary>
        /// Get the cached References Mapped Key Word review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references mapped key word list</returns>
        internal static IgnoredTermList GetCachedReferencesMappedKeyWordReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheReferencesMappedKeyWordReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesMappedKeyWordList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedReferencesMappedKeyWordList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedReferencesMappedReviewedTermList"

        /// <summary>
        /// Get the cached References Mapped review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references mapped list</returns>
        internal static IgnoredTermList GetCachedReferencesMappedReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by CreateAndCacheReferencesMappedReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesMappedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedReferencesMappedList));
            }

            return ignoredTermList;
        }


        #endregion

        #region "GetCachedReferencesMappedDocumentReviewedTermList"

        /// <summary>
        /// Get the cached References Mapped Document review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references mapped document list</returns>
        internal static IgnoredTermList GetCachedReferencesMappedDocumentReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheReferencesMappedDocumentReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesMappedDocumentList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedReferencesMappedDocumentList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedReferencesMappedMultipleHitsReviewedTermList"

        /// <summary>
        /// Get the cached References Mapped Multiple Hits review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references mapped multiple hits list</returns>
        internal static IgnoredTermList GetCachedReferencesMappedMultipleHitsReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheReferencesMappedMultipleHitsReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesMappedMultipleHitsList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedReferencesMappedMultipleHitsList));
            }

            return ignoredTermList;
        }
        #endregion

        #region "GetCachedReferencesUsedNotMappedReviewedTermList"

        /// <summary>
        /// Get the cached References Used Not Mapped review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references used not mapped list</returns>
        internal static IgnoredTermList GetCachedReferencesUsedNotMappedReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheReferencesUsedNotMappedReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesUsedNotMappedList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedReferencesUsedNotMappedList));
            }

            return ignoredTermList;
        }


        #endregion

        #region "GetCachedReferencesToLegislationReviewedTermList"

        /// <summary>
        /// Get the cached References To Legislation review terms list
        /// </summary>
        /// <param name="dataObjectIQ">The data object iq</param>
        /// <returns>The references to legislation list</returns>
        internal static IgnoredTermList GetCachedReferencesToLegislationReviewedTermList(DataObjectIQ dataObjectIQ)
        {
            // Reads the reviewed list built by
            // CreateAndCacheReferencesToLegislationReviewedTermList.
            var ignoredTermList = (IgnoredTermList)dataObjectIQ.GetRunData(ReviewedReferencesToLegislationList);
            if (ignoredTermList == null)
            {
                throw new ArgumentNullException(string.Format("{0} not set in dataObjectIQ", ReviewedReferencesToLegislationList));
            }

            return ignoredTermList;
        }
        #endregion

        /// <summary>
        /// Gets the serialized positioned paragraph id.
        /// </summary>
        /// <param name="termToIgnore">The term to ignore.</param>
        /// <param name="instances">The usedInstances.</param>
        /// <returns>The serialized positions</returns>
        public static string GetSerializedPositionedParagraphId(GroupWordsIQ termToIgnore, IEnumerable<GroupWordsIQ> instances)
        {
            // The instances are copied into a new list before sorting, so the caller's sequence is
            // never reordered.
            List<GroupWordsIQ> instancesSortedList = new List<GroupWordsIQ>();
            instancesSortedList.AddRange(instances);
            // Sorted by the document's group-position comparison, so the serialized result depends
            // on document order rather than on the order of the input.
            instancesSortedList.Sort(DocumentIQ.GetComparisonGroupPosition());
            // The sorted instances and the term are turned into one serialized string by
            // ParagraphIdIQ.
            return ParagraphIdIQ.GetParagraphIdIQPositionedSerialized(instancesSortedList, termToIgnore);
        }

        /// <summary>
        /// Gets the ignored terms.
        /// </summary>
        /// <param name="ignoredTermList">The ignored term list.</param>
        /// <returns>A list of groupwords that were ignored previously</returns>
        public static List<GroupWordsIQ> GetIgnoredTerms(IgnoredTermList ignoredTermList)
        {
            // Builds a new list. Items with no live GroupWordsIQ are left out, so the result can
            // be shorter than IgnoredItems.
            List<GroupWordsIQ> ignoredGroupWords =
                new List<GroupWordsIQ>();
            foreach (IgnoredItem ignoredItem in ignoredTermList.IgnoredItems)
            {
                if (ignoredItem.GroupWordsIQ != null)
                {
                    // The GroupWordsIQ references themselves are added, not copies.
                    ignoredGroupWords.Add(ignoredItem.GroupWordsIQ);
                }
            }
            return ignoredGroupWords;
        }

        /// <summary>
        /// Removes the characters that are not valid in XML.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>A clean string</returns>
        public static string RemoveInvalidXmlChars(string text)
        {
            var validXmlChars = text.Where(ch => XmlConvert.IsXmlChar(ch)).ToArray();

            return new string(validXmlChars);
        }

        /// <summary>
        /// Asks the document to refresh the paragraphs holding the term's instances. Ids come from
        /// the term's children, or grandchildren where a child has no word. Only when there are
        /// none does the term's own first-word paragraph id go out. With processLinkedParagraphs
        /// set, those paragraphs are also restarted first.
        /// </summary>
        internal static void RefreshView(GroupWordsIQ groupWordsIQ, bool processLinkedParagraphs = false)
        {
            //Use a dictionary to store the location of the paragraph ids (we want only the first one only per paragraph)
            Dictionary<string, ParagraphIQ> paragraphs = GetParagraphIdsOfChildren(groupWordsIQ);

            // Restart the linked paragraphs as well when requested.
            if (processLinkedParagraphs)
            {
                // A term with no word or no position has no paragraph of its own, so only the
                // children's paragraphs are restarted.
                if (groupWordsIQ.FirstWord != null && groupWordsIQ.FirstWord.Position != null)
                {
                    groupWordsIQ.FirstWord.Sentence.Paragraph.RaiseRestarted();
                }
                // Restarts one paragraph per distinct id found among the children.
                foreach (var paragraph in paragraphs.Values)
                {
                    paragraph.RaiseRestarted();
                }
            }

            //No paragraph found among the children, send the paragraph of the term itself
            if (paragraphs.Count == 0)
            {
                // With no children paragraphs and no positioned first word, nothing is sent at
                // all.
                if (groupWordsIQ.FirstWord != null && groupWordsIQ.FirstWord.Position != null)
                {
                    // A single-id list built from the first word's position id, sent through that
                    // word's own document.
                    List<string> paragraphIds = new List<string>();
                    paragraphIds.Add(groupWordsIQ.FirstWord.Position.Id);
                    // The request type is idoNewInstancesInParagraphs on idoRelationships. The
                    // empty string and null arguments are passed unchanged.
                    IQEventArgs e = new IQEventArgs("", eDocumentObject.idoRelationships, eDocumentOperation.idoNewInstancesInParagraphs, null, paragraphIds );
                    groupWordsIQ.FirstWord.Sentence.Paragraph.Document.InformationRequest(e);
                }
            }
            else
            {
                //Send the found paragraphs through the document of the first child that has a word
                using (IQEventArgs e = new IQEventArgs("", eDocumentObject.idoRelationships, eDocumentOperation.idoNewInstancesInParagraphs, null, paragraphs.Keys.ToList()))
                {
                    // Every id is already in the request, so one dispatch is enough. The loop only
                    // looks for a child or grandchild whose word leads to a document.
                    foreach (KeyValuePair<GroupWordsIQ, GroupWordsIQ> keyValuePair in groupWordsIQ.Children)
                    {
                        if (keyValuePair.Key.FirstWord != null)
                        {
                            keyValuePair.Key.FirstWord.Sentence.Paragraph.Document.InformationRequest(e);
                            // Returning right after the first dispatch keeps the request from
                            // being sent twice.
                            return;
                        }
                        else
                        {
                            // For a child with no word, its own children are searched one level
                            // further down. The search goes no deeper.
                            foreach (KeyValuePair<GroupWordsIQ, GroupWordsIQ> kvp in keyValuePair.Key.Children)
                            {
                                if (kvp.Key.FirstWord != null)
                                {
                                    kvp.Key.FirstWord.Sentence.Paragraph.Document.InformationRequest(e);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        #region NEW Private Methods

        /// <summary>
        /// Maps paragraph position id to ParagraphIQ for each child's first word, or for each
        /// grandchild's first word when the child has none. When two instances share an id, the
        /// first one found is kept.
        /// </summary>
        private static Dictionary<string, ParagraphIQ> GetParagraphIdsOfChildren(GroupWordsIQ groupWordsIQ)
        {
            Dictionary<string, ParagraphIQ> paragraphs = new Dictionary<string, ParagraphIQ>();

            //Get the first paragraph for each child
            foreach (KeyValuePair<GroupWordsIQ, GroupWordsIQ> keyValuePair in groupWordsIQ.Children)
            {
                if (keyValuePair.Key.FirstWord != null)
                {
                    // ContainsKey guards the Add, because Dictionary.Add throws on a duplicate
                    // key.
                    if (!paragraphs.ContainsKey(keyValuePair.Key.FirstWord.Position.Id))
                    {
                        paragraphs.Add(keyValuePair.Key.FirstWord.Position.Id, keyValuePair.Key.FirstWord.Sentence.Paragraph);
                    }
                }
                else
                {
                    // Grandchildren are checked only for children without a first word.
                    // Grandchildren of children that have a word are never added.
                    foreach (KeyValuePair<GroupWordsIQ, GroupWordsIQ> kvp in keyValuePair.Key.Children)
                    {
                        if (kvp.Key.FirstWord != null)
                        {
                            if (!paragraphs.ContainsKey(kvp.Key.FirstWord.Position.Id))
                            {
                                paragraphs.Add(kvp.Key.FirstWord.Position.Id, kvp.Key.FirstWord.Sentence.Paragraph);
                            }
                        }
                    }
                }
            }
            
            return paragraphs;
        }

        #endregion

        #region RemoveIgnoredItemsForCurrentUser

        /// <summary>
        /// termsByCategory always comes back as a new, possibly empty, list. When the user's
        /// Ignored side filters exist, matching terms are moved out of termsUsedNotDefined into
        /// buckets named after the groups in doFilterGroup.
        /// </summary>
        internal static void RemoveIgnoredItemsForCurrentUser(string rootFunction, List<Tuple<string, bool, bool>> doFilterGroup, List<GroupWordsIQ> termsUsedNotDefined, out SortedList<string, List<GroupWordsIQ>> termsByCategory, DataObjectIQ dataObjectIQ)
        {
            termsByCategory = new SortedList<string, List<GroupWordsIQ>>();

            #region Do dinamic ignored error list found in SideFiltersRun

            //Remove ignored items for current user
            if (dataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.Ignored) && dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored] != null)
            {
                // Starts at level 0, and isClearedGroupWords is true, so each filtered term is
                // removed from the input list as well as being placed in its bucket.
                ApplySidedFiltersDynamic(rootFunction, 0, doFilterGroup, termsUsedNotDefined, termsByCategory,
                    dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored],
                    dataObjectIQ.SideFiltersRunRegexes, false, true);
            }
            #endregion Do dinamic ignored error list found in SideFiltersRun
        }

        #endregion RemoveIgnoredItemsForCurrentUser
        #region HELPER Filtering - Moved from DynamicUsedButNotDefined


        /// <summary>
        /// True only when a file named DisableDocumentIgnore.txt exists next to the executing
        /// assembly. Its content is never read.
        /// </summary>
        public static bool DisableDocumentIgnoreFileExists()
        {
            // CodeBase is a file URI, so it goes through Uri.LocalPath to become a local path
            // before the directory is taken. The file name is appended with a backslash separator.
            string stringPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) + "\\DisableDocumentIgnore.txt";
            return File.Exists(stringPath);
        }

        /// <summary>
        /// For each term, tries the groups of doFilterGroup in order, and the first group whose
        /// triggers match stops the search for that term. The ProcessHelpers.Abort checks let a
        /// running pass stop between terms and groups, leaving the lists partly processed.
        /// </summary>
        internal static void ApplySidedFiltersDynamic(string rootFunction, int level, List<Tuple<string, bool, bool>> doFilterGroup, List<GroupWordsIQ> groupWords, SortedList<string, List<GroupWordsIQ>> groupWordsSided, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryTriggers, Dictionary<string, string> sideFiltersRegexes, bool boolCheckForPosibleCombinations, bool isClearedGroupWords)
        {

            if (ProcessHelpers.Abort)
            {
                return;

            }
            // The level passed down is one deeper, and StringTag uses it only in its log entries.
            int levelInner = level + 1;
            // Walks backwards, so removing or splitting the term at index does not shift terms
            // that are still waiting to be visited.
            for (int index = groupWords.Count - 1; index >= 0; index--)
            {
                if (ProcessHelpers.Abort)
                {
                    return;

                }
                // Read again after any split, because the term at index can be replaced below.
                GroupWordsIQ groupWordsIQ = groupWords[index];
                string groupWordsIQText = groupWordsIQ.Text;

                for (int groupIndex = 0; groupIndex < doFilterGroup.Count; groupIndex++)
                {
                    if (ProcessHelpers.Abort)
                    {
                        return;

                    }
                    // Tuple layout as built by GetDynamicGroup: group name, keyword-combination
                    // flag, and split-by-commas flag.
                    string stringGroupName = doFilterGroup[groupIndex].Item1;
                    bool checkForPosibleCombinationsKeyWordsOnly = doFilterGroup[groupIndex].Item2;
                    // The second tuple flag is passed in the slot StringTag reads as
                    // boolCheckForPosibleCombinations, and this comma flag in the slot it reads as
                    // checkForPosibleCombinationsKeyWordsOnly.
                    bool boolSplitWordsInGivenGroupByCommas = doFilterGroup[groupIndex].Item3;


                    //STEP 1 - Split By commas if required by this group
                    if (boolSplitWordsInGivenGroupByCommas)
                    {
                        // The term is replaced by its comma-separated pieces. For example, the
                        // term at index 5 splitting into three pieces puts them at 5, 6 and 7.
                        List<GroupWordsIQ> listTermsByCommas = GetTermsSplitByCommas(groupWordsIQ);
                        // The original term is disposed once its pieces exist. From here on the
                        // pieces stand for it in the list.
                        groupWordsIQ.Dispose();
                        groupWords.RemoveAt(index);
                        groupWords.InsertRange(index, listTermsByCommas);
                        // Continuing the example, index moves to 7, the last piece. The outer loop
                        // then reaches 6 and 5, so every piece is filtered.
                        index = index + (listTermsByCommas.Count - 1);
                        // The current term becomes that last piece, and its text is refreshed
                        // below so the triggers test the piece rather than the original.
                        groupWordsIQ = groupWords[index];
                        groupWordsIQText = groupWordsIQ.Text;

                    }
                    //STEP 2 - Ignored and KeyWords - Do the normal trigger string searches etc..                    
                    if (dictionaryTriggers.ContainsKey(stringGroupName))
                    {
                        // Trigger collections for this group name, keyed by collection type
                        // (StringTriggers or KeyValuePairTriggers).
                        Dictionary<eSideFilterTriggersCollectionType, object> enumeratorTriggerByTag = dictionaryTriggers[stringGroupName];
                        // StringTag may file the term under this group and remove it from
                        // groupWords. Its two string arguments name this method for logging.
                        if (StringTag(rootFunction, levelInner, groupWords, groupWordsSided, sideFiltersRegexes, checkForPosibleCombinationsKeyWordsOnly, boolSplitWordsInGivenGroupByCommas, enumeratorTriggerByTag, groupWordsIQText, groupWordsIQ, stringGroupName, index, isClearedGroupWords, "ApplySidedFiltersDynamic", "ApplySidedFiltersDynamic"))
                        {
                            // A true result means the term matched this group. The later groups
                            // are not tried for it, even if StringTag chose not to file it.
                            break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Splits a term on comma word tokens through a one-entry exclusion table. For example
        /// words [A][,][B C] give pieces [A] and [B C], and the commas themselves are dropped.
        /// </summary>
        private static List<GroupWordsIQ> GetTermsSplitByCommas(GroupWordsIQ term)
        {

            List<GroupWordsIQ> listTermsByCommas = new List<GroupWordsIQ>();

            Hashtable hashtableExclusionsByCommas = new Hashtable();
            string stringSplit = ",";
            hashtableExclusionsByCommas.Add(stringSplit, stringSplit);

            IEnumerable<GroupWordsIQ> listTermsWithoutCommas = SplitWordsByExclusionWords(term, hashtableExclusionsByCommas);
            listTermsByCommas.AddRange(listTermsWithoutCommas);

            return listTermsByCommas;

        }

        /// <summary>
        /// Decides whether a term matches any trigger of one group. When it matches and passes the
        /// legislation check, the term (possibly extended or split) is added to
        /// groupWordsSided[stringTag] and logged, and removed from groupWords when
        /// isClearedGroupWords is set. Returns true on a match even when the legislation check
        /// stops the term being filed.
        /// </summary>
        private static bool StringTag(string rootFunction, int level, List<GroupWordsIQ> groupWords, SortedList<string, List<GroupWordsIQ>> groupWordsSided, Dictionary<string, string> sideFiltersRegexes, bool boolCheckForPosibleCombinations, bool checkForPosibleCombinationsKeyWordsOnly, Dictionary<eSideFilterTriggersCollectionType, object> enumeratorTriggerByTag, string stringGroupWord, GroupWordsIQ groupWord, string stringTag, int indexWordsToAnalize, bool isClearedGroupWords, string filter, string callingFunction)
        {
            if (ProcessHelpers.Abort)
            {
                return false;

            }
            // Becomes true after the first trigger collection that matches. The remaining
            // collections are then skipped.
            bool boolIsFiltered = false;

            // The trigger collections are visited in the dictionary's own order.
            foreach (KeyValuePair<eSideFilterTriggersCollectionType, object> d in enumeratorTriggerByTag)
            {
                if (ProcessHelpers.Abort)
                {
                    return false;

                }
                KeyValuePair<eSideFilterTriggersCollectionType, object> current = d;
                switch (current.Key)
                {
                    // Each string trigger is a string[] laid out as: [0] text, [1] word count for
                    // the compared windows, [2] first scope, [3] first regex key, [4] second
                    // scope, [5] second regex key, [6] condition for the second regex.
                    case eSideFilterTriggersCollectionType.StringTriggers:
                        KeyValuePair<eSideFilterTriggersCollectionType, object> originalObject = d;
                        // The as-cast gives null if this entry holds another type.
                        List<string[]> listTriggers = originalObject.Value as List<string[]>;
                        bool boolIsFilteredByString = false;
                        // Triggers are tried in list order. The first one that filters the term
                        // ends the loop.
                        for (int triggerIndex = 0; triggerIndex < listTriggers.Count; triggerIndex++)
                        {
                            string[] triggerElements = listTriggers[triggerIndex];

                            const int triggerStringIndex = 0;
                            string triggerText = triggerElements[triggerStringIndex];

                            // A cheap substring test first. Only terms containing the trigger text
                            // go through the word-window comparison.
                            if (stringGroupWord.Contains(triggerText))
                            {
                                bool triggerFound = false;
                                int startIndex = 0;
                                int endIndex = 0;
                                // The window size comes from the trigger. A trigger with [1] = "2"
                                // compares every two-word window of the term.
                                int indexTriggerCombination = Convert.ToInt32(listTriggers[triggerIndex][1]);
                                // Each window entry holds its text, its start word index and its
                                // end word index.
                                List<string[]> listTextForCompare = GetTextForCompare(groupWord, indexTriggerCombination);
                                for (int i = 0; i < listTextForCompare.Count; i++)
                                {
                                    string stringTextForCompare = listTextForCompare[i][0];

                                    // The window text must equal the trigger exactly (ordinal).
                                    // The first equal window supplies the start and end indexes
                                    // used for the regex text.
                                    if (string.CompareOrdinal(stringTextForCompare, triggerText) == 0)
                                    {
                                        triggerFound = true;
                                        startIndex = Convert.ToInt32(listTextForCompare[i][1]);
                                        endIndex = Convert.ToInt32(listTextForCompare[i][2]);
                                        break;
                                    }
                                }
                                // When only the substring test passed and no window equals the
                                // trigger, the trigger is skipped.
                                if (triggerFound)
                                {
                                    eSideFilterRegexProcessingScope parsedScope;
                                    // If [2] is not a scope name, the trigger filters the term
                                    // outright with no regex check (the else branch below).
                                    if (Enum.TryParse(listTriggers[triggerIndex][2], out parsedScope))
                                    {
                                        #region CHECK IF FIRST INDEX
                                        // The text for the regex depends on the scope, for example
                                        // starting at the window's first word or at its last word.
                                        string textToUse = GetTextForProcessing(groupWord, startIndex, endIndex, parsedScope);
                                        // [3] must be a key in sideFiltersRegexes. A missing key
                                        // throws KeyNotFoundException.
                                        string pattern = sideFiltersRegexes[listTriggers[triggerIndex][3]];
                                        // An empty pattern counts as no match for the first check.
                                        if (!string.IsNullOrEmpty(pattern))
                                        {
                                            // Regex.Match finds a match anywhere in the text
                                            // unless the pattern anchors it.
                                            Match match = Regex.Match(textToUse, pattern);
                                            if (match.Success)
                                            {
                                                boolIsFilteredByString = true;
                                            }
                                            else
                                            {
                                                boolIsFilteredByString = false;
                                            }
                                        }
                                        else
                                        {
                                            boolIsFilteredByString = false;
                                        }
                                        #endregion
                                        #region SECOND REGEX CHECKING FOR MIDDLE ANDS
                                        eSideFilterRegexProcessingScope parsedScopeSecondRegex;
                                        // The second check runs only when [4] names a valid scope.
                                        if (Enum.TryParse(listTriggers[triggerIndex][4], out parsedScopeSecondRegex))
                                        {
                                            eSideFilterRegexesCondition condition2;
                                            // An empty [6] means If_Matches. Otherwise TryParse
                                            // sets the condition, and an unparsable value leaves
                                            // the enum's default.
                                            if (string.IsNullOrEmpty(listTriggers[triggerIndex][6]))
                                            {
                                                condition2 = eSideFilterRegexesCondition.If_Matches;
                                            }
                                            else
                                            {
                                                Enum.TryParse(listTriggers[triggerIndex][6], out condition2);
                                            }
                                            // The second regex runs in two cases: If_Matches when
                                            // the first check failed, giving it a second chance,
                                            // and If_Does_Not_Match when the first check
                                            // succeeded. Its outcome replaces the first.
                                            if ((condition2 == eSideFilterRegexesCondition.If_Does_Not_Match && boolIsFilteredByString != false) || (condition2 == eSideFilterRegexesCondition.If_Matches && !boolIsFilteredByString))
                                            {
                                                // Same window indexes as the first check, but the
                                                // text is taken with the second scope.
                                                textToUse = GetTextForProcessing(groupWord, startIndex, endIndex, parsedScopeSecondRegex);
                                                pattern = sideFiltersRegexes[listTriggers[triggerIndex][5]];
                                                if (!string.IsNullOrEmpty(pattern))
                                                {
                                                    Match match2 = Regex.Match(textToUse, pattern);
                                                    if (match2.Success)
                                                    {
                                                        boolIsFilteredByString = true;
                                                    }
                                                    else
                                                    {
                                                        boolIsFilteredByString = false;
                                                    }
                                                }
                                            }
                                        }
                                        #endregion
                                        // A trigger that filters the term ends the trigger loop,
                                        // and later triggers are not tried.
                                        if (boolIsFilteredByString)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // This is the unparsable-scope case: the exact window
                                        // match alone filters the term.
                                        boolIsFilteredByString = true;
                                        break;
                                    }

                                }
                            }
                        }

                        // The string-trigger result is copied into the shared flag, which the
                        // block after the switch acts on.
                        if (boolIsFilteredByString)
                        {
                            boolIsFiltered = true;
                        }
                        break;
                    // Key-value triggers map trigger text to a string[] that uses the same layout
                    // as string triggers from index 2 on.
                    case eSideFilterTriggersCollectionType.KeyValuePairTriggers:
                        // The as-cast gives null if this entry holds something other than a
                        // Hashtable.
                        Hashtable hashtableTriggers = d.Value as Hashtable;
                        int indexStart = 0;
                        int indexEnd = 0;
                        bool boolIsFilteredByHashtable = false;
                        string[] stringRegexTriggers = null;
                        // In this mode the whole term is checked through
                        // AllWordsMatchesSomeTrigger. No regexes run and no window indexes are
                        // set.
                        if (checkForPosibleCombinationsKeyWordsOnly)
                        {

                            //BLOCK FOUND - WE CHECK FOR THE ENTIRE GROUPWORD - NOT THE REST OF BLOCK
                            //THESE PHRASES WILL ONLY EVER BE 1 WORD ANYWAY OR PARENTS WITH 1 WORD CHILDREN
                            boolIsFilteredByHashtable =
                                AllWordsMatchesSomeTrigger(groupWord, hashtableTriggers, stringTag);

                        }
                        else
                        {

                            // Window sizes run from the full word count down to 1, so the longest
                            // matching window is found first.
                            for (int i = groupWord.Words.Count; i > 0; i--)
                            {

                                List<string[]> listTextForHashTableCompare = null;
                                // With combinations on, windows of size i are compared. With
                                // combinations off, every pass compares full-length windows, so
                                // the shorter sizes add nothing.
                                if (boolCheckForPosibleCombinations)
                                {
                                    listTextForHashTableCompare = GetTextForCompare(groupWord, i);
                                }
                                else
                                {
                                    listTextForHashTableCompare = GetTextForCompare(groupWord, groupWord.Words.Count);
                                }
                                for (int j = 0; j < listTextForHashTableCompare.Count; j++)
                                {
                                    string stringTextForCompare = listTextForHashTableCompare[j][0];

                                    // A hashtable hit records the window indexes. Once the flag is
                                    // true it is never reset inside this loop, so a later pass
                                    // with a smaller window cannot clear it.
                                    if (hashtableTriggers.ContainsKey(stringTextForCompare))
                                    {
                                        // The value stored for the matched key is cast to
                                        // string[]. Any other stored type throws
                                        // InvalidCastException.
                                        stringRegexTriggers = (string[])hashtableTriggers[stringTextForCompare];

                                        indexStart = Convert.ToInt32(listTextForHashTableCompare[j][1]);
                                        indexEnd = Convert.ToInt32(listTextForHashTableCompare[j][2]);
                                        boolIsFilteredByHashtable = true;
                                        break;
                                    }

                                }
                                eSideFilterRegexProcessingScope parsedScope;
                                // When a hit's entry has no valid scope in [2], the regex checks
                                // are skipped and the hit alone filters the term.
                                if (boolIsFilteredByHashtable && Enum.TryParse(stringRegexTriggers[2], out parsedScope))
                                {
                                    #region CHECK IF FIRST INDEX
                                    string textToUse = GetTextForProcessing(groupWord, indexStart, indexEnd, parsedScope);
                                    // [3] must exist in sideFiltersRegexes, as in the
                                    // string-trigger branch.
                                    string pattern = sideFiltersRegexes[stringRegexTriggers[3]];
                                    if (!string.IsNullOrEmpty(pattern))
                                    {
                                        Match match3 = Regex.Match(textToUse, pattern);
                                        if (match3.Success)
                                        {
                                            boolIsFilteredByHashtable = true;
                                        }
                                        else
                                        {
                                            boolIsFilteredByHashtable = false;
                                        }
                                    }
                                    else
                                    {
                                        boolIsFilteredByHashtable = false;
                                    }
                                    #endregion

                                    #region SECOND REGEX CHECKING FOR MIDDLE ANDS
                                    eSideFilterRegexProcessingScope parsedScopeSecondRegex;
                                    // Second check, with the same condition rules as the
                                    // string-trigger branch.
                                    if (Enum.TryParse(stringRegexTriggers[4], out parsedScopeSecondRegex))
                                    {
                                        eSideFilterRegexesCondition condition2;
                                        if (string.IsNullOrEmpty(stringRegexTriggers[6]))
                                        {
                                            condition2 = eSideFilterRegexesCondition.If_Matches;
                                        }
                                        else
                                        {
                                            Enum.TryParse(stringRegexTriggers[6], out condition2);
                                        }
                                        // In this branch the second check can only turn the flag
                                        // on. A failed second match leaves the result as the first
                                        // check left it.
                                        if ((condition2 == eSideFilterRegexesCondition.If_Does_Not_Match && boolIsFilteredByHashtable != false) || (condition2 == eSideFilterRegexesCondition.If_Matches && !boolIsFilteredByHashtable))
                                        {
                                            textToUse = GetTextForProcessing(groupWord, indexStart, indexEnd, parsedScopeSecondRegex);
                                            pattern = sideFiltersRegexes[stringRegexTriggers[5]];
                                            if (!string.IsNullOrEmpty(pattern))
                                            {
                                                // Matched against the text taken with the second
                                                // scope over the same window.
                                                Match match4 = Regex.Match(textToUse, pattern);
                                                if (match4.Success)
                                                {
                                                    boolIsFilteredByHashtable = true;
                                                }
                                            }
                                        }
                                    }
                                    #endregion

                                    // Stops the size loop on a confirmed match. Otherwise smaller
                                    // windows are tried next.
                                    if (boolIsFilteredByHashtable)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // The key-value result is copied into the shared flag.
                        if (boolIsFilteredByHashtable)
                        {
                            boolIsFiltered = true;
                        }
                        break;
                    default:
                        break;
                }
                // Once any collection filtered the term, it is handled here and the collection
                // loop ends.
                if (boolIsFiltered)
                {
                    // Legislation-tagged terms can be held back here. Such a term stays in
                    // groupWords and is not filed, though the method still returns true.
                    if (ShouldItBeAddedToProperNouns(stringTag, groupWord))
                    {
                        // The bucket is created on the first term filed under this tag.
                        if (!groupWordsSided.ContainsKey(stringTag))
                        {
                            groupWordsSided.Add(stringTag, new List<GroupWordsIQ>());
                        }
                        // May prepend a capitalized word to a one-word company or organization
                        // term before it is filed.
                        ProcessCompaniesAndOrganizations(stringTag, groupWord);
                        // Location terms joined by "and" may become several terms, and each one is
                        // filed on its own.
                        List<GroupWordsIQ> terms =
                            ProcessLocationsWithSplittingByAND(stringTag, groupWord, enumeratorTriggerByTag);
                        foreach (GroupWordsIQ term in terms)
                        {
                            groupWordsSided[stringTag].Add(term);
                            LogAddGroupWordToCategory(rootFunction, level, term, filter, callingFunction, stringTag);
                            LogDeleteGroupWord(rootFunction, level, term, filter, callingFunction);
                        }
                        // Removes the original by index. This works because
                        // ApplySidedFiltersDynamic walks the list backwards.
                        if (isClearedGroupWords)
                        {
                            groupWords.RemoveAt(indexWordsToAnalize);
                        }
                    }
                    // Ends the collection loop for this term, whether or not it was filed.
                    break;
                }
            }
            return boolIsFiltered;
        }

        /// <summary>
        /// Only legislation-tagged terms can be rejected. A multi-word term containing "Law" is
        /// kept unless its text contains an exclusion key and no inclusion key, and a one-word term
        /// containing "Law" is always rejected.
        /// </summary>
        private static bool ShouldItBeAddedToProperNouns(string stringTag, GroupWordsIQ groupWord)
        {
            if (!stringTag.Contains(LegislationTag))
                return true;

            // Both the exclusion and the inclusion tables must be configured under ProperNouns.
            // Otherwise the term is accepted without further checks.
            if (!DataObjectIQ.SideFilters[eSideFilterType.ProperNouns].ContainsKey("LegislationExclusionsForLaw") ||
                !DataObjectIQ.SideFilters[eSideFilterType.ProperNouns].ContainsKey("LegislationInclusionsForLaw"))
                return true;

            string groupWordText = groupWord.Text;
            // A substring test, so "Lawful" or "Bylaws" passes it as well as "Law". Text without
            // "Law" is accepted here.
            if (!groupWordText.Contains("Law"))
                return true;

            // A single-word term such as "Law" is never filed under the legislation tag.
            if (groupWord.Words.Count == 1)
                return false;

            // If the configured entry is not a Hashtable, the as-cast gives null and an empty
            // table is used instead, which matches nothing.
            Hashtable exc = DataObjectIQ.SideFilters[eSideFilterType.ProperNouns]["LegislationExclusionsForLaw"][
                eSideFilterTriggersCollectionType.KeyValuePairTriggers] as Hashtable;
            if (exc == null)
                exc = new Hashtable();

            Hashtable inc = DataObjectIQ.SideFilters[eSideFilterType.ProperNouns]["LegislationInclusionsForLaw"][
                eSideFilterTriggersCollectionType.KeyValuePairTriggers] as Hashtable;

            if (inc == null)
                inc = new Hashtable();

            bool exclMatch = IsContainWordFromCollection(exc, groupWordText);
            bool inclMatch = IsContainWordFromCollection(inc, groupWordText);
            // Example: with exclusion key "Model" and no inclusion key present, "Model Law Act" is
            // rejected. If an inclusion key also appears in the text, the term is kept.
            if (exclMatch && !inclMatch)
                return false;

            return true;
        }

        /// <summary>
        /// Case-sensitive substring test of each key against the text. The first hit returns true,
        /// and an empty table returns false.
        /// </summary>
        private static bool IsContainWordFromCollection(Hashtable hashtable, string groupWordText)
        {
            bool retVal = false;
            foreach (string key in hashtable.Keys)
            {
                if (groupWordText.Contains(key))
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// For a one-word term under a companies-and-organizations tag that is capitalized or a
        /// known company abbreviation, looks one alpha word back. If that word passes the checks
        /// below, the words gathered in words are prepended to groupWord itself.
        /// </summary>
        private static void ProcessCompaniesAndOrganizations(string stringTag, GroupWordsIQ groupWord)
        {
            if (!stringTag.Contains(CompaniesAndOrganizationsTag))
                return;
            if (groupWord.Words.Count != 1)
                return;
            // Passes when the first word has Uppercase set or the exact term text is a key of
            // DocumentIQ.AbbreviationsCompany.
            if (!groupWord.FirstWord.Uppercase && !DocumentIQ.AbbreviationsCompany.ContainsKey(groupWord.Text))
                return;

            List<WordIQ> words = new List<WordIQ>();
            // SlideToWord is asked for one alpha word starting from the term's first word, and it
            // fills words. When it returns null, nothing changes.
            WordIQ wordBeforeTerm = DocumentIQ.SlideToWord(groupWord.FirstWord, words, eWordType.Alpha, 1, false);

            if (wordBeforeTerm == null)
                return;

            // The paragraph index and the sentence index must both match, so a word from an
            // earlier sentence or paragraph is never joined to the term.
            if (wordBeforeTerm.Position.ParagraphIndex != groupWord.FirstWord.Position.ParagraphIndex)
                return;

            if (wordBeforeTerm.Position.SentenceIndex != groupWord.FirstWord.Position.SentenceIndex)
                return;

            // Only the first character of the earlier word is tested with char.IsUpper.
            if (!char.IsUpper(wordBeforeTerm.CharactersList[0].Character))
                return;

            // The word is joined only when at least one of the two WordIQ checks accepts it.
            if (!WordIQ.CheckIfFollowsNoContentNoNumbersInSentence("", 0, wordBeforeTerm, "", "") &&
                !WordIQ.WordIsAfterColon("", 0, wordBeforeTerm, "", ""))
                return;

            // Reversing before inserting each word at index 0 keeps the order the words have in
            // the list. For example words [A, B] end up as "A B Term".
            words.Reverse();
            foreach (WordIQ word in words)
            {
                groupWord.InsertWord(word, 0);
            }
        }

        /// <summary>
        /// Returns a list for every case. Non-location tags and unsplit locations give a
        /// one-element list holding the same term object, and split locations give new piece terms.
        /// </summary>
        static List<GroupWordsIQ> ProcessLocationsWithSplittingByAND(string stringTag, GroupWordsIQ term, Dictionary<eSideFilterTriggersCollectionType, object> enumeratorTriggerByTag)
        {
            List<GroupWordsIQ> returnList = new List<GroupWordsIQ>();
            if (!stringTag.Contains(LocationsTag))
            {
                returnList.Add(term);
                return returnList;

            }
            // No split when the term's full text is itself a trigger key, so a location whose name
            // contains "and" stays whole.
            if (!CheckIfNeedToSplitLocation(term, enumeratorTriggerByTag))
            {
                returnList.Add(term);
                return returnList;

            }

            // Splits on the word "and". For example "Kent and Sussex" gives the pieces "Kent" and
            // "Sussex".
            Hashtable hashtableExclusions = new Hashtable();
            hashtableExclusions.Add(LocationsDelimiter_AND, LocationsDelimiter_AND);
            IEnumerable<GroupWordsIQ> listTerms = SplitWordsByExclusionWords(term, hashtableExclusions);
            returnList.AddRange(listTerms);

            return returnList;

        }

        /// <summary>
        /// Each trigger collection overwrites isToSplit, so the answer comes from the last
        /// collection visited. A string-trigger entry sets false, and a key-value entry sets true
        /// unless the term text is one of its keys.
        /// </summary>
        private static bool CheckIfNeedToSplitLocation(GroupWordsIQ term, Dictionary<eSideFilterTriggersCollectionType, object> enumeratorTriggerByTag)
        {
            bool isToSplit = false;
            foreach (KeyValuePair<eSideFilterTriggersCollectionType, object> enumerator in enumeratorTriggerByTag)
            {

                KeyValuePair<eSideFilterTriggersCollectionType, object> currentEnumerator = enumerator;
                switch (currentEnumerator.Key)
                {
                    case eSideFilterTriggersCollectionType.StringTriggers:
                        isToSplit = false;
                        break;
                    case eSideFilterTriggersCollectionType.KeyValuePairTriggers:
                        Hashtable hashTable = enumerator.Value as Hashtable;
                        // A null or missing table also leads to a split.
                        if (hashTable != null && hashTable.ContainsKey(term.Text))
                        {
                            isToSplit = false;
                        }
                        else
                        {
                            isToSplit = true;
                        }
                        break;
                    default:
                        break;
                }

            }
            return isToSplit;
        }

        /// <summary>
        /// Check each word/group words against some collection element matcher.
        /// Return TRUE on first successful execution of filter found or FALSE.
        /// Should NOT go into the positioned group words.
        /// </summary>
        /// <param name="groupWord"></param>
        /// <param name="hashtableTriggers"></param>
        /// <returns></returns>
        private static bool AllWordsMatchesSomeTrigger(GroupWordsIQ groupWord, Hashtable hashtableTriggers, string stringTag)
        {
            // Becomes true when some piece matches, but one unmatched alpha word in any piece
            // still returns false at once.
            bool boolIsFiltered = false;

            #region Whole block covers or check to remove locations with ands
            // If the whole term text is a key, the term matches before any splitting.
            if (hashtableTriggers.ContainsKey(groupWord.Text))
            {
                return true;
            }
            #endregion

            // Splits on the configured ExclusionList words, so each piece is tested separately.
            IEnumerable<GroupWordsIQ> listTerms = SplitWordsByExclusionWords(groupWord);
            foreach (GroupWordsIQ group in listTerms)
            {
                string stringKey = group.Text.Trim();
                #region Checking without splitting
                // A piece matches when its trimmed text is a key. Blank pieces skip this test.
                if (!string.IsNullOrEmpty(stringKey) && hashtableTriggers.ContainsKey(stringKey))
                {
                    boolIsFiltered = true;
                }
                #endregion
                else
                {
                    #region Checking locations, such as University and College => substract college and test is found University and College => substract University and test again is found
                    //If it is a locations and contains and, substract the ands first and check against the triggers
                    if (CheckIfPartOfLocationsWithAnd(groupWord, group, hashtableTriggers, stringTag))
                    {
                        // A location piece contained in a trigger like "University and College" is
                        // accepted as it stands. It neither sets the flag nor fails the term.
                        continue;
                    }
                    #endregion
                    #region - checking term against words separated by white spaces
                    // Otherwise each alpha word of the piece must be a key on its own. For
                    // example, with keys "London" and "Paris", "London Paris" matches but "London
                    // Foo" returns false.
                    if (group.Words.Count > 0)
                    {
                        for (int i = 0; i < group.Words.Count; i++)
                        {
                            WordIQ word = group.Words[i];
                            // Non-alpha words, such as punctuation or numbers, are ignored in this
                            // per-word test.
                            if (word.WordType != eWordType.Alpha) continue;
                            if (hashtableTriggers.ContainsKey(word.Text))
                            {
                                boolIsFiltered = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    #endregion
                }
            }
            return boolIsFiltered;
        }

        /// <summary>
        /// True only for the Locations tag (any casing), when the full term contains " and " and
        /// some trigger key contains " and " after its first character and also contains the
        /// piece's text, compared case-insensitively.
        /// </summary>
        private static bool CheckIfPartOfLocationsWithAnd(GroupWordsIQ groupWordMain, GroupWordsIQ group, Hashtable hashtableTriggers, string stringTag)
        {
            bool match = false;
            if (string.Compare(stringTag, LocationsTag, StringComparison.OrdinalIgnoreCase) == 0 && groupWordMain.Text.IndexOf(LocationsDelimiter_ANDWithSpaces, StringComparison.OrdinalIgnoreCase) != -1)
            {
                // The keys are copied into an ArrayList before the loop, so the loop works on a
                // snapshot of them.
                ArrayList keys = new ArrayList(hashtableTriggers.Keys);
                foreach (string key in keys)
                {
                    // Example: key "University and College" with piece "College" is a match, and
                    // so is the piece "University".
                    if (key.IndexOf(LocationsDelimiter_ANDWithSpaces, StringComparison.OrdinalIgnoreCase) > 0 && key.IndexOf(group.Text, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        match = true;
                        break;
                    }
                }
            }
            return match;
        }

        #region EXCLUSIONLIST

        /// <summary>
        /// Set once during type initialization from the ProperNouns "UsedButNotDefinedExclusions"
        /// entry, falling back to an empty table. Later changes to that configuration are not seen,
        /// and an exception thrown by this lookup surfaces as a TypeInitializationException.
        /// </summary>
        private static readonly Hashtable ExclusionList = DataObjectIQ.SideFilters[eSideFilterType.ProperNouns].ContainsKey("UsedButNotDefinedExclusions")
                                                          ? (DataObjectIQ.SideFilters[eSideFilterType.ProperNouns]["UsedButNotDefinedExclusions"][eSideFilterTriggersCollectionType.KeyValuePairTriggers] as Hashtable ??
                                                          new Hashtable())
                                                          : new Hashtable();


        /// <summary>
        /// Splits using the configured exclusion words.
        /// </summary>
        private static IEnumerable<GroupWordsIQ> SplitWordsByExclusionWords(GroupWordsIQ groupWords)
        {
            return SplitWordsByExclusionWords(groupWords, ExclusionList);
        }

        private static IEnumerable<GroupWordsIQ> SplitWordsByExclusionWords(GroupWordsIQ groupWords, Hashtable exclusionList)
        {
            #region Exclusion words found - Splitting the term into many

            // Each run of words between exclusion words becomes a new GroupWordsIQ. Exclusion
            // words themselves are dropped, and back-to-back exclusion words produce no empty
            // piece.
            List<GroupWordsIQ> returnList = new List<GroupWordsIQ>();

            GroupWordsIQ nonCommaGroups = null;

            for (int i = 0; i < groupWords.Words.Count; i++)
            {
                // The whole word text is looked up in the exclusion table with its default
                // comparer, so the match is exact and case-sensitive.
                if (exclusionList.Contains(groupWords.Words[i].Text))
                {
                    if (nonCommaGroups != null)
                    {
                        // Only pieces with more than one word are trimmed at both ends through
                        // TrimLeft and TrimRight. A one-word piece is kept as it is.
                        if (nonCommaGroups.Words.Count > 1)
                        {
                            nonCommaGroups.TrimLeft();
                            nonCommaGroups.TrimRight();
                        }
                        returnList.Add(nonCommaGroups);
                        nonCommaGroups = null;
                    }
                    continue;
                }
                if (nonCommaGroups == null)
                {
                    #region We create a new group words IQ

                    // A new piece starts with this word, of type Default and with a null third
                    // argument.
                    nonCommaGroups = new GroupWordsIQ(groupWords.Words[i], eGroupWordsIQType.Default, null);

                    #endregion
                }
                else
                {
                    #region We add to current group words IQ the word

                    // Later words are appended to the open piece in document order.
                    nonCommaGroups.AddWord(groupWords.Words[i]);

                    #endregion
                }
            }
            // The last open piece is closed here, since no exclusion word follows it. A term with
            // no exclusion words yields one piece holding all its words.
            if (nonCommaGroups != null)
            {
                if (nonCommaGroups.Words.Count > 1)
                {
                    nonCommaGroups.TrimLeft();
                    nonCommaGroups.TrimRight();
                }
                returnList.Add(nonCommaGroups);
            }
            return returnList;
            #endregion
        }

        #endregion EXCLUSIONLIST

        /// <summary>
        /// Get the requested text begining from the requested location
        /// during the requested intLength.
        /// the intLength of say 5 should take you to the end of the sentence
        /// regardless if it is a group words or not.
        /// </summary>
        /// <param name="groupWordsIQ"></param>
        /// <param name="intLength"></param>
        /// <returns></returns>
        private static List<string[]> GetTextForCompare(GroupWordsIQ groupWordsIQ, int intLength)
        {
            // Each entry is {text, start index, end index}. With intLength larger than the word
            // count, the list stays empty.
            List<string[]> arrayListReturn = new List<string[]>();
            if (groupWordsIQ.Words.Count >= intLength)
            {
                for (int indexWord = 0; indexWord < groupWordsIQ.Words.Count; indexWord++)
                {
                    StringBuilder stringBuilderProcessed = new StringBuilder();
                    WordIQ wordIQConsume = groupWordsIQ.Words[indexWord];
                    // Windows start only at content words. NoContent and NoContentNoNumbers words
                    // never begin a window.
                    if (wordIQConsume.WordType != eWordType.NoContent && wordIQConsume.WordType != eWordType.NoContentNoNumbers)
                    {
                        int intCounter = 0;
                        while (intCounter < intLength)
                        {
                            // The walk stops and the window is dropped once it steps outside this
                            // group.
                            if (!groupWordsIQ.Contains(wordIQConsume))
                            {
                                wordIQConsume = null;
                                break;
                            }
                            if (wordIQConsume == null)
                            {
                                break;
                            }
                            // Counted words are numeric, NoContentNoNumbers, alpha, or NoContent
                            // whose first character is a non-breaking space or HYPHEN_H. Other
                            // words are stepped over without being appended or counted.
                            if (wordIQConsume.WordType == eWordType.Numeric ||
                                wordIQConsume.WordType == eWordType.NoContentNoNumbers ||
                                wordIQConsume.WordType == eWordType.Alpha ||
                                (wordIQConsume.WordType == eWordType.NoContent && (wordIQConsume.CharactersList[0].Character == DocumentIQ.SPACE_NONBREAKING || wordIQConsume.CharactersList[0].Character == DocumentIQ.HYPHEN_H)))
                            {
                                // Non-breaking spaces become plain spaces and HYPHEN_H becomes
                                // HYPHEN, so the window text can equal a plainly typed trigger.
                                stringBuilderProcessed.Append(wordIQConsume.Text.Replace(DocumentIQ.SPACE_NONBREAKING, DocumentIQ.SPACE).Replace(DocumentIQ.HYPHEN_H, DocumentIQ.HYPHEN));
                                intCounter++;
                            }
                            // Steps through the paragraph's words, which is why the
                            // group-membership check above is needed.
                            wordIQConsume = wordIQConsume.NextParagraphWord;
                        }
                        // Example, with every word counted and intLength 2 on words w0 w1 w2:
                        // start 0 gives the window 0 to 1, and start 2 is dropped because the walk
                        // leaves the group before a second word is counted.
                        if (wordIQConsume != null)
                        {
                            // The end index is computed as start + intLength - 1 and trimmed text
                            // is stored.
                            arrayListReturn.Add(new string[] { stringBuilderProcessed.ToString().Trim(), indexWord.ToString(), (indexWord + intLength - 1).ToString() });
                        }
                    }
                }
            }
            return arrayListReturn;

        }


        /// <summary>
        /// Picks the word the regex text is built from: the start word for the Start and
        /// EntirePhrase scopes, and the end word for the End scopes. The text itself comes from
        /// DocumentIQ.GetTextForProcessing with the same scope.
        /// </summary>
        internal static string GetTextForProcessing(GroupWordsIQ groupWordsIQ, int intStartIndex, int intEndIndex, eSideFilterRegexProcessingScope scope)
        {
            WordIQ wordForLooping = null;
            switch (scope)
            {
                case eSideFilterRegexProcessingScope.StartOfPhraseIncludesCaps:
                    wordForLooping = groupWordsIQ.Words[intStartIndex];
                    break;
                case eSideFilterRegexProcessingScope.EndOfPhraseIncludesCaps:
                    wordForLooping = groupWordsIQ.Words[intEndIndex];
                    break;
                case eSideFilterRegexProcessingScope.StartOfPhraseNOCaps:
                    wordForLooping = groupWordsIQ.Words[intStartIndex];
                    break;
                case eSideFilterRegexProcessingScope.EndOfPhraseNoCaps:
                    wordForLooping = groupWordsIQ.Words[intEndIndex];
                    break;
                case eSideFilterRegexProcessingScope.EntirePhraseWithCaps:
                    wordForLooping = groupWordsIQ.Words[intStartIndex];
                    break;
                case eSideFilterRegexProcessingScope.EntirePhraseNoCaps:
                    wordForLooping = groupWordsIQ.Words[intStartIndex];
                    break;
                // For the two _NoWhite scopes and any unlisted value, wordForLooping stays null
                // and null is what gets passed on.
                case eSideFilterRegexProcessingScope.EntirePhraseWithCaps_NoWhite:
                case eSideFilterRegexProcessingScope.EntirePhraseNoCaps_NoWhite:
                default:
                    break;
            }

            return DocumentIQ.GetTextForProcessing(wordForLooping, scope);
        }

        /// <summary>
        /// Reads the ordered group list for stringGroupName from the DynamicGroup side filters. An
        /// absent entry at any level gives an empty list, and ApplySidedFiltersDynamic then tries
        /// no groups.
        /// </summary>
        internal static List<Tuple<string, bool, bool>> GetDynamicGroup(string stringGroupName, Dictionary<eSideFilterType, Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>>> dictionarySidedTriggers, Dictionary<string, string> sideFiltersRegexes)
        {
            var listDynamicGroup = new List<Tuple<string, bool, bool>>();
            if (dictionarySidedTriggers.ContainsKey(eSideFilterType.DynamicGroup))
            {
                Dictionary<string, Dictionary<eSideFilterTriggersCollectionType, object>> dictionaryDynamicGroup = dictionarySidedTriggers[eSideFilterType.DynamicGroup];
                if (dictionaryDynamicGroup != null)
                {
                    if (dictionaryDynamicGroup.ContainsKey(stringGroupName))
                    {
                        if (dictionaryDynamicGroup[stringGroupName].ContainsKey(eSideFilterTriggersCollectionType.StringTriggers))
                        {
                            if (dictionaryDynamicGroup[stringGroupName][eSideFilterTriggersCollectionType.StringTriggers] != null)
                            {
                                var arrayListGroupByCollection =
                                    dictionaryDynamicGroup[stringGroupName][eSideFilterTriggersCollectionType.StringTriggers] as
                                List<string[]>;
                                if (arrayListGroupByCollection != null)
                                {
                                    foreach (var arrayListGroup in arrayListGroupByCollection)
                                    {
                                        // In each entry, [0] is the group name used to look up
                                        // that group's triggers.
                                        string groupName = arrayListGroup[0];
                                        bool checkForPosibleCombinationsKeyWordsOnly = true;

                                        bool boolSplitWordsInGivenGroupByCommas = true;
                                        // [3] is a key into sideFiltersRegexes whose value is
                                        // parsed as the split-by-commas flag. A missing key throws
                                        // KeyNotFoundException.
                                        bool.TryParse(sideFiltersRegexes[arrayListGroup[3]], out boolSplitWordsInGivenGroupByCommas);
                                        // [2] is the combinations flag. TryParse sets false when
                                        // the text is not "true" or "false", so the initial true
                                        // values never survive a failed parse.
                                        bool.TryParse(arrayListGroup[2], out checkForPosibleCombinationsKeyWordsOnly);
                                        // Entries keep their list order, and that order decides
                                        // which group gets a term first.
                                        listDynamicGroup.Add(
                                                new Tuple<string, bool, bool>(groupName, checkForPosibleCombinationsKeyWordsOnly,
                                                    boolSplitWordsInGivenGroupByCommas));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Empty when the group or its string triggers are not configured.
            return listDynamicGroup;
        }

        #endregion HELPER Filtering - Moved from DynamicUsedButNotDefined
        #region LOGGING
        /// <summary>
        /// Logs the current word being worked on by some filter.
        /// Useful to track filter - word history - the current
        /// word the filter is working on.
        /// If logging is not enabled, nothing is written.
        /// </summary>
        /// <param name="rootFunction">The first caller of the filter, most all subclass filter names.</param>
        /// <param name="level">The call level tracking.</param>
        /// <param name="word">The word to do logging for.</param>
        /// <param name="filter">The filtering string, the name of the dynamic filter.</param>
        /// <param name="message">The message to log.</param>
        public static void LogWord(string rootFunction, int level, WordIQ word, string filter, string message)
        {
            // Builds the formatted message only when logging is on. Filter is passed both as the
            // filter and as the calling-function argument.
            if (DataObjectIQ.LoggingEnabled)
            {
                string logMessage = WordIQ.GetFormattedMessageWithFilterAndWord(rootFunction, level, word, filter, filter, message);
                Logger.Write(logMessage);
            }
        }
        /// <summary>
        /// Logs the removal of a word by some filter.
        /// If logging is not enabled, nothing is written.
        /// </summary>
        /// <param name="rootFunction">The first caller of the filter, most all subclass filter names.</param>
        /// <param name="level">The call level tracking.</param>
        /// <param name="word">The word to do logging for.</param>
        /// <param name="functionName">The method called INSIDE each subclass filter function.</param>
        /// <param name="filter">The filtering string, the name of the dynamic filter.</param>
        /// <param name="callingFunction">The calling function.</param>
        public static void LogDeleteTerm(string rootFunction, int level, WordIQ word, string functionName, string filter, string callingFunction)
        {
            // The entry is labelled "RemoveTerm" and passes callingFunction through to the
            // formatter.
            if (DataObjectIQ.LoggingEnabled)
            {
                string logMessage = WordIQ.GetFormattedMessageWithFilterAndWord(rootFunction, level, word, filter,
                    callingFunction, "RemoveTerm");
                Logger.Write(logMessage);
            }
        }
        /// <summary>
        /// Logs the removal of a group words by some filter.
        /// If logging is not enabled, nothing is written.
        /// </summary>
        /// <param name="rootFunction">The first caller of the filter, most all subclass filter names.</param>
        /// <param name="level">The call level tracking.</param>
        /// <param name="gword">The group words to do logging for.</param>
        /// <param name="filter">The filtering string, the name of the dynamic filter.</param>
        /// <param name="callingFunction">The calling function.</param>
        public static void LogDeleteGroupWord(string rootFunction, int level, GroupWordsIQ gword, string filter, string callingFunction)
        {
            // Group-word removal is logged with positions and labelled "RemoveGroupWord".
            if (DataObjectIQ.LoggingEnabled)
            {
                string logMessage = WordIQ.GetFormattedMessageWithFilterWordAndGroupWord(rootFunction, level, gword, null, filter,
                                                                callingFunction, "RemoveGroupWord", showPosition: true);
                Logger.Write(logMessage);
            }
        }
        /// <summary>
        /// Logs the addition of a word by some filter.
        /// If logging is not enabled, nothing is written.
        /// </summary>
        /// <param name="rootFunction">The first caller of the filter, most all subclass filter names.</param>
        /// <param name="level">The call level tracking.</param>
        /// <param name="word">The word to do logging for.</param>
        /// <param name="functionName">The method called INSIDE each subclass filter function.</param>
        /// <param name="filter">The filtering string, the name of the dynamic filter.</param>
        /// <param name="callingFunction">The calling function.</param>
        public static void LogAddTerm(string rootFunction, int level, WordIQ word, string functionName, string filter, string callingFunction)
        {
            // Word addition is labelled "AddTerm".
            if (DataObjectIQ.LoggingEnabled)
            {
                string logMessage = WordIQ.GetFormattedMessageWithFilterAndWord(rootFunction, level, word, filter,
                     callingFunction, "AddTerm");
                Logger.Write(logMessage);
            }
        }
        public static void LogWords(string rootFunction, int level, IEnumerable<WordIQ> words, string message)
        {
            // Both bracket strings start with WordIQ.Info. They are built even when logging is
            // off.
            string messageStart = WordIQ.Info + " Start of " + message;
            string messageEnd = WordIQ.Info + " End of " + message;

            if (DataObjectIQ.LoggingEnabled)
            {
                StringBuilder buffer = new StringBuilder();
                foreach (WordIQ word in words)
                {
                    // One line per word: Info marker, text, hash code in parentheses, then its
                    // position.
                    buffer.Append(Environment.NewLine);
                    buffer.Append(WordIQ.Info);
                    buffer.Append(" ");
                    buffer.Append(word.Text);
                    buffer.Append(" ");
                    buffer.Append("(");
                    buffer.Append(word.GetHashCode());
                    buffer.Append(")");
                    buffer.Append(" ");
                    buffer.Append(word.Position.ToString());
                }
                // Everything goes into one entry with the level and the start text, and the end
                // marker is written as a separate entry.
                string logMessageStart = string.Format("{0} Lvl: {1} {2} : {3}", rootFunction, level.ToString(), messageStart, buffer);
                Logger.Write(logMessageStart);
                Logger.Write(messageEnd);
            }
        }
        public static void LogAddGroupWord(string rootFunction, int level, GroupWordsIQ gword, string filter, string callingFunction)
        {
            if (DataObjectIQ.LoggingEnabled)
            {
                // Group-word addition is labelled "ADDING_GROUPWORDS", with positions shown.
                string logMessage = WordIQ.GetFormattedMessageWithFilterWordAndGroupWord(rootFunction, level, gword, null, filter,
                                                                callingFunction, "ADDING_GROUPWORDS", showPosition: true);
                Logger.Write(logMessage);
            }
        }
        public static void LogAddGroupWordToCategory(string rootFunction, int level, GroupWordsIQ gword, string filter, string callingFunction, string category)
        {
            if (DataObjectIQ.LoggingEnabled)
            {
                // The category name becomes part of the label. For example "Companies and
                // Organizations" yields
                // "ADDING_GROUPWORDS_TO_CATEGORY__Companies_and_Organizations", and parentheses
                // are removed.
                string cleanedCategory = category;
                cleanedCategory = cleanedCategory.Replace("(", "");
                cleanedCategory = cleanedCategory.Replace(")", "");
                cleanedCategory = cleanedCategory.Replace(" ", "_");
                string logMessage = WordIQ.GetFormattedMessageWithFilterWordAndGroupWord(rootFunction, level, gword, null, filter,
                                    callingFunction, "ADDING_GROUPWORDS_TO_CATEGORY__" + cleanedCategory, showPosition: true);
                Logger.Write(logMessage);
            }
        }
        public static void LogGroupWord(string rootFunction, int level, GroupWordsIQ gword, string filter, string callingFunction)
        {
            if (DataObjectIQ.LoggingEnabled)
            {
                // The calling function is used both as the caller and as the label.
                string logMessage = WordIQ.GetFormattedMessageWithFilterWordAndGroupWord(rootFunction, level, gword, null, filter,
                                                                callingFunction, callingFunction, showPosition: true);
                Logger.Write(logMessage);
            }
        }
        public static void LogGroupWords(string rootFunction, int level, IEnumerable<GroupWordsIQ> groupWords, string message, string reason)
        {
            if (DataObjectIQ.LoggingEnabled)
            {
                // One line per group: text, hash code in parentheses, then the Info marker.
                StringBuilder buffer = new StringBuilder();
                foreach (GroupWordsIQ word in groupWords)
                {
                    buffer.Append(Environment.NewLine);
                    buffer.Append(word.Text);
                    buffer.Append(" ");
                    buffer.Append("(");
                    buffer.Append(word.GetHashCode());
                    buffer.Append(")");
                    buffer.Append(" ");
                    buffer.Append(WordIQ.Info);
                }
                // Message and reason go into a single entry for all the groups.
                string logMessage = string.Format("{0} Lvl: {1} {2} {3} : {4} : {5}", rootFunction,
                                                  level.ToString(), WordIQ.Info, message, reason, buffer);
                Logger.Write(logMessage);
            }
        }
        public static void LogGroupWordsSided(string rootFunction, int level, SortedList<string, List<GroupWordsIQ>> termsByCategory, string message, string reason)
        {
            if (DataObjectIQ.LoggingEnabled)
            {
                // Writes one entry per category.
                foreach (var kvp in termsByCategory)
                {
                    StringBuilder buffer = new StringBuilder();
                    foreach (GroupWordsIQ word in kvp.Value)
                    {
                        buffer.Append(Environment.NewLine);
                        buffer.Append(word.Text);
                        buffer.Append(" ");
                        buffer.Append("(");
                        buffer.Append(word.GetHashCode());
                        buffer.Append(")");
                        buffer.Append(" ");
                        buffer.Append(WordIQ.Info);
                    }
                    // Reason is a format string whose {0} receives the category key. For example
                    // "filed under {0}" with key "Locations" gives "filed under Locations". Braces
                    // used for anything else make string.Format throw.
                    string reasonFormatted = string.Format(reason, kvp.Key.ToString());
                    string logMessage = string.Format("{0} Lvl: {1} {2} Reason: {3} : {4} : {5}", rootFunction,
                                                  level.ToString(), WordIQ.Info, message, reasonFormatted, buffer);
                    Logger.Write(logMessage);
                }
            }
        }
        #endregion LOGGING

        #region RELATING TO SIDE FILTERS

        /// <summary>
        /// True only when the user's Ignored side filters hold a key-value table for
        /// ignoredListType and one of its keys equals term exactly.
        /// </summary>
        internal static bool TermWasIgnoredForCurrentUser(DataObjectIQ dataObjectIQ, string term, string ignoredListType)
        {
            if (dataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.Ignored) && dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored] != null && dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored].ContainsKey(ignoredListType) && dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored][ignoredListType].ContainsKey(eSideFilterTriggersCollectionType.KeyValuePairTriggers))
            {
                Hashtable storedHashtable = (Hashtable)dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored][ignoredListType][eSideFilterTriggersCollectionType.KeyValuePairTriggers];
                foreach (object key in storedHashtable.Keys)
                {
                    // Keys are cast to string and compared with ordinal equality. A key of another
                    // type throws InvalidCastException.
                    if ((string)key == term)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the stored table itself when present, so changes made by the caller change the
        /// run data. Otherwise it returns a new empty table that is not stored anywhere.
        /// </summary>
        internal static Hashtable GetCachedIgnoredErrorListForCurrentUser(DataObjectIQ dataObjectIQ, string ignoredListType)
        {
            Hashtable returnHashtable = new Hashtable();
            if (dataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.Ignored) && dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored] != null && dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored].ContainsKey(ignoredListType) && dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored][ignoredListType].ContainsKey(eSideFilterTriggersCollectionType.KeyValuePairTriggers))
            {
                returnHashtable = (Hashtable)dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored][ignoredListType][eSideFilterTriggersCollectionType.KeyValuePairTriggers];

            }
            return returnHashtable;
        }

        /// <summary>
        /// Removes the term's TextAll from the in-memory ignored triggers of ignoredListType and
        /// deletes the matching rows from the user data file. Returns true only when the key was
        /// present.
        /// </summary>
        internal static bool RemoveFromTheCustomList(DataObjectIQ dataObjectIQ, GroupWordsIQ groupWordsIQ, string ignoredListType)
        {
            bool returnBool = false;
            if (dataObjectIQ.SideFiltersRun.ContainsKey(eSideFilterType.Ignored) && dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored].ContainsKey(ignoredListType) && dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored][ignoredListType].ContainsKey(eSideFilterTriggersCollectionType.KeyValuePairTriggers))
            {
                Hashtable triggersHashtable = (Hashtable)dataObjectIQ.SideFiltersRun[eSideFilterType.Ignored][ignoredListType][eSideFilterTriggersCollectionType.KeyValuePairTriggers];
                if (triggersHashtable != null)
                {
                    if (triggersHashtable.ContainsKey(groupWordsIQ.TextAll))
                    {
                        // The in-memory entry goes first, so the current run stops matching the
                        // term even if the file has no matching row.
                        triggersHashtable.Remove(groupWordsIQ.TextAll);
                        // For example, an ignoredListType of "X" deletes rows with FilterType
                        // "Ignored", Tag "X", TriggerCollectionType "KeyValuePairTriggers" and T0
                        // equal to the term text.
                        DeleteSideTrigger(eSideFilterType.Ignored.ToString(), ignoredListType,
                                          eSideFilterTriggersCollectionType.KeyValuePairTriggers.ToString(), groupWordsIQ.TextAll);
                        returnBool = true;
                    }
                }
            }
            return returnBool;
        }

        private static void DeleteSideTrigger(string stringType, string stringTag, string stringTriggerCollectionType, string stringTriggerText)
        {
            // The storage object is disposed when the using block ends, including on the early
            // return.
            using (Symenex.IQ.Build.TermDefinitionStorage termDefinitionStorage = new Symenex.IQ.Build.TermDefinitionStorage())
            {
                FileInfo fileInfoData = Symenex.IQ.Build.TermDefinitionStorage.USER_DATA_STORAGE_FILE;
                // With no user data file there is nothing to delete, and no file is created.
                if (!fileInfoData.Exists)
                {
                    return;

                }
                // The whole file is read into the storage's tables before selecting.
                termDefinitionStorage.ReadXml(fileInfoData.FullName);
                // Select takes a DataColumn filter expression. All four columns must match for a
                // row to be deleted.
                DataRow[] dataRowSelection = termDefinitionStorage.SideFilter.Select(
                    string.Format
                        (
                        "FilterType='{0}' AND  Tag = '{1}' AND TriggerCollectionType = '{2}' AND T0 = '{3}'",
                         stringType,
                         stringTag,
                         stringTriggerCollectionType,
                         stringTriggerText.Replace("'", "''")
                        )
                    );

                if (dataRowSelection != null)
                {
                    for (int i = 0; i < dataRowSelection.Length; i++)
                    {
                        // Every matching row is marked deleted, so duplicates are removed
                        // together.
                        dataRowSelection[i].Delete();
                    }
                }

                // AcceptChanges removes the deleted rows from the tables before the file is
                // written back.
                termDefinitionStorage.AcceptChanges();
                // The file is rewritten in full from the in-memory tables.
                termDefinitionStorage.WriteXml(fileInfoData.FullName);
            }
        }

        #endregion RELATING TO SIDE FILTERS

        public static void RemoveAllTerms(GroupWordsIQ groupWordsIQ, Dispatcher dispatcher)
        {
            DataResult dataResult = groupWordsIQ.DataResult;

            List<GroupWordsIQ> groups = new List<GroupWordsIQ>();
            foreach (var pair in dataResult.Results)
            {
                String term = pair.Key.TextAll;
                if (term == groupWordsIQ.TextAll)
                {
                    groups.Add(pair.Key);
                }
            }

            // Refreshes the paragraphs of the term's children without restarting them, since
            // processLinkedParagraphs keeps its default of false.
            RefreshView(groupWordsIQ);
        }

        public static void RemoveChildLessParent(DataResult dataResult, Dispatcher dispatcher)
        {
            List<GroupWordsIQ> groupWords = new List<GroupWordsIQ>();
            // Keys are copied with ToList and collected first, then removed in a second loop,
            // because removing entries while enumerating the live collection would throw.
            foreach (GroupWordsIQ key in dataResult.Results.Keys.ToList())
            {
                // Only keys with no children at all are removed. Their own grandchildren are not
                // looked at.
                if (key.Children.Count == 0)
                {
                    groupWords.Add(key);
                }
            }
            foreach (var groupWord in groupWords)
            {
                // Each removal goes through DataResult.RemoveGroupWordsIQ with the caller's
                // dispatcher.
                dataResult.RemoveGroupWordsIQ(groupWord, dispatcher);
            }
        }

        /// <summary>
        /// For a top-level term only, deletes every ignored entry whose ParentTerm text equals the
        /// hash of the parent text. This lifts the child-level ignores recorded under that parent.
        /// </summary>
        public static void RestoreIgnoredChildren(GroupWordsIQ groupWordsIQ, IgnoredTermList ignoredTermList, bool isUsedCombinedParentText = false)
        {
            if (ItIsTheParentTerm(groupWordsIQ))
            {
                // The text that gets hashed is either the combined parent text or the XML-cleaned,
                // trimmed TextAll. It must be built the same way as when the ignores were stored,
                // or nothing matches.
                var cleanedParent = isUsedCombinedParentText ? GetCombinedParentText(groupWordsIQ) : RemoveInvalidXmlChars(groupWordsIQ.TextAll).Trim();
                // Walks from the end, so earlier indexes stay valid if Delete removes the item
                // from IgnoredItems.
                for (int i = ignoredTermList.IgnoredItems.Count - 1; i >= 0; i--)
                {
                    var ignoredTerm = ignoredTermList.IgnoredItems[i] as IgnoredTerm;
                    if (ignoredTerm.ParentTerm != null && !String.IsNullOrEmpty(ignoredTerm.ParentTerm.Text))
                    {
                        // Compared with the ToString form of GetHashCode64, the same form
                        // TermExistInIgnoredList compares against.
                        if (ignoredTerm.ParentTerm.Text == StringExtensions.GetHashCode64(cleanedParent).ToString())
                        {
                            ignoredTermList.Delete(ignoredTerm);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A term with no Parent counts as a top-level term.
        /// </summary>
        private static bool ItIsTheParentTerm(GroupWordsIQ groupWordsIQ)
        {
            return groupWordsIQ.Parent == null;
        }

        /// <summary>
        /// Copies the parent's IsReviewed value onto every child in ChildrenWatch, so reviewing or
        /// unreviewing a parent applies to all its listed children.
        /// </summary>
        internal static void SetReviewStatusForChildrenByParent(GroupWordsIQ parent)
        {
            var parentReviewStatus = parent.IsReviewed;

            foreach (GroupWordsIQ child in parent.ChildrenWatch)
            {
                child.IsReviewed = parentReviewStatus;
            }
        }

        /// <summary>
        /// Concatenates the cleaned, trimmed Text and TextAll with no separator between them.
        /// RestoreIgnoredChildren hashes this when isUsedCombinedParentText is set.
        /// </summary>
        public static string GetCombinedParentText(GroupWordsIQ groupWordsIQ)
        {
			var containingParentTerm = RemoveInvalidXmlChars(groupWordsIQ.Text).Trim();
			var termItself = RemoveInvalidXmlChars(groupWordsIQ.TextAll).Trim();
            return containingParentTerm + termItself;
        }

        /// <summary>
        /// With loadAll, returns every story paragraph. Otherwise returns the given changed
        /// paragraphs followed by each paragraph that holds a cached result key's first word or a
        /// child's first word, each listed once.
        /// </summary>
        public static List<ParagraphIQ> GetAllChangedParagraphs(DocumentIQ documentIQ, List<ParagraphIQ> paragraphsChanged, bool loadAll, DataResult cachedDataResult)
        {
            if (loadAll)
            {
                return documentIQ.StoriesParagraphsAll;
            }

            // A new list copied from paragraphsChanged, so the caller's list is not modified.
            List<ParagraphIQ> allChangedParagraphs = new List<ParagraphIQ>(paragraphsChanged);
            foreach (GroupWordsIQ groupKey in cachedDataResult.Results.Keys.ToList())
            {
                var firstWord = groupKey.FirstWord;
				// Keys with no first word add no paragraph of their own, but their children are
				// still checked.
				if (firstWord != null)
				{
					ParagraphIQ paragraph = firstWord.Sentence.Paragraph;
					// List.Contains is a linear check, so each paragraph appears once and the
					// first occurrence keeps its place.
					if (!allChangedParagraphs.Contains(paragraph))
					{
						allChangedParagraphs.Add(paragraph);
					}
				}
                // Children keys are copied with ToList before they are iterated.
                foreach (GroupWordsIQ group in groupKey.Children.Keys.ToList())
                {
                    var wordIQ = group.FirstWord;
                    if(wordIQ != null){
						ParagraphIQ paragraph = wordIQ.Sentence.Paragraph;
	                    if (!allChangedParagraphs.Contains(paragraph))
	                    {
	                        allChangedParagraphs.Add(paragraph);
	                    }
					}
                }
            }
            return allChangedParagraphs;
        }

		/// <summary>
		/// Conditional("DEBUG") means calls to this method are compiled only when the DEBUG symbol
		/// is defined at the call site.
		/// </summary>
		[Conditional("DEBUG")]
		public static void PrintDescriptions(List<DescriptionIQ> descriptions, string title)
		{
			foreach (var description in descriptions)
			{
				if (description.Definitions != null && description.Definitions.Count > 0)
				{
					foreach (var definition in description.Definitions)
					{
					}
				}
			}
		}

		/// <summary>
		/// Also conditional on DEBUG, so release builds drop the calls entirely.
		/// </summary>
		[Conditional("DEBUG")]
		public static void PrintTextList(IEnumerable<GroupWordsIQ> list, string title)
		{
			foreach (var groupWordsIQ in list)
			{
				if (groupWordsIQ != null)
				{
					var words = groupWordsIQ.Words.Count;
				}
			}
		}

		/// <summary>
		/// Conditional on DEBUG, like the other Print helpers.
		/// </summary>
		[Conditional("DEBUG")]
		public static void PrintTextPositionList(IEnumerable<GroupWordsIQ> list, string title)
		{
			foreach (var groupWordsIQ in list)
			{
				if (groupWordsIQ != null)
				{
					var pos = groupWordsIQ.Words.Count;
				}
			}
		}

		/// <summary>
		/// Overload for words instead of group words, and also compiled in only for DEBUG call
		/// sites.
		/// </summary>
		[Conditional("DEBUG")]
		public static void PrintTextList(IEnumerable<WordIQ> list, string title)
		{
			foreach (var word in list)
			{
				if (word != null)
				{
					var chars = word.CharactersList.Count;
				}
			}
		}
    }
}
