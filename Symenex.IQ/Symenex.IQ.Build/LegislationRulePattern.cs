using System;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// Recognises rule numbers such as "10b-5" or "Rule 144A" and hyphenated designations such as
    /// "10-K" or "S-K".
    /// </summary>
    public static partial class LegislationRulePattern
    {
        public static bool IsItRule(string text)
        {
            throw new NotImplementedException();
        }

        public static bool IsFollowingAfterRule(WordIQ wordIQ)
        {
            throw new NotImplementedException();
        }

        public static bool IsWordPartOfHyphenPattern(WordIQ wordIQ)
        {
            throw new NotImplementedException();
        }
    }
}
