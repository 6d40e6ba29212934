/*
 * A cloud-mode model that only passes its four dependencies to InteractiveModeModel, so every
 * member it exposes comes from that base class. Program registers it as a singleton whenever
 * AppMode is not Client.
 */
using Pelrovex.DatabaseLauncher;
using Pelrovex.DataProviders;
using Pelrovex.Services.AccountDatabaseServices;

namespace Pelrovex.Models
{
    /// <summary>
    /// Модель облачного режима
    /// </summary>
    public class CloudModeModel : InteractiveModeModel, ICloudModeModel
    {
        public CloudModeModel(ILocalDbDataProvider localDataProvider, IAccountDatabaseLauncher launcher,
            IRemoteAccountDatabaseService remoteService, ILocalAccountDatabaseService localService)
            : base(localDataProvider, launcher, remoteService, localService)
        {
        }
    }
}
