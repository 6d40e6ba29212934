using System.Collections.Generic;
using System.Linq;

namespace Pelrovex.Common
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Равно ли значение одному из перечисленных
        /// </summary>
        public static bool In<T>(this T value, params T[] values) =>
            values.Contains(value, EqualityComparer<T>.Default);
    }
}
