using System;
using Symenex.IQ.Build;

namespace Symenex.IQ.Extensions.IgnoredItem
{
    /// <summary>
    /// An item the user ignored or reviewed, kept in the document.
    /// </summary>
    public class IgnoredItem
    {
        public IgnoredItem(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; private set; }
        public string SerializedPositionedParagraphId { get; set; }
        public DateTime DateWhenItemWasIgnored { get; set; }
        public string UserWhoIgnoredItem { get; set; }

        /// <summary>
        /// The live result item this entry was matched to in the current run, if any.
        /// </summary>
        public GroupWordsIQ GroupWordsIQ { get; set; }
    }
}
