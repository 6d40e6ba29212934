using System;
using System.Text;

namespace Pelrovex.Common.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Сообщения исключения и всех вложенных исключений
        /// </summary>
        public static string GetMessage(this Exception exception)
        {
            var builder = new StringBuilder();
            for (var ex = exception; ex != null; ex = ex.InnerException)
                builder.Append(builder.Length == 0 ? "" : " -> ").Append(ex.Message);
            return builder.ToString();
        }

        /// <summary>
        /// Тип и сообщение исключения и всех вложенных исключений, со стеком вызовов по запросу
        /// </summary>
        public static string GetFullInfo(this Exception exception, bool withStackTrace = false)
        {
            var builder = new StringBuilder();
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                builder.AppendLine($"{ex.GetType().FullName}: {ex.Message}");
                if (withStackTrace && ex.StackTrace != null)
                    builder.AppendLine(ex.StackTrace);
            }
            return builder.ToString().TrimEnd();
        }
    }
}
