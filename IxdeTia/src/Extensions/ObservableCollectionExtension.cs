/*
 * Sorts an observable collection in place using remove and insert calls, so bound views see single
 * moves rather than a rebuilt list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace IxdeTia.Extensions
{
    public static class ObservableCollectionExtension
    {
        /// <summary>
        /// all items T should inherit from IComparable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="observable"></param>
        public static void Sort<T>(this ObservableCollection<T> observable) where T : IComparable<T>, IEquatable<T>
        {
            var sorted = observable.OrderBy(x => x).ToList();
            int ptr = 0;
            while (ptr < sorted.Count)
            {
                // A misplaced item is moved to its index in the sorted copy, and ptr stays put so
                // the item now at that position is checked next; e.g. [3,1,2] becomes [1,2,3]
                // after one move.
                if (!observable[ptr].Equals(sorted[ptr]))
                {
                    T t = observable[ptr];
                    observable.RemoveAt(ptr);
                    observable.Insert(sorted.IndexOf(t), t);
                }
                else
                {
                    ptr++;
                }
            }
        }
    }
}
