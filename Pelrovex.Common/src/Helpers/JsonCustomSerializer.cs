using Newtonsoft.Json;

namespace Pelrovex.Common.Helpers
{
    public static class JsonCustomSerializer
    {
        /// <summary>
        /// Имя типа ($type), если отправитель его записал, задаёт класс результата,
        /// так что абстрактный тип читается как конкретный
        /// </summary>
        private static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        public static string SerializeToJson(object value) => JsonConvert.SerializeObject(value);

        public static T DeserializeFromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, ReadSettings);
    }
}
