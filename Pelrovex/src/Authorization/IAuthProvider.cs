using System.Net;
using System.Threading.Tasks;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Options;

namespace Pelrovex.Authorization
{
    /// <summary>
    /// Перечисление возможных схем авторизации
    /// </summary>
    public enum AuthScheme
    {
        /// <summary>
        /// Новая схема авторизации
        /// </summary>
        New,
        /// <summary>
        /// Старая схема авторизации
        /// </summary>
        Legacy
    }

    /// <summary>
    /// Authorization contract. CurrentContext.Logout calls LogoutAsync only after trying to drop
    /// the RDP sessions.
    /// </summary>
    public interface IAuthProvider
    {
        /// <summary>
        /// Осуществляет попытку авторизации на указанном сервере
        /// с указанным сервисом входа
        /// </summary>
        /// <param name="serviceType">Сервис входа</param>
        /// <param name="settings">Глобальные настройки для подключения</param>
        /// <param name="credential">Экземпляр учётных данных пользователя</param>
        /// <returns>Данные учетки</returns>
        Task<ITicket> Authorize(ServiceType serviceType, GlobalSettings settings, NetworkCredential credential = null);

        /// <summary>
        /// Осуществляет выход из SaaS
        /// </summary>
        /// <returns></returns>
        Task LogoutAsync();


        /// <summary>
        /// Пытается обновить для текущего тикета просроченный jwt токен авторизации
        /// </summary>
        /// <returns>Признак что jwt токен для текущего тикета успешно обновлен</returns>
        Task<bool> TryRefreshExpiredAuthTokenForCurrentTicket(ServiceType serviceType);

        /// <summary>
        /// Проверяет валидность тикета
        /// </summary>
        /// <returns>True, если тикету обновлен или jwt токен авторизации не просрочен, иначе false</returns>
        Task<bool> CheckIsValidAuthenticationTicketAsync(ServiceType serviceType);
    }
}
