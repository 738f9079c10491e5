/*
 * Keeps a history of unique strings wrapped in NotifyString, capped at a capacity. Adding a string
 * first removes any entry with equal text, then inserts it at the front or the back, and drops the
 * last entry if the count exceeds the capacity. Lowering Capacity trims entries from the end.
 */
using Veldadex.Utils.Windows;
using System;

namespace ExplorerSupporter
{
    public class OpenHistoryCollection : ObservableItemCollection<NotifyString>
    {
        private int capacity;

        public int Capacity
        {
            get => capacity;
            set
            {
                capacity = value;
                // Negative capacities count as zero here, so setting -1 empties the list.
                while (Count > Math.Max(capacity, 0))
                {
                    RemoveAt(Count - 1);
                }
            }
        }

        public OpenHistoryCollection(int capacity)
        {
            this.capacity = capacity;
        }

        public void AddFirstAsUnique(string item)
        {
            if (item == null)
            {
                return;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                // Resolves to Equals(string), which compares text. Only the first match is removed
                // because entries are kept unique.
                if (Items[i].Equals(item))
                {
                    RemoveAt(i);
                    break;
                }
            }
            InsertItem(0, new NotifyString(item));
            if (Count > capacity)
            {
                RemoveAt(Count - 1);
            }
        }

        public void AddLastAsUnique(string item)
        {
            if (item == null)
            {
                return;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Equals(item))
                {
                    RemoveAt(i);
                    break;
                }
            }
            Add(new NotifyString(item));
            if (Count > capacity)
            {
                RemoveAt(Count - 1);
            }
        }
    }
}
