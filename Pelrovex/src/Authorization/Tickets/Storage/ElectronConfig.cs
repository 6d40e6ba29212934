using Newtonsoft.Json;

namespace Pelrovex.Authorization.Tickets.Storage
{
    /// <summary>
    /// Описывает сериализуемые данные для синхронизации с Electron конфигом
    /// </summary>
    public class ElectronConfig
    {
        /// <summary>
        /// Данные об авторизации Электрон-а
        /// </summary>
        [JsonProperty(PropertyName = "refreshToken")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Тип приложения
        /// </summary>
        [JsonProperty(PropertyName = "appType")]
        public string AppType { get; set; } = "CLIENT";
    }
}
