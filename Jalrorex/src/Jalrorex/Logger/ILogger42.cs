/*
 * Declares levelled logging: Debug, Info, Trace, Warn and Error each take a plain message or a
 * message with extra arguments, and Warn and Error can also take an exception to log with the
 * message.
 */
using System;

namespace Jalrorex.Logger
{
    /// <summary>
    /// Запись сообщений в лог по уровням.
    /// </summary>
    public interface ILogger42
    {
        void Debug(string message);
        void Debug(string message, params object[] args);
        void Error(string message);
        void Error(string message, params object[] args);
        void Error(Exception exception, string message);
        void Info(string message);
        void Info(string message, params object[] args);
        void Trace(string message);
        void Trace(string message, params object[] args);
        void Warn(string message);
        void Warn(string message, params object[] args);
        void Warn(Exception ex, string message);
    }
}
