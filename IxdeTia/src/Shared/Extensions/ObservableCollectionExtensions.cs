using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IxdeTia.Shared.Extensions
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Sorts in place with Move calls so bound views see moves instead of a reset. Each
        /// search starts past the placed items, so duplicates still end in sorted order.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sortableList = new List<T>(collection);
            sortableList.Sort(comparison);

            for(int i = 0; i < sortableList.Count; i++)
            {
                int j = i;
                while (!EqualityComparer<T>.Default.Equals(collection[j], sortableList[i])) j++;
                collection.Move(j, i);
            }
        }
    }
}
