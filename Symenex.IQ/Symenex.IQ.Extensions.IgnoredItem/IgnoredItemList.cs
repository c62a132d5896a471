using System.Collections.Generic;
using Symenex.IQ.Build;

namespace Symenex.IQ.Extensions.IgnoredItem
{
    /// <summary>
    /// The ignored items of one kind, mirrored in the document through its adapter.
    /// </summary>
    public class IgnoredItemList
    {
        public IgnoredItemList(IgnoredItemListAdapter ignoredItemListAdapter)
        {
            IgnoredItemListAdapter = ignoredItemListAdapter;
            IgnoredItems = new List<IgnoredItem>();
        }

        public List<IgnoredItem> IgnoredItems { get; private set; }

        public IgnoredItemListAdapter IgnoredItemListAdapter { get; private set; }

        public virtual bool ThereIsIgnoredItemInIgnoredItemList(IgnoredItem ignoredItem)
        {
            throw new System.NotImplementedException();
        }

        public virtual void Delete(IgnoredItem ignoredItem)
        {
            throw new System.NotImplementedException();
        }

        public virtual void Delete(GroupWordsIQ groupWordsIQ)
        {
            throw new System.NotImplementedException();
        }

        public void LoadIgnoredItems()
        {
            throw new System.NotImplementedException();
        }
    }
}
