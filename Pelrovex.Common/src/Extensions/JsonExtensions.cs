using Pelrovex.Common.Helpers;

namespace Pelrovex.Common.Extensions
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Читает объект из JSON; имя типа, записанное отправителем, выбирает конкретный класс
        /// </summary>
        public static T DeserializeFromJson<T>(this string json) => JsonCustomSerializer.DeserializeFromJson<T>(json);
    }
}
