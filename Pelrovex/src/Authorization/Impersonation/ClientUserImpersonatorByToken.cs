using System;
using System.Threading.Tasks;
using Pelrovex.AppContext;
using Pelrovex.Common.Helpers;
using Pelrovex.DataContracts.Data;
using Pelrovex.Options;
using Pelrovex.Utils;

namespace Pelrovex.Authorization.Impersonation
{
    /// <summary>
    /// Предоставляет информацию о текущем пользователе, т.е. данные текущего
    /// пользователя, залогиненного в облако, а также данные его аккаунта:
    /// баланс, его статус (разделенный или автономный) и т.д.
    /// </summary>
    public class ClientUserImpersonatorByToken : IUserImpersonator
    {
        /// <summary>
        /// Загружает данные пользователя из облака и
        /// заполняет некоторые их них в контекст настроек приложения.
        /// </summary>
        public async Task Impersonate()
        {
            // The ticket must be set, and its IssuedBy serves as the base for the relative
            // endpoint.
            var baseAddress = CurrentContext.Application.Ticket.IssuedBy;

            // With no JWT no data is kept, so unless the request below loads some the autonomous
            // profile is used.
            if (String.IsNullOrEmpty(HttpExtensions.AuthenticationJsonWebToken))
            {
                CurrentContext.Application.ImpersonationData = null;
            }
            var endpoint = new Uri(baseAddress, "api_v2/AccountUserImpersonateData/GetByAccountUserLogin");

            var queryParams = new System.Collections.Specialized.NameValueCollection
            {
                ["login"] = CurrentContext.Application.Ticket.UserName
            };

            var result = await Helpers.HttpClientHelper.GetAsync<AccountUserImpersonateDataDto>(
                endpoint,
                queryParams,
                CurrentContext.Application.GlobalSettings.AppMode
            );

            // On success the context is filled and the last recorded failure is cleared.
            if (result.Error is null)
            {
                ImpersonateContextHelper.FillContext(result.Model);
                CurrentContext.LastImpersonationException = null;
                return;
            }

            // Every failure is recorded here before the fallbacks below.
            CurrentContext.LastImpersonationException = new Exception(result.Error.Description);

            // A 404 clears the context, then logs out, which also drops the remote sessions.
            if (result.Error.Code == 404)
            {
                ImpersonateContextHelper.FillContext(null);
                await CurrentContext.Logout();
            }

            // Если доступа в облако нет, то представим что в левом экране выбрали "Автономный пользователь"
            if (CurrentContext.Application.ImpersonationData != null)
            {
                // Existing data is kept. The autonomous profile is used only when nothing was
                // loaded.
                return;
            }

            // The autonomous profile has login "Autonomous" and an empty database list, so the
            // cloud list stays empty.
            var localCloudData = new AccountUserImpersonateDataDto
                {
                    AccountProperties = new AccountCommonDataDto
                    {
                        AccountCaption = "Автономный",
                        Description    = "Только локальные базы"
                    },
                    AccountDatabasesBalance    = new AccountBalanceDto(),
                    AccountUserProperties      = new AccountUserCommonDataDto { FirstName = "Автономный", Login = "Autonomous" },
                    AccountDatabaseList        = new AccountDatabaseListDTO(),
                    AccountUserRolesList       = new AccountUserRolesListDto(),
                    SegmentData                = new CloudServicesSegmentDTO()
                };

            ImpersonateContextHelper.FillContext(localCloudData);
        }
        
    }
}
