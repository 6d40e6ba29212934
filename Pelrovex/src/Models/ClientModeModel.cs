/*
 * Adds client-mode actions to the shared interactive model: logging out through the current
 * context, opening the databases page of the personal cabinet, and starting a Remote Desktop
 * session. RunRdp builds a connection file from the global settings, the ticket's user name and
 * the user's RDP resource items, then hands that file to mstsc.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Pelrovex.AppContext;
using Pelrovex.DatabaseLauncher;
using Pelrovex.DataProviders;
using Pelrovex.Options;
using Pelrovex.Services.AccountDatabaseServices;

namespace Pelrovex.Models
{
    /// <summary>
    /// Модель клиентского режима
    /// </summary>
    public class ClientModeModel : InteractiveModeModel, IClientModeModel
    {
        public ClientModeModel(ILocalDbDataProvider localDataProvider, IAccountDatabaseLauncher launcher,
            IRemoteAccountDatabaseService remoteService, ILocalAccountDatabaseService localService)
            : base(localDataProvider, launcher, remoteService, localService)
        {
        }

        public Task Logout() => CurrentContext.Logout();

        public void RunCpAccountDatabase(ServiceType serviceType) => OpenCpPage(serviceType, "databases");

        /// <summary>
        /// Подключается к терминальному серверу облака с ресурсами, отмеченными пользователем
        /// </summary>
        public async Task RunRdp()
        {
            var application = CurrentContext.Application;
            var lines = new[]
            {
                $"full address:s:{application.GlobalSettings.TerminalServerAddress}",
                $"username:s:{application.Ticket.UserName}"
            }.Concat(application.Settings.RdpSettings.ResourceItems.Select(item => item.ToRdpLine()));

            // The file name is fixed, so each call overwrites the file written by the previous
            // one.
            var rdpFile = Path.Combine(Path.GetTempPath(), "Pelrovex.rdp");
            await File.WriteAllLinesAsync(rdpFile, lines);
            // The path is quoted so that a temp folder containing spaces stays a single mstsc
            // argument.
            Process.Start(new ProcessStartInfo("mstsc.exe", $"\"{rdpFile}\"") { UseShellExecute = true });
        }
    }
}
