/*
 * Three notifications, each keyed by database name: end, error and reload.
 */
namespace Pelrovex.Proxy.Notification
{
    public interface INotification
    {
        void NotificationEndLinkEvent(string dbName);
        void NotificationErrorLinkEvent(string dbName);
        void NotificationReloadLinkEvent(string dbName);
    }
}
