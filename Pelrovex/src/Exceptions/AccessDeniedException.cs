using System;

namespace Pelrovex.Exceptions
{
    /// <summary>
    /// Сервис отказал в доступе (403)
    /// </summary>
    public class AccessDeniedException : Exception
    {
        public AccessDeniedException(string message) : base(message)
        {
        }
    }
}
