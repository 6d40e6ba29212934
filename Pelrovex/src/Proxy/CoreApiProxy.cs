/*
 * Reports one database launch action to the server that issued the current ticket.
 * RegisterRecentActivity reads the account id, login and app mode from the shared CurrentContext,
 * and the version from the running assembly. It builds a PostRequestSetActivityDateDTO, serializes
 * it to JSON and posts it to the activity endpoint, resolved against the ticket issuer. Failures
 * of the post are logged and not rethrown.
 */
using System;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using Jalrorex.Logger;
using Pelrovex.AppContext;
using Pelrovex.Common.Enums;
using Pelrovex.Common.Extensions;
using Pelrovex.DataContracts.Data;
using Pelrovex.Helpers;
using Newtonsoft.Json;

namespace Pelrovex.Proxy;

public static class CoreApiProxy {
    private static ILogger42 Log { get; } = Logger42.GetLogger();

    public static async Task RegisterRecentActivity(Guid accountDatabaseId, string platformVersion1C, LaunchType launchType, LinkActionType action) {
        
        var requestUrl = CurrentContext.Application.Ticket.IssuedBy;
        var accountId = CurrentContext.Application.ImpersonationData.AccountUserProperties.AccountId;
        var account42Login = CurrentContext.Application.ImpersonationData.AccountUserProperties.Login;
        var version = Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        // In remote app mode, Client is both reported as LinkAppType and passed to the request,
        // whatever GlobalSettings.AppMode says.
        var appModeForConfig = CurrentContext.IsRemoteAppMode ? AppModes.Client : CurrentContext.Application.GlobalSettings.AppMode;

        // Only the post is guarded. An exception while reading the context or the assembly version
        // above still reaches the caller.
        try {
            // The relative path is resolved against IssuedBy by the Uri(Uri, string) rules. Both
            // IP addresses are worked out again on every call.
            await HttpClientHelper.PostAsStringAsync(new Uri(requestUrl, "api_v2/AccountDatabases/FixationLastActivity"),
                JsonConvert.SerializeObject(new PostRequestSetActivityDateDTO {
                    AccountDatabaseID = accountDatabaseId,
                    LinkLaunchActionInfo = new LinkLaunchActionInfoDTO {
                        PlatformVersion1C = platformVersion1C,
                        AccountId = accountId,
                        LaunchType = launchType,
                        LinkAppVersion = version ?? "Не удалось распознать версию Pelrovex",
                        Login = account42Login,
                        LinkAppType = appModeForConfig,
                        Action = action,
                        InternalIpAddress = IpAddressDeterminationHelper.DetermineInternalIpAddress(),
                        ExternalIpAddress = IpAddressDeterminationHelper.DetermineExternalIpAddress()
                    }
                }), "application/json", appModeForConfig);
        }
        catch (Exception ex) {
            Log.Error(ex.GetFullInfo());
        }
    }
}
