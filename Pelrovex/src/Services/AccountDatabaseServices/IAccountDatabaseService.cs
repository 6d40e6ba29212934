using System.Threading.Tasks;
using Pelrovex.DataContracts.Data;

namespace Pelrovex.Services.AccountDatabaseServices
{
    /// <summary>
    /// Instructions depend on the application passed in rather than on CurrentContext.
    /// </summary>
    public interface IAccountDatabaseService
    {
        /// <summary>
        /// Получает инструкцию для запуска базы.
        /// </summary>
        /// <param name="itemDb">База данных, которую требуется запустить.</param>
        /// <param name="application">Экземпляр текущего приложения.</param>
        public Task<IAccountDatabaseLaunchInstructionsDto> GetLaunchDatabaseInstructions(Models.ITreeViewItemDb itemDb, IApplication application);
    }
}
