using System;
using Pelrovex.Common.Enums;

namespace Pelrovex.Options
{
    /// <summary>
    /// Глобальные настройки приложения (секция GlobalSettings в appsettings.json)
    /// </summary>
    public class GlobalSettings
    {
        /// <summary>
        /// Режим работы приложения
        /// </summary>
        public AppModes AppMode { get; set; }

        /// <summary>
        /// Уникальный идентификатор терминала
        /// </summary>
        public string UniqueTerminalId { get; set; }

        /// <summary>
        /// Интервал обновления списка локальных баз, в секундах
        /// </summary>
        public int LocalDbRefreshInterval { get; set; }

        /// <summary>
        /// Количество повторных попыток запуска базы
        /// </summary>
        public int RelaunchRetryCount { get; set; }

        /// <summary>
        /// Интервал между попытками запуска базы
        /// </summary>
        public TimeSpan RelaunchInterval { get; set; }

        /// <summary>
        /// Адрес терминального сервера облака для RDP-подключения
        /// </summary>
        public string TerminalServerAddress { get; set; }

        /// <summary>
        /// Адрес сервиса, который возвращает внешний IP-адрес клиента
        /// </summary>
        public string ExternalIpAddressServiceUrl { get; set; }
    }
}
