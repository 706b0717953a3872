using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IxdeTia.Extensions
{
    /// <summary>
    /// Extension methods to use on 
    /// IEnumerable/List collections.
    /// </summary>
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Applies an action to every item in the collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instance">The collection.</param>
        /// <param name="action">The function to apply.</param>
        public static void ForEach<T>(this IEnumerable<T> instance, Action<T> action)
        {
            // A null action skips each item but the sequence is still enumerated; a null sequence
            // throws.
            foreach (var f in instance)
                action?.Invoke(f);
        }
        /// <summary>
        /// Checks if the collection is null.
        /// Avoids exception when looping.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static bool IsNotNullAndHasItems<T>(this IEnumerable<T> instance) =>
            instance.IsNotNull() && instance.Count() > 0;

        /// <summary>
        /// Checks if the collection is null.
        /// Avoids exception when looping.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static bool IsNotNullAndHasNoItems<T>(this IEnumerable<T> instance) =>
            instance.IsNotNull() && instance.Count() == 0;

        /// <summary>
        /// Converts IEnumerable to ObservableCollection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> instance)
        {
            return new ObservableCollection<T>(instance);
        }

        /// <summary>
        /// Take everything until predicate is true.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static IEnumerable<T> TakeUntil<T>(this IEnumerable<T> data, Func<T, bool> predicate)
        {
            // Stops before the first match and excludes it; if nothing matches, every item is
            // returned.
            return data.TakeWhile(c => !predicate(c));
        }

        /// <summary>
        /// Take elements until the predicate is true,
        /// including the item that evaluates to true.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static IEnumerable<T> TakeUntilInclusive<T>(this IEnumerable<T> data, Func<T, bool> predicate)
        {
            // Counts how many items to take, then returns a fresh Take over data, so the source is
            // enumerated twice and must give the same order both times.
            int count = 0;
            var enumerator = data.GetEnumerator();
            bool evaluated = false;
            while (enumerator.MoveNext())
            {
                count++;
                var matches = predicate(enumerator.Current);
                // evaluated holds whether the previous item matched; a second consecutive match
                // stops the count with both included.
                if (evaluated && matches)
                    break;
                else if (evaluated)
                {
                    // After one match, the next non-matching item is counted and then removed, so
                    // the result ends at the matching item.
                    if (evaluated && !matches)
                        count--;

                    break;
                }
                evaluated = matches;
            }
            enumerator.Dispose();
            // With no match at all, count equals the full length and every item is returned.
            return data.Take(count);
        }

        /// <summary>
        /// Take everything while predicate is true.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static IEnumerable<T> TakeWhileInclusive<T>(this IEnumerable<T> data, Func<T, bool> predicate)
        {
            // Inverts the predicate, so items are taken while it holds, plus the first item where
            // it fails.
            return TakeUntilInclusive(data, p => !predicate(p));
        }



        /// <summary>
        /// Chunks by index, e.g. 7 items at size 3 give lists of 3, 3 and 1; size 0 throws a
        /// divide-by-zero.
        /// </summary>
        public static List<List<T>> SplitInto<T>(this List<T> source, int size)
 => source.Select((x, i) => new { Index = i, Value = x })
          .GroupBy(x => x.Index / size)
          .Select(x => x.Select(v => v.Value).ToList())
          .ToList();
    }

}
