using System;
using Serilog;

namespace Jalrorex.Logger.Serilog;

/// <summary>
/// Предоставляет функционал записи информации в логах.
/// </summary>
public class SerilogLogger42 : ILogger42
{
    /// <summary>
    /// Переопределение записи в лог уровня "Debug"
    /// </summary>
    /// <param name="message">Сообщение для записи в лог</param>
    public void Debug(string message)
    {
        // The message is used as a Serilog template, so text in braces is read as a property name.
        Log.Debug(message);
    }

    /// <summary>
    /// Переопределение записи в лог уровня "Debug"
    /// </summary>
    /// <param name="message">Сообщение для записи в лог, с возможностью задать шаблон сообщения</param>
    /// <param name="args">Объекты, которые содержат форматируемые элементы</param>
    public void Debug(string message, params object[] args)
    {
        // string.Format runs first and throws a FormatException if a placeholder index exceeds the
        // args. The formatted text is then used as the template.
        Log.Debug(string.Format(message, args));
    }

    /// <summary>
    /// Переопределение записи в лог уровня "Error"
    /// </summary>
    /// <param name="message">Сообщение для записи в лог</param>
    public void Error(string message)
    {
        // The message is used as a Serilog template, as with Debug.
        Log.Error(message);
    }

    /// <summary>
    /// Переопределение записи в лог уровня "Error"
    /// </summary>
    /// <param name="message">Сообщение для записи в лог, с возможностью задать шаблон сообщения</param>
    /// <param name="args">Объекты, которые содержат форматируемые элементы</param>
    public void Error(string message, params object[] args)
    {
        // This is formatted like Debug: the format is applied first, then the result becomes the
        // template.
        Log.Error(string.Format(message, args));
    }

    /// <summary>
    /// Переопределение записи в лог уровня "Error"
    /// </summary>
    /// <param name="exception">Объект исключения</param>
    /// <param name="message">Сообщение для записи в лог, с возможностью задать шаблон сообщения</param>
    public void Error(Exception exception, string message)
    {
        // The exception is attached to the event and shown by the {Exception} slot in the file
        // output.
        Log.Error(exception, message);
    }


    /// <summary>
    /// Переопределение записи в лог уровня "Info"
    /// </summary>
    /// <param name="message">Сообщение для записи в лог</param>
    public void Info(string message)
    {
        // Info maps to the Serilog Information level.
        Log.Information(message);
    }

    /// <summary>
    /// Переопределение записи в лог уровня "Info"
    /// </summary>
    /// <param name="message">Сообщение для записи в лог, с возможностью задать шаблон сообщения</param>
    /// <param name="args">Объекты, которые содержат форматируемые элементы</param>
    public void Info(string message, params object[] args)
    {
        // The message is formatted first and then used as the template.
        Log.Information(string.Format(message, args));
    }

    /// <summary>
    /// Переопределение записи в лог уровня "Trace"
    /// </summary>
    /// <param name="message">Сообщение для записи в лог</param>
    public void Trace(string message)
    {
        // Trace maps to Verbose, which reaches only the local file because the search sink starts
        // at Debug.
        Log.Verbose(message);
    }

    /// <summary>
    /// Переопределение записи в лог уровня "Trace"
    /// </summary>
    /// <param name="message">Сообщение для записи в лог, с возможностью задать шаблон сообщения</param>
    /// <param name="args">Объекты, которые содержат форматируемые элементы</param>
    public void Trace(string message, params object[] args)
    {
        // This is Verbose and file-only, and it is formatted before logging.
        Log.Verbose(string.Format(message, args));
    }

    /// <summary>
    /// Переопределение записи в лог уровня "Warning"
    /// </summary>
    /// <param name="message">Сообщение для записи в лог</param>
    public void Warn(string message)
    {
        // Warn maps to the Serilog Warning level.
        Log.Warning(message);
    }

    /// <summary>
    /// Переопределение записи в лог уровня "Warning"
    /// </summary>
    /// <param name="message">Сообщение для записи в лог, с возможностью задать шаблон сообщения</param>
    /// <param name="args">Объекты, которые содержат форматируемые элементы</param>
    public void Warn(string message, params object[] args)
    {
        // The message is formatted first and then used as the template.
        Log.Warning(string.Format(message, args));
    }

    /// <summary>
    /// Переопределение записи в лог уровня "Warning"
    /// </summary>
    /// <param name="ex">Объект исключения</param>
    /// <param name="message">Сообщение для записи в лог</param>
    public void Warn(Exception ex, string message)
    {
        // The exception is attached to the event, as with Error.
        Log.Warning(ex, message);
    }
}
