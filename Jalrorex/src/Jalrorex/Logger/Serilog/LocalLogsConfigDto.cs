namespace Jalrorex.Logger.Serilog
{
    /// <summary>
    /// Конфигурация логов
    /// </summary>
    public class LocalLogsConfigDto
    {
        /// <summary>
        /// Название файла с логами
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Конфигурация логов
        /// </summary>
        /// <param name="fileName">Название файла с логами</param>
        public LocalLogsConfigDto(string fileName)
        {
            // The name is relative to the application base directory, and the file sink adds a
            // date to it for each daily file.
            FileName = fileName;
        }

    }
}
