using System;

namespace Pelrovex.Authorization.Tickets
{
    /// <summary>
    /// Marked serializable because the ticket is saved between sessions and the password is
    /// serialized along with the tokens.
    /// </summary>
    [Serializable]
    public class Ticket : ITicket
    {
        public Uri IssuedBy { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Токен пользователя для валидации на сваггере
        /// </summary>
        public string AuthenticationJsonWebToken { get; set; }

        /// <summary>
        /// Refresh токен для обновления токена доступа
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// Sid базы закодированный в Base64 (процесс Thin)
        /// </summary>
        public string ClientIdBase64 { get; set; }

        /// <summary>
        /// Закодированный ключ сессии в Base64 (процесса Thin)
        /// </summary>
        public string ClientKeyBase64 { get; set; }
        
        /// <summary>
        /// Read-only, so the value is fixed at "1.0.0" for every instance.
        /// </summary>
        public Version Version { get; } = Version.Parse("1.0.0");
    }
}
