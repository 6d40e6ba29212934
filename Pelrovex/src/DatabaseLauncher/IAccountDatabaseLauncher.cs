using System.Threading.Tasks;
using Pelrovex.DataContracts.Data;

namespace Pelrovex.DatabaseLauncher
{
    /// <summary>
    /// Both methods take launch instructions obtained beforehand, for example from
    /// IAccountDatabaseService.
    /// </summary>
    public interface IAccountDatabaseLauncher
    {
        /// <summary>
        /// Запускает базу данных в режиме предприятия.
        /// </summary>
        /// <param name="accountDatabase">База, которую нужно запустить.</param>
        /// <param name="instruction">Инструкции о запуске базы данных.</param>
        Task LaunchEnterpriseAsync(IAccountDatabasePropertiesDTO accountDatabase, IAccountDatabaseLaunchInstructionsDto instruction);


        /// <summary>
        /// Открывает конфигуратор для базы данных.
        /// </summary>
        /// <param name="accountDatabase">База, для которой нужно открыть конфигуратор.</param>
        /// <param name="instruction">Инструкции о запуске базы данных.</param>
        Task LaunchDesignerAsync(IAccountDatabasePropertiesDTO accountDatabase, IAccountDatabaseLaunchInstructionsDto instruction);
    }
}
