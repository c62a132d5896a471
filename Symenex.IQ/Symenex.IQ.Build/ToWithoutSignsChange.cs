using System;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// Writes signs such as "&amp;" or "%" out as words, so terms compare by what they say.
    /// </summary>
    public partial class ToWithoutSignsChange
    {
        public Words Change(Words words, int index)
        {
            throw new NotImplementedException();
        }
    }
}
