using System;
using System.Net;
using System.Threading.Tasks;
using Jalrorex.Logger;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Authorization.Tickets.Storage;
using Pelrovex.Common.Extensions;
using Pelrovex.Common.Helpers;
using Pelrovex.Options;

namespace Pelrovex.Authorization
{
    /// <summary>
    /// Провайдер управления персистентной сессией/процессом авторизации
    /// </summary>
    public class ClientModePersistentAuthProvider : ClientModeAuthProvider
    {
        private readonly ILogger42 _log;
        private readonly ISecureTicketStorage _storage;

        public ClientModePersistentAuthProvider(ISecureTicketStorage storage, ILogger42 logger)
        {
            // The storage is used for both loading and cleanup. It must be non-null, because the
            // constructor does not check it.
            _storage = storage;
            _log = logger;
        }

        /// <summary>
        /// Завершить текущую сессию пользователя
        /// </summary>
        public override async Task LogoutAsync()
        {
            // Only the stored ticket is removed. The static tokens in HttpExtensions are left as
            // they are.
            _storage.Cleanup();
            await Task.FromResult(0);
        }

        /// <summary>
        /// Попытка выполнить процесс авторизации
        /// </summary>
        /// <param name="serviceType">Сервис</param>
        /// <param name="settings">Настройки пользователя</param>
        /// <param name="credential">Учётные данные пользователя</param>
        /// <returns>Билет авторизации</returns>
        public override async Task<ITicket> Authorize(ServiceType serviceType, GlobalSettings settings, NetworkCredential credential = null)
        {
            // No credentials means sign-in from the saved ticket. A null result means the user is
            // not signed in.
            if (credential == null)
                return await AuthorizeFromTicket(serviceType);

            var ticket = await base.Authorize(serviceType, settings, credential);
            // Only a successful sign-in is persisted. Exceptions from base.Authorize propagate and
            // nothing is saved.
            _storage.Save(ticket);
            return ticket;
        }

        /// <summary>
        /// Авторизоваться по сохранённому билету
        /// </summary>
        /// <param name="serviceType">Тип сервиса для проверки токена</param>
        private Task<ITicket> AuthorizeFromTicket(ServiceType serviceType)
        {
            try
            {
                var ticket = _storage.Load();

                // не авторизованы - билет не найден или плохой
                if (ticket?.IssuedBy == null)
                    return Task.FromResult<ITicket>(null);

                // A ticket without both tokens cannot be checked or refreshed, so it is treated as
                // absent. It is not deleted here.
                if (string.IsNullOrEmpty(ticket.AuthenticationJsonWebToken) || string.IsNullOrEmpty(ticket.RefreshToken))
                    return Task.FromResult<ITicket>(null);

                // The tokens must be loaded into HttpExtensions before the check, because
                // CheckCurrentTokenValidity reads them from there.
                HttpExtensions.AuthenticationJsonWebToken = ticket.AuthenticationJsonWebToken;
                HttpExtensions.RefreshToken = ticket.RefreshToken;

                // если токен не актуален - билет не возвращаем
                return !Task.Run(async () => await CheckCurrentTokenValidity(serviceType)).Result ? Task.FromResult<ITicket>(null) : Task.FromResult(ticket);
            }
            catch (Exception ex)
            {
                // Any load or check failure logs the error and wipes storage, so a damaged ticket
                // is not retried on the next start.
                _log.Error(ex.GetFullInfo(true));
                _storage.Cleanup();
                return Task.FromResult<ITicket>(null);
            }
        }

        /// <summary>
        ///  Сохранить изменения в <see cref="ITicket"/>
        /// </summary>
        protected override void SaveTicketToStorage(ITicket ticket)
        {
            _storage.Save(ticket);
        }

        protected override void DeleteSavedTicketFromStorage()
        {
            _storage.Cleanup();
        }
    }
}
