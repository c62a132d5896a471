namespace Symenex.IQ.Build
{
    /// <summary>
    /// How the triggers of a side filter are kept. StringTriggers and TitleOnly are lists of
    /// rows (string[] T0..T6); the others are Hashtables keyed by the trigger (T0) holding the
    /// row. The plain keyed list is named by several callers: those names share the value of
    /// KeyValuePairTriggers.
    /// </summary>
    public enum eSideFilterTriggersCollectionType
    {
        Address,
        AutoProcessedReferences,
        CharactersBinding,
        CharactersTranslated,
        Dates,
        Desired,
        Filter,
        Full,
        HashtableSingleBigram,
        Is_Side_Trigger,
        Item,
        Prefix_Suffix,
        SideFilterTriggers_12_Table,
        Special,
        StringTriggers,
        TitleOnly,
        Translations,
        TriggerChangeHistory,
        Triplet,
        Words,
        chars,

        KeyValuePairTriggers,
        CaseSensitiveEqualityPlain = KeyValuePairTriggers,
        Ignore = KeyValuePairTriggers,
        Location = KeyValuePairTriggers,
        SingleTrigger = KeyValuePairTriggers,
        T0 = KeyValuePairTriggers,
        Terms = KeyValuePairTriggers,
        Text = KeyValuePairTriggers,
        Text_Triggers = KeyValuePairTriggers,
    }
}
