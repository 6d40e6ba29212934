/*
 * Adds each item to any IList through its Add method, one at a time, in enumeration order.
 */
using System.Collections.Generic;

namespace Pelrovex.Common.Extensions
{
    public static class ListExtensions
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
                list.Add(item);
        }
    }
}
