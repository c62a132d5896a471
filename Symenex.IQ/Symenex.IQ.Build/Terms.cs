using System.Collections.Generic;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// Term helpers shared by the definition preprocessors.
    /// </summary>
    public partial class Terms
    {
        /// <summary>
        /// Plural markers written after a term, e.g. "Party(ies)" or "Buyer(s)".
        /// </summary>
        public static List<string> ListPluralTokens { get; } = new List<string> { "(s)", "(es)", "(ies)" };
    }
}
