using System;
using System.Collections.Generic;

namespace Utilities.Dispose
{
    /// <summary>
    /// Collects items, sorts them with a given comparison and copies them back over a range of a
    /// list. Sorted is true once Sort has run and no item was added after it.
    /// </summary>
    public class Sorter<T> : ResourceDispose
    {
        private List<T> items;
        private bool sorted = false;

        public Sorter(int capacity)
        {
            items = new List<T>(capacity);
        }

        public bool Sorted
        {
            get { return sorted; }
        }

        public void Add(T item)
        {
            items.Add(item);
            sorted = false;
        }

        public void Sort(Comparison<T> comparison)
        {
            items.Sort(comparison);
            sorted = true;
        }

        /// <summary>
        /// Overwrites target[index] .. target[index + count - 1] with the items in their order.
        /// </summary>
        public void CopyTo(List<T> target, int index)
        {
            for (int i = 0; i < items.Count; i++)
            {
                target[index + i] = items[i];
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                items.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
