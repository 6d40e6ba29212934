namespace Jalrorex.Logger.Serilog
{
    /// <summary>
    /// Конфигурация отправки логов в Elasticsearch
    /// </summary>
    public class ElasticConfigDto
    {
        /// <summary>
        /// Адрес кластера
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// Включена ли отправка логов
        /// </summary>
        public bool EnableLogToElastic { get; set; }

        /// <summary>
        /// Название приложения
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// Шаблон имени индекса
        /// </summary>
        public string Index { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
