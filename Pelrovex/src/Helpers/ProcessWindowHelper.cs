using System.Diagnostics;
using System.Threading.Tasks;
using Pelrovex.Models;
using Pelrovex.Proxy;

namespace Pelrovex.Helpers
{
    /// <summary>
    /// Запуск внешних процессов: клиента 1С, установщика обновления, браузера
    /// </summary>
    public static class ProcessWindowHelper
    {
        /// <summary>
        /// Запускает клиент 1С с параметрами и сообщает облаку о запуске базы
        /// </summary>
        public static async Task Run1CProcessAsync(Run1CProcessArguments arguments)
        {
            Process.Start(new ProcessStartInfo(arguments.ProcessArguments.Client1CPath, arguments.ProcessArguments.ExeParameters)
            {
                UseShellExecute = false
            });

            await CoreApiProxy.RegisterRecentActivity(arguments.AccountDatabaseId, arguments.PlatformVersion1C,
                arguments.LaunchType, arguments.Action);
        }

        /// <summary>
        /// Открывает файл или адрес так, как его открыла бы оболочка (установщик обновления, страница в браузере)
        /// </summary>
        public static void OpenProcess(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
    }
}
