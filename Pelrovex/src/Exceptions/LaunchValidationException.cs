using System;

namespace Pelrovex.Exceptions
{
    /// <summary>
    /// Запуск базы невозможен; сообщение показывается пользователю
    /// </summary>
    public class LaunchValidationException : Exception
    {
        public LaunchValidationException(string message) : base(message)
        {
        }
    }
}
