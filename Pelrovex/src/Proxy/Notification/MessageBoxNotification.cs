/*
 * Shows modal message boxes captioned with CurrentContext.Title: an error box with an OK button,
 * and a Yes/No question whose MessageBoxResult the caller checks.
 */
using System.Windows;
using Pelrovex.AppContext;

namespace Pelrovex.Proxy.Notification
{
    /// <summary>
    /// Сообщения пользователю в окне сообщений с заголовком приложения
    /// </summary>
    public static class MessageBoxNotification
    {
        public static void ShowErrorBox(string text) =>
            MessageBox.Show(text, CurrentContext.Title, MessageBoxButton.OK, MessageBoxImage.Error);

        public static MessageBoxResult ShowQueryMessageBox(string text) =>
            MessageBox.Show(text, CurrentContext.Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
    }
}
