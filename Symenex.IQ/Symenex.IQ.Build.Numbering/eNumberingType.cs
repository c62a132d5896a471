namespace Symenex.IQ.Build.Numbering
{
    public enum eNumberingType
    {
        ListLevelNumberingPattern,
        ListLevelNumberingPatternMixed,
        NumberingLabel,
        NumberingML,
        PhysicalNumberingPattern,
        PhysicalNumberingPatternMixed,
    }
}
