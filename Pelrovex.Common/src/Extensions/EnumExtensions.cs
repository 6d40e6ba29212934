using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Pelrovex.Common.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Отображаемое имя значения из <see cref="DisplayAttribute"/>, иначе имя значения
        /// </summary>
        public static string GetDisplayName(this Enum value)
        {
            var member = value.GetType().GetField(value.ToString());
            return member?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();
        }
    }
}
