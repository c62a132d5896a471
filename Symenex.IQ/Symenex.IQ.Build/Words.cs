using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// The plain texts joined.
        /// </summary>
        public override string ToString()
        {
            return string.Concat(this.Select(text => text.Text));
        }
    }
}
