using System.Collections.Generic;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// A sequence of extended texts read as one text.
    /// </summary>
    public partial class Words : List<TextExtendedIQ>
    {
        public Words(IEnumerable<TextExtendedIQ> texts) : base(texts)
        {
        }
    }
}
