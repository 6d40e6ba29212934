using System;
using System.Net;
using System.Threading.Tasks;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Options;
using Pelrovex.Utils;

namespace Pelrovex.Authorization
{
    /// <summary>
    /// Фейковый провайдер для работы в режим облака
    /// Делает вид, что что-то может, на самом же деле - ничего не делает
    /// </summary>
    public class CloudModeAuthProvider : IAuthProvider
    {
        /// <summary>
        /// Попытка выполнить процесс авторизации
        /// </summary>
        /// <param name="types">Сервис</param>
        /// <param name="settings">Настройки пользователя</param>
        /// <param name="credential">Учётные данные пользователя</param>
        /// <returns>Билет авторизации</returns>
        public Task<ITicket> Authorize(ServiceType types, GlobalSettings settings, NetworkCredential credential = null)
        {
            // Cloud mode also requires credentials. No server call is made; the ticket is built
            // locally from the input.
            if (credential == null)
                throw new InvalidOperationException("Не указаны учётные данные для авторизации");

            var login = credential.UserName;
            var cleanLogin = login.GetPrefixRemoved();

            return Task.FromResult<ITicket>(new Ticket
            {
                IssuedBy    = new Uri(types.Core.HostUri),
                UserName    = cleanLogin,
                Password    = credential.Password,
                ClientIdBase64 = settings.UniqueTerminalId,
            });
        }

        /// <summary>
        /// Ничего не делать
        /// </summary>
        public Task LogoutAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Ничего не делать в облачном режиме
        /// </summary>
        public Task<bool> TryRefreshExpiredAuthTokenForCurrentTicket(ServiceType serviceType)
        {
            // Always reports success, so callers never see a refresh failure in cloud mode.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Ничего не делать. Проверка валидности токена PasswordJwt в облачном режиме
        /// </summary>
        public Task<bool> CheckIsValidAuthenticationTicketAsync(ServiceType serviceType)
        {
            return Task.FromResult(true);
        }
    }
}
