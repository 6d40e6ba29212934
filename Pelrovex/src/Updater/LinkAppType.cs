namespace Pelrovex.Updater
{
    /// <summary>
    /// Типы приложения Link
    /// </summary>
    public enum LinkAppType
    {
        /// <summary>
        /// Облачный клиент
        /// </summary>
        CloudApp = 1,
        /// <summary>
        /// Первоначальный клиент в режиме публикации
        /// </summary>
        ClientApp = 2,
        /// <summary>
        /// Терминальный клиент для запуска из командной строки
        /// </summary>
        CmdApp = 3
    }
}
