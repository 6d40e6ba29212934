using System;

namespace Pelrovex.Exceptions
{
    /// <summary>
    /// Сервис отклонил данные запроса (400); сообщение сервиса показывается пользователю
    /// </summary>
    public class ModelValidationException : Exception
    {
        public ModelValidationException(string message) : base(message)
        {
        }
    }
}
