using System.Collections.Generic;
using Symenex.IQ.Build;

namespace Symenex.IQ.Extensions.IgnoredItem
{
    /// <summary>
    /// The ignored items of one kind, mirrored in the document through its adapter, in the same
    /// order.
    /// </summary>
    public abstract class IgnoredItemList
    {
        public IgnoredItemList(IgnoredItemListAdapter ignoredItemListAdapter)
        {
            IgnoredItemListAdapter = ignoredItemListAdapter;
            IgnoredItems = new List<IgnoredItem>();
        }

        public List<IgnoredItem> IgnoredItems { get; private set; }

        public IgnoredItemListAdapter IgnoredItemListAdapter { get; private set; }

        /// <summary>
        /// Reads the items stored in the document.
        /// </summary>
        public void LoadIgnoredItems()
        {
            IgnoredItems.Clear();
            IgnoredItems.AddRange(IgnoredItemListAdapter.LoadIgnoredItems());
        }

        /// <summary>
        /// Adds the item unless an equal one is there, and stores it in the document.
        /// </summary>
        public void Add(IgnoredItem ignoredItem)
        {
            if (ThereIsIgnoredItemInIgnoredItemList(ignoredItem))
            {
                return;
            }
            IgnoredItems.Add(ignoredItem);
            IgnoredItemListAdapter.AddIgnoredItem(ignoredItem);
        }

        public abstract bool ThereIsIgnoredItemInIgnoredItemList(IgnoredItem ignoredItem);

        public abstract void Delete(IgnoredItem ignoredItem);

        public abstract void Delete(GroupWordsIQ groupWordsIQ);

        public void DeleteAll()
        {
            IgnoredItems.Clear();
            IgnoredItemListAdapter.DeleteAll();
        }
    }
}
