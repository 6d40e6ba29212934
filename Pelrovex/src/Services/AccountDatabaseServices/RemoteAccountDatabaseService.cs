/*
 * Fetches launch instructions for a remote database from the server. It checks the item, then
 * sends the database id and the account user id as query arguments to the issuer's endpoint. It
 * returns the server model, or turns a server error into an exception.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Pelrovex.AppContext;
using Pelrovex.DataContracts.Data;
using Pelrovex.Exceptions;
using Pelrovex.Helpers;
using Pelrovex.Models;
using Pelrovex.Properties;

namespace Pelrovex.Services.AccountDatabaseServices;

public class RemoteAccountDatabaseService : IRemoteAccountDatabaseService{
    public async Task<IAccountDatabaseLaunchInstructionsDto> GetLaunchDatabaseInstructions(ITreeViewItemDb itemDb, IApplication application) {
        // The method is async, so this LaunchValidationException surfaces when the task is
        // awaited. It reuses the local service's resource message.
        if (!itemDb.IsRemoteDb) throw new LaunchValidationException(Resources.LocalAccountDatabaseService_GetLaunchDatabaseInstructions_It_is_impossible_to_get_instructions_for_local_run_for_nonlocal_databases);

        var impersonationData = application.ImpersonationData;
        var queryArguments = new NameValueCollection {
            ["accountDatabaseId"] = itemDb.ObjectModel.ID.ToString(),
            ["accountUserId"] = impersonationData.AccountUserProperties.Id.ToString()
        };

        // The base URL comes from the application argument's ticket, but the app mode is read from
        // CurrentContext.Application.
        var result = await HttpClientHelper.GetAsync<AccountDatabaseLaunchInstructionsDto>(new Uri(application.Ticket.IssuedBy, "api_v2/AccountDatabases/GetLaunchDatabaseInstructions"), queryArguments, CurrentContext.Application.GlobalSettings.AppMode);
        // A null Error means success. Otherwise a plain Exception carrying the server's
        // description is thrown.
        if (result.Error == null) return result.Model;
        throw new Exception(result.Error.Description);
    }
}
