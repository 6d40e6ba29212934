using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Pelrovex.Common.CustomStructure;
using Pelrovex.DataContracts.Data;
using Pelrovex.Helpers;

namespace Pelrovex.AppContext
{
    /// <summary>
    /// Содержит контекст текущего запуска приложения,
    /// т.е. всех компонент приложения: авторизацию,
    /// текущего пользователя (его баланс, группы в которые он входит и т.д.),
    /// параметры и флаги приложения.
    /// </summary>
    public static class CurrentContext
    {
        /// <summary>
        /// Список баз, к которым есть доступ в облаке.
        /// </summary>
        public static ConcurrentHashSet<IAccountDatabasePropertiesDTO> CloudDatabasesList { get; set; } = new ConcurrentHashSet<IAccountDatabasePropertiesDTO>();

        /// <summary>
        /// Исключение, когда не удалось получить данные пользователя из облака.
        /// </summary>
        public static Exception LastImpersonationException { get; set; } = null;

        /// <summary>
        /// Является ли текущий режим запущенного 
        /// приложение предназначенного для удаленного подключения
        /// </summary>
        public static bool IsRemoteAppMode { get; private set; }

        /// <summary>
        /// Экземпляр текущего приложения.
        /// </summary>
        public static IApplication Application { get; set; }

        /// <summary>
        /// Загаловок приложения с версией
        /// </summary>
        public static string Title
        {
            get
            {
                // The title is read from the executing assembly's version resource each time it is
                // accessed.
                var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                var appName = versionInfo.ProductName;
                var appVersion = versionInfo.ProductVersion;
                return appName + " (версия " + appVersion + ")";
            }
        }

        /// <summary>
        /// Разлогинивает пользователя.
        /// </summary>
        public static async Task Logout()
        {
            // Remote sessions are dropped before the auth provider logs out, while the ticket is
            // still available for that request.
            await DropActiveRdpSessions();

            await Application.AuthProvider.LogoutAsync();
        }

        /// <summary>
        /// Закрываем все активные RDP-сессии (SPLIT-1388)
        /// </summary>
        private static async Task DropActiveRdpSessions()
        {
            // Application and its Ticket must already be set.
            var baseAddress = Application.Ticket.IssuedBy;

            try
            {
                // No query parameters are sent, and the response text is ignored.
                await HttpClientHelper.GetAsStringAsync(
                    new Uri(baseAddress, "/api_v2/CloudTerminalServers/DropUserRdpSessions"), 
                    null,
                    Application.GlobalSettings.AppMode);
            }
            catch (Exception)
            {
                // A failure is only shown to the user in a modal box. Logout then continues.
                MessageBox.Show(Properties.Resources.CurrentContext_DropActiveRdpSessions_Failed_to_complete_active_RDP_sessions, 
                    Title, 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Создает новый экземпляр программы.
        /// </summary>
        /// <typeparam name="T">Тип приложения.</typeparam>
        /// <returns>Экземпляр приложения.</returns>
        public static IApplication CreateApp<T>()
            where T : IApplication, new()
        {
            var app = new T();
            // The app is initialized before it is published, so Application never holds an
            // uninitialized instance.
            app.InitializeComponent();
            Application = app;

            return app;
        }

        /// <summary>
        /// Устанавливает необходимый флаг окружения запущенного приложения
        /// </summary>
        /// <param name="isRemoteAppMode">Признак принадлежности к приложению для удаленного подключения</param>
        public static void SetIsRemoteAppMode(bool isRemoteAppMode)
        {
            IsRemoteAppMode = isRemoteAppMode;
        }
    }
}
