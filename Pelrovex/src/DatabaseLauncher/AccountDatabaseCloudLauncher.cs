using Pelrovex.Common.Encrypt;
using System.Threading.Tasks;
using Pelrovex.DataContracts.Data;
using Pelrovex.Helpers;

namespace Pelrovex.DatabaseLauncher
{
    /// <summary>
    /// Запускает инф. базу
    /// </summary>
    public class AccountDatabaseCloudLauncher : IAccountDatabaseLauncher
    {
        /// <summary>
        /// Built once per launcher instance. The factory's constructor takes a DES encryption
        /// provider but never reads it, so launch arguments are produced as plain strings.
        /// </summary>
        private Launch1CParamsFactory Launch1CParamsFactory { get; } = new Launch1CParamsFactory(new DesEncryptionProvider());

        /// <summary>
        /// Запустить инф. базу в режиме предприятия
        /// </summary>
        /// <param name="accountDatabase">
        /// Информация об инф. базе для запуска
        /// </param>
        /// <param name="instruction">
        /// Инструкция по запуску, определяет
        /// какой платформой 1с запускать базу
        /// </param>
        public async Task LaunchEnterpriseAsync(IAccountDatabasePropertiesDTO accountDatabase, IAccountDatabaseLaunchInstructionsDto instruction)
        {
            // Passes isDesigner false, so the designer entry in the factory's list is skipped and
            // the database type and launch type decide the client.
            await ProcessWindowHelper.Run1CProcessAsync(Launch1CParamsFactory.GetParams(accountDatabase, instruction, false));
        }

        /// <summary>
        /// Запустить инф. базу в режиме конфигуратора
        /// </summary>
        /// <param name="accountDatabase">
        /// Информация об инф. базе для запуска
        /// </param>
        /// <param name="instruction">
        /// Инструкция по запуску, определяет
        /// какой платформой 1с запускать базу
        /// </param>
        public async Task LaunchDesignerAsync(IAccountDatabasePropertiesDTO accountDatabase, IAccountDatabaseLaunchInstructionsDto instruction)
        {
            // Passes isDesigner true, which the first list entry matches for any database.
            // Configured (delimiter) databases therefore throw instead of opening the designer.
            await ProcessWindowHelper.Run1CProcessAsync(Launch1CParamsFactory.GetParams(accountDatabase, instruction, true));
        }
    }
}
