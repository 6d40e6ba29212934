using Pelrovex.Updater;

namespace Pelrovex.Options
{
    /// <summary>
    /// Настройки обновления приложения (секция UpdateSettings в appsettings.json)
    /// </summary>
    public class UpdateSettings
    {
        /// <summary>
        /// Папка для скачивания обновления, может содержать переменные окружения (%TEMP%)
        /// </summary>
        public string DownloadPath { get; set; }

        /// <summary>
        /// Какую сборку приложения скачивать
        /// </summary>
        public UpdatePlatform Platform { get; set; }

        /// <summary>
        /// Путь на сайте облака для скачивания тонкого клиента 1С
        /// </summary>
        public string ThinClientPath { get; set; }
    }

    /// <summary>
    /// Разрядность и тип сборки приложения
    /// </summary>
    public class UpdatePlatform
    {
        public BitDepth BitDepth { get; set; }

        public LinkAppType LinkAppType { get; set; }
    }
}
