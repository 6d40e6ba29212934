using System;
using System.Threading.Tasks;
using Pelrovex.AppContext;
using Pelrovex.Common.Extensions;
using Pelrovex.DataContracts.Data;
using Pelrovex.Utils;
using Pelrovex.Models;
using Pelrovex.Options;
using Pelrovex.ViewModels;
using Jalrorex.Logger;

namespace Pelrovex.Authorization.Impersonation
{
    /// <summary>
    /// Предоставляет информацию о текущем пользователе, т.е. данные текущего
    /// пользователя, залогиненного в облако, а также данные его аккаунта:
    /// баланс, его статус (разделенный или автономный) и т.д.
    /// </summary>
    public class CloudUserImpersonator : IUserImpersonator
    {
        /// <summary>
        /// Логгер.
        /// </summary>
        private readonly ILogger42 Log = Logger42.GetLogger();
        /// <summary>
        /// Загружает данные пользователя из облака и
        /// заполняет некоторые их них в контекст настроек приложения.
        /// </summary>
        public async Task Impersonate()
        {
            // This runs outside the try, so a missing ticket throws to the caller.
            var baseAddress = CurrentContext.Application.Ticket.IssuedBy;

            try
            {
                var endpoint = new Uri(baseAddress, "/api_v2/AccountUserImpersonateData/GetByAccountUserLogin");
                var queryParams = new System.Collections.Specialized.NameValueCollection
                {
                    ["Login"] = CurrentContext.Application.Ticket.UserName
                };

                var result = await Helpers.HttpClientHelper.GetAsync<AccountUserImpersonateDataDto>(
                    endpoint,
                    queryParams,
                    CurrentContext.Application.GlobalSettings.AppMode
                );

                // On an error response the context is left unchanged.
                if (result.Error is null)
                {
                    ImpersonateContextHelper.FillContext(result.Model);
                    CurrentContext.LastImpersonationException = null;
                    return;
                }


                Log.Error(result.Error.ToString());
                CurrentContext.LastImpersonationException = new Exception(result.Error.Description);

            }
            catch (Exception ex)
            {
                // Every exception is logged only at trace level and recorded, as the client mode
                // impersonator records its failures.
                Log.Trace(ex.GetFullInfo(true));
                CurrentContext.LastImpersonationException = ex;
            }
        }

    }

    /// <summary>
    /// Shared by both impersonators. Each call replaces the whole impersonation context.
    /// </summary>
    static class ImpersonateContextHelper
    {
        public static void FillContext(AccountUserImpersonateDataDto data)
        {
            CurrentContext.Application.ImpersonationData = data;
            // The list is cleared even for null data, so null data leaves it empty.
            CurrentContext.CloudDatabasesList.Clear();

            if (data?.AccountDatabaseList?.AccountDatabaseList != null)
            {
                FillCloudDatabasesList(data.AccountDatabaseList.AccountDatabaseList);
            }
        }

        private static void FillCloudDatabasesList(System.Collections.Generic.IEnumerable<AccountDatabasePropertiesDTO> accountDatabaseList)
        {
            // Entries go into a hash set, so equal entries collapse into one.
            foreach (var db in accountDatabaseList)
            {
                CurrentContext.CloudDatabasesList.Add(db);
            }
        }
    }
}
