using System;

namespace Pelrovex.Authorization.Tickets
{
    /// <summary>
    /// Учетные данные пользователя
    /// </summary>
    public interface ITicket
    {
        /// <summary>
        /// Адрес сервера, выдавшего учетные данные
        /// </summary>
        Uri IssuedBy { get; set; }

        /// <summary>
        /// Имя пользователя
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// Пароль пользователя
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Jwt токен авторизации
        /// </summary>
        string AuthenticationJsonWebToken { get; set; }

        /// <summary>
        /// Токен для обновления jwt токена
        /// </summary>
        string RefreshToken { get; set; }

        /// <summary>
        /// Ключ клиента в base64
        /// </summary>
        string ClientKeyBase64 { get; set; }

        /// <summary>
        /// Идентификатор клиента в base64
        /// </summary>
        string ClientIdBase64 { get; set; }

        /// <summary>
        /// Версия учетных данных
        /// </summary>
        Version Version { get; }
    }
}
