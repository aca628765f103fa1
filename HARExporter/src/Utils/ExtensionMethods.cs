/*
 * LINQ-style index lookups over any IEnumerable, walking the sequence once and stopping at the
 * first match.
 */
using System;
using System.Collections.Generic;

namespace HAR.Exporter.Utils
{
    internal static class ExtensionMethods
    {
        /// <summary>
        /// Returns the zero-based position of the first match, or -1; for {5, 7, 7} with x == 7 it
        /// returns 1.
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (predicate == null) throw new ArgumentNullException("predicate");

            int retVal = 0;
            foreach (var item in items)
            {
                if (predicate(item)) return retVal;
                retVal++;
            }
            return -1;
        }
        public static int IndexOf<T>(this IEnumerable<T> items, T item)
        {
            return items.FindIndex(i => EqualityComparer<T>.Default.Equals(item, i));
        }
    }
}
