/*
 * Launch-instructions service for local databases. It rejects items that are not local and
 * otherwise answers at once with instructions that deny the launch and carry a fixed message for
 * the user.
 */
using System;
using System.Threading.Tasks;
using Pelrovex.DataContracts.Data;
using Pelrovex.Models;
using Pelrovex.Properties;

namespace Pelrovex.Services.AccountDatabaseServices {
    public class LocalAccountDatabaseService : ILocalAccountDatabaseService{
        public Task<IAccountDatabaseLaunchInstructionsDto> GetLaunchDatabaseInstructions(ITreeViewItemDb itemDb, IApplication application) {
            
            // The method is not async, so this exception is thrown straight from the call instead
            // of being stored in the returned task.
            if (!itemDb.IsLocalDb) throw new InvalidOperationException(Resources.LocalAccountDatabaseService_GetLaunchDatabaseInstructions_It_is_impossible_to_get_instructions_for_local_run_for_nonlocal_databases);

            // No I/O is done here. The result is an already completed task.
            return Task.FromResult<IAccountDatabaseLaunchInstructionsDto>(new AccountDatabaseLaunchInstructionsDto {
                LaunchAllowed = false,
                ValidationErrorMessage = "Запуск локальных баз через линк в клиентском режиме пока не реализован. Обратитесь, пожалуйста, в службу поддержки."
            });
        }
    }
}
