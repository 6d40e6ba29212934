/*
 * Builds the process-wide Serilog logger. Every event from Verbose up goes to a daily rolling file
 * beside the application. When Elasticsearch settings are given and enabled, Debug and above also
 * go through a sub-logger to an Elasticsearch index in ECS format. The result replaces Log.Logger,
 * which SerilogLogger42 writes through.
 */
using System;
using System.IO;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.Elasticsearch;

namespace Jalrorex.Logger.Serilog
{
    public static class SerilogConfig
    {
        /// <summary>
        /// Настройка логгера в файл
        /// </summary>
        /// <param name="localLogsDto">модель для настройки логгера</param>
        /// <param name="elasticDto">Модель для настройки Elasticsearch</param>
        public static void ConfigureSerilog(LocalLogsConfigDto localLogsDto, ElasticConfigDto elasticDto = null)
        {

            // Events from sources starting with Microsoft are dropped below Information; the file
            // keeps 31 daily files, each capped at 1 GiB (1073741824 bytes).
            var logger = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .MinimumLevel.Override("Microsoft", LogEventLevel.Information)
                .WriteTo.File(Path.Combine(AppContext.BaseDirectory, localLogsDto.FileName),
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    restrictedToMinimumLevel: LogEventLevel.Verbose,
                    rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 31,
                    fileSizeLimitBytes: 1073741824);

            // All three conditions must hold; a null or empty Uri skips the sub-logger, since new
            // Uri would otherwise fail.
            if (elasticDto != null && !string.IsNullOrEmpty(elasticDto.Uri) && elasticDto.EnableLogToElastic)
                logger.WriteTo.Logger(elasticLogger =>
                {
                    // A null app name is written as an empty string property.
                    elasticLogger.Enrich.WithProperty("app_name", elasticDto.AppName ?? "")
                        .Enrich.WithProperty("host_name", System.Net.Dns.GetHostName() ?? "")
                        .WriteTo.Elasticsearch(new ElasticsearchSinkOptions(new Uri(elasticDto.Uri))
                        {
                            AutoRegisterTemplate = false,
                            TypeName = null,
                            BatchAction = ElasticOpType.Create,
                            CustomFormatter = new Elastic.CommonSchema.Serilog.EcsTextFormatter(),
                            IndexFormat = elasticDto.Index,
                            ModifyConnectionSettings = connectionConfig =>
                                connectionConfig.BasicAuthentication(elasticDto.Username, elasticDto.Password)
                        });
                }, restrictedToMinimumLevel: LogEventLevel.Debug);

            Log.Logger = logger
                .CreateLogger();
        }
    }
}
