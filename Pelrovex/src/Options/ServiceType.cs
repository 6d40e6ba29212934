namespace Pelrovex.Options
{
    /// <summary>
    /// Адреса сервисов облака (секция ServiceType в appsettings.json)
    /// </summary>
    public class ServiceType
    {
        /// <summary>
        /// Сервер аутентификации
        /// </summary>
        public ServiceHost AuthServer { get; set; }

        /// <summary>
        /// API ядра облака
        /// </summary>
        public ServiceHost Core { get; set; }

        /// <summary>
        /// Сервер веб-сокетов
        /// </summary>
        public ServiceHost WsServer { get; set; }

        /// <summary>
        /// Личный кабинет
        /// </summary>
        public ServiceHost Cp { get; set; }
    }

    /// <summary>
    /// Адрес одного сервиса
    /// </summary>
    public class ServiceHost
    {
        public string HostUri { get; set; }
    }
}
