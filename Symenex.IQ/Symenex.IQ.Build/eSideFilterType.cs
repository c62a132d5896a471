namespace Symenex.IQ.Build
{
    /// <summary>
    /// The kind of a side filter (a list of triggers). The user's custom lists are one kind named
    /// by several callers: those names share the value of Ignored.
    /// </summary>
    public enum eSideFilterType
    {
        Acts,
        CharacterMap,
        Characters,
        Compare,
        Date,
        Dynamic,
        DynamicGroup,
        Editing_Mistake_Exclusion,
        Filter,
        FilterCharacterEquivalence,
        FilterTermsUsedNotDefined,
        Math_And_Symbols,
        Names,
        OutsideLegislationContentTriggers,
        PreProcessor,
        PrefixSuffix,
        ProperNouns,
        RegularExpression,
        SFTermsUsedNotDefined,
        SideFilterSuggestedCrossReferences,
        SideFilters_InDocVocabAccess,
        SideFilters_PreProcessors,
        SideFilters_Pronouns,
        State,
        Terms_Used_Not_Defined,
        UKAddress,

        /// <summary>The user's custom lists (items ignored for the current user).</summary>
        Ignored,
        AgainstSelf = Ignored,
        Customization = Ignored,
        CommonPLChar = Ignored,
        DocumentSpecificRules = Ignored,
        ExcludedPermNoTermsFDupes = Ignored,
        Ignore = Ignored,
        Ignored_Errors_And_Terms = Ignored,
        TermsDefinedAfterUsed = Ignored,
    }
}
