/*
 * Runs the window sequence. Startup shows the update window and runs its update command. When the
 * check completes, SignInAsync either reuses a saved client ticket and opens the mode window, or
 * opens the login window. Closed handlers shut the application down only when no next window is
 * due, which they judge from _signInStarted, Ticket and any open LoginModeView. On exit, manually
 * added platforms are written into Settings and saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Jalrorex.Logger;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Pelrovex.AppContext;
using Pelrovex.Authorization;
using Pelrovex.Authorization.Impersonation;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Common.Enums;
using Pelrovex.Common.Extensions;
using Pelrovex.DataContracts.Data;
using Pelrovex.Options;
using Pelrovex.Proxy.Notification;
using Pelrovex.Utils;
using Pelrovex.ViewModels;
using Pelrovex.Views;

namespace Pelrovex
{
    /// <summary>
    /// Приложение: порядок окон —
    /// проверка обновлений, вход (по сохранённому билету или в окне входа), окно режима.
    /// </summary>
    public partial class App : IApplication
    {
        /// <summary>
        /// Set when sign-in begins, so the update window's Closed handler does not shut down while
        /// the login or mode window follows.
        /// </summary>
        private bool _signInStarted;

        public Link42XmlSettings Settings { get; set; }

        public IAuthProvider AuthProvider { get; set; }

        public IList<InstalledProduct> Installed1CPlatforms { get; set; }

        /// <summary>
        /// Held only in memory while the application runs; OnExit turns each entry into an
        /// InstalledProduct with its path and version.
        /// </summary>
        public IList<OneSPlatform> ManuallyAddedPlatforms { get; } = new List<OneSPlatform>();

        /// <summary>
        /// A 64-bit OS offers both X86 and X64, any other only X86; a new array is built on each
        /// read.
        /// </summary>
        public IList<ApplicationBitDepthEnum> ApplicationBitDepth => Environment.Is64BitOperatingSystem
            ? new[] { ApplicationBitDepthEnum.X86, ApplicationBitDepthEnum.X64 }
            : new[] { ApplicationBitDepthEnum.X86 };

        public ITicket Ticket { get; set; }

        public GlobalSettings GlobalSettings { get; set; }

        public UpdateSettings UpdateSettings { get; set; }

        public Styles Styles { get; set; }

        public ServiceType ServiceType { get; set; }

        public IAccountUserImpersonateDataDto ImpersonationData { get; set; }

        public IServiceProvider ServiceProvider { get; set; }

        public IConfiguration Configuration { get; set; }

        public string GetTextLabel()
        {
            var user = ImpersonationData?.AccountUserProperties;
            // Without impersonation data this shows the context title; otherwise login and account
            // caption, e.g. login u1 and caption A give "u1 (A)".
            return user == null ? CurrentContext.Title : $"{user.Login} ({ImpersonationData.AccountProperties?.AccountCaption})";
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var updateViewModel = ServiceProvider.GetRequiredService<UpdateProgressViewModel>();
            // Sign-in starts only when the check reports completion, not when the window opens.
            updateViewModel.OnCheckingForUpdateCompleted += async (_, _) => await SignInAsync();
            var updateView = ServiceProvider.GetRequiredService<UpdateProgressView>();
            // Без обновления проверка открывает окно входа; иначе установщик продолжит в своём процессе
            updateView.Closed += (_, _) => { if (!_signInStarted) Shutdown(); };
            updateView.Show();
            updateViewModel.DoUpdateCmd.Execute(updateView);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (Settings != null)
            {
                Settings.ManuallyAddedPlatforms = ManuallyAddedPlatforms
                    .Select(platform => new InstalledProduct { Path = platform.PathToPlatform, Version = platform.VersionString })
                    .ToList();
                Settings.Save();
            }

            base.OnExit(e);
        }

        /// <summary>
        /// Клиентский режим входит по сохранённому билету, если он действителен; иначе окно входа
        /// </summary>
        private async Task SignInAsync()
        {
            _signInStarted = true;
            try
            {
                // Only Client mode tries the saved ticket; a null from Authorize, or any other
                // mode, falls through to the login window.
                if (GlobalSettings.AppMode == AppModes.Client && await AuthProvider.Authorize(ServiceType, GlobalSettings) is { } ticket)
                {
                    Ticket = ticket;
                    await ServiceProvider.GetRequiredService<IUserImpersonator>().Impersonate();
                    ShowModeView();
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any failure, Impersonate included, is logged with stack traces and shown to the
                // user, and the login window still opens.
                Logger42.GetLogger().Error(ex.GetFullInfo(true));
                MessageBoxNotification.ShowErrorBox(ex.GetMessage());
            }

            ServiceProvider.GetRequiredService<LoginModeView>().Show();
        }

        private void ShowModeView()
        {
            // Client mode gets ClientModeView; every other mode gets CloudModeView.
            Window view = GlobalSettings.AppMode == AppModes.Client
                ? ServiceProvider.GetRequiredService<ClientModeView>()
                : ServiceProvider.GetRequiredService<CloudModeView>();
            // Выход из учётной записи открывает окно входа до закрытия этого окна
            view.Closed += (_, _) => { if (!Windows.OfType<LoginModeView>().Any()) Shutdown(); };
            view.Show();
        }

        /// <summary>
        /// Окно входа начинает без билета; после входа окно режима открывается до его закрытия
        /// </summary>
        internal LoginModeView CreateLoginModeView(IServiceProvider provider)
        {
            // Clearing Ticket first lets the handlers tell a finished sign-in from a cancelled
            // one.
            Ticket = null;
            var view = new LoginModeView(provider.GetRequiredService<ILoginModeViewModel>());
            // Closing fires before Closed, so the mode window is already open when Closed checks
            // Ticket; a window closed without a ticket ends the application.
            view.Closing += (_, _) => { if (Ticket != null) ShowModeView(); };
            view.Closed += (_, _) => { if (Ticket == null) Shutdown(); };
            return view;
        }
    }
}
