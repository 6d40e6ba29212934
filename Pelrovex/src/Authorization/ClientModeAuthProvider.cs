/*
 * Signs a user in against the authentication server and keeps the resulting access and refresh
 * tokens in the static HttpExtensions fields, which the later refresh and validity calls read
 * back. Authorize posts the cleaned login and the password, stores both tokens and returns a
 * ticket that carries them. TryRefreshExpiredAuthTokenForCurrentTicket sends the current token
 * pair. On success it updates the static fields and the application's current ticket, then
 * persists that ticket. On failure it deletes the saved ticket. Storage itself is left to derived
 * classes through the two abstract hooks, so a token pair must already be set before refreshing or
 * checking validity.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Pelrovex.AppContext;
using Pelrovex.Authorization.Models;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Common.Extensions;
using Pelrovex.Common.Helpers;
using Pelrovex.Helpers;
using Pelrovex.Options;
using Pelrovex.Utils;

namespace Pelrovex.Authorization
{
    /// <summary>
    /// Провайдер управления сессией/процессом авторизации
    /// </summary>
    public abstract class ClientModeAuthProvider : IAuthProvider
    {
        /// <summary>
        /// Попытка выполнить процесс авторизации
        /// </summary>
        /// <param name="serviceType">Сервис</param>
        /// <param name="settings">Настройки пользователя</param>
        /// <param name="credential">Учётные данные пользователя</param>
        /// <returns>Билет авторизации</returns>
        public virtual async Task<ITicket> Authorize(ServiceType serviceType, GlobalSettings settings, NetworkCredential credential = null)
        {
            // A null credential always fails here; the persistent subclass intercepts null before
            // calling this and signs in from a saved ticket instead.
            if (credential == null)
                throw new InvalidOperationException("Не указаны учётные данные для авторизации");

            var login = credential.UserName;
            // The same cleaned login goes into the request and into the returned ticket, so the
            // stored user name matches what the server authenticated.
            var cleanLogin = login.GetPrefixRemoved();

            var authenticationRequestModel = new AuthenticationRequestModel
            {
                Username = cleanLogin,
                Password = credential.Password
            };

            // The relative path resolves against the host URI by standard Uri rules: a base ending
            // in "/auth" has that last segment replaced, giving "/api/Identity/Authenticate",
            // while "/auth/" keeps it, giving "/auth/api/Identity/Authenticate".
            var authResponse = JsonCustomSerializer.DeserializeFromJson<AuthenticateUserResponseModel>(await HttpClientHelper.PostAsStringAsync(
                new Uri(new Uri(serviceType.AuthServer.HostUri), "api/Identity/Authenticate"),
                JsonCustomSerializer.SerializeToJson(authenticationRequestModel),
                "Application/json",
                settings.AppMode));

            // An empty reply or one without both tokens is no sign-in, so no ticket is made or saved.
            if (string.IsNullOrEmpty(authResponse?.JsonWebToken) || string.IsNullOrEmpty(authResponse.RefreshToken))
                throw new InvalidOperationException("Сервер аутентификации не выдал токены");

            // These static fields are shared process-wide, and
            // CreateRefreshAccessTokenRequestModel reads them, so they are set before the ticket
            // is returned.
            HttpExtensions.AuthenticationJsonWebToken = authResponse.JsonWebToken;
            HttpExtensions.RefreshToken = authResponse.RefreshToken;

            return new Ticket
            {
                IssuedBy = new Uri(new Uri(serviceType.Core.HostUri).GetLeftPart(UriPartial.Authority)),
                UserName = cleanLogin,
                Password = credential.Password,
                AuthenticationJsonWebToken = authResponse.JsonWebToken,
                RefreshToken = authResponse.RefreshToken
            };
        }

        /// <summary>
        /// Обновить устаревший принятый с сервера аутентификации токен аутентификации 
        /// для текущего аутентификационного билета
        /// </summary>
        /// <param name="serviceType">Сервис</param>
        /// <returns>true, если удалось обновить токен аутентификации</returns>
        public virtual async Task<bool> TryRefreshExpiredAuthTokenForCurrentTicket(ServiceType serviceType)
        {
            // The refresh request carries whatever token pair was last written to the static
            // fields, whether by Authorize, by a previous refresh or by a subclass loading a saved
            // ticket.
            var refreshAccessTokenRequestModel = CreateRefreshAccessTokenRequestModel();

            var responsesModel = JsonCustomSerializer.DeserializeFromJson<RefreshAccessTokenResponseModel>(
                await HttpClientHelper.PostAsStringAsync(new Uri(new Uri(serviceType.AuthServer.HostUri),
                    "api/Identity/RefreshAccessToken"), JsonCustomSerializer.SerializeToJson(refreshAccessTokenRequestModel), "Application/json",
                CurrentContext.Application.GlobalSettings.AppMode));

            // A null or unsuccessful reply drops the persisted ticket and reports false. The
            // static token fields keep their old values.
            if (responsesModel == null || !responsesModel.IsSuccess)
            {
                DeleteSavedTicketFromStorage();
                return false;
            }

            // The new pair replaces the static fields first, so subsequent requests use it, and
            // then the same values are copied into the current ticket.
            HttpExtensions.AuthenticationJsonWebToken = responsesModel.JsonWebToken;
            HttpExtensions.RefreshToken = responsesModel.RefreshToken;

            // The ticket is taken from the global application context and changed in place, which
            // relies on a current ticket being present.
            var ticket = CurrentContext.Application.Ticket;

            ticket.AuthenticationJsonWebToken = responsesModel.JsonWebToken;
            ticket.RefreshToken = responsesModel.RefreshToken;

            // Persisting after the update means a later start-up reloads the refreshed pair rather
            // than the expired one.
            SaveTicketToStorage(ticket);

            return true;
        }

        /// <summary>
        /// Завершить текущую сессию пользователя
        /// </summary>
        public abstract Task LogoutAsync();

        /// <summary>
        /// Проверить валидность текущего токена аутентификации
        /// </summary>
        /// <param name="serviceType">Объект настроек сервиса</param>
        public async Task<bool> CheckIsValidAuthenticationTicketAsync(ServiceType serviceType)
        {
            // Any non-empty response body counts as a valid ticket, and an empty or null body
            // counts as invalid.
            var currentAuthTokenIsValid = await HttpClientHelper.GetAsStringWithSingleSendAsync(
                new Uri(new Uri(serviceType.AuthServer.HostUri), "api/Identity/TestConnection"), null);

            return !string.IsNullOrEmpty(currentAuthTokenIsValid);
        }

        /// <summary>
        /// Сохранить изменения в <see cref="ITicket"/>
        /// </summary>
        /// <param name="ticket">Аутентификационный билет</param>
        protected abstract void SaveTicketToStorage(ITicket ticket); 
        /// <summary>
        /// Удалить сохранённый <see cref="ITicket"/>
        /// </summary>
        protected abstract void DeleteSavedTicketFromStorage();
        /// <summary>
        /// Проверить, актуален ли текущий токен доступа
        /// </summary>
        /// <param name="serviceType">Тип сервиса</param>
        /// <returns>Возвращает бул значение, в зависимости от актуальности</returns>
        protected async Task<bool> CheckCurrentTokenValidity(ServiceType serviceType)
        {
            try
            {      
                // The same token pair that a refresh would send is posted here, so the server can
                // judge the current access token.
                var checkCurrentTokenParams = CreateRefreshAccessTokenRequestModel();

                var ifCurrentTokenIsValid = await HttpClientHelper.PostAsStringAsync(
                    new Uri(new Uri(serviceType.AuthServer.HostUri),"api/Identity/CheckCurrentTokenValidity"), 
                    JsonCustomSerializer.SerializeToJson(checkCurrentTokenParams), "Application/json",
                    CurrentContext.Application.GlobalSettings.AppMode);

                // Only text that bool.TryParse accepts as true, such as "true" or "True", yields
                // true; any other text, including null, leaves the out value false.
                bool.TryParse(ifCurrentTokenIsValid, out var currentTokenIsValid);

                return currentTokenIsValid;
            }
            catch (Exception)
            {
                // Any failure, whether a network error or a missing context, is reported as an
                // invalid token instead of propagating to the caller.
                return false;
            }
        }

        /// <summary>
        /// Создать RefreshAccessTokenRequestModel
        /// </summary>
        private static RefreshAccessTokenRequestModel CreateRefreshAccessTokenRequestModel()
        {
            // The model is a snapshot of the static fields at the moment of the call.
            return new RefreshAccessTokenRequestModel
            {
                JsonWebToken = HttpExtensions.AuthenticationJsonWebToken,
                RefreshToken = HttpExtensions.RefreshToken
            };
        }
    }
}
