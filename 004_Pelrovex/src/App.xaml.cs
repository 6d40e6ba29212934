using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Jalrorex.Logger;
using Jalrorex.Logger.Serilog;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Pelrovex.AppContext;
using Pelrovex.Authorization;
using Pelrovex.Authorization.Impersonation;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Authorization.Tickets.Storage;
using Pelrovex.Common.Enums;
using Pelrovex.Common.Extensions;
using Pelrovex.DatabaseLauncher;
using Pelrovex.DataContracts.Data;
using Pelrovex.DataProviders;
using Pelrovex.Models;
using Pelrovex.Options;
using OptionsFactory = Microsoft.Extensions.Options.Options;
using Pelrovex.Proxy.Notification;
using Pelrovex.Services.AccountDatabaseServices;
using Pelrovex.Utils;
using Pelrovex.ViewModels;
using Pelrovex.Views;

namespace Pelrovex
{
    /// <summary>
    /// Приложение: настройки, контейнер зависимостей и порядок окон —
    /// проверка обновлений, вход (по сохранённому билету или в окне входа), окно режима.
    /// </summary>
    public partial class App : IApplication
    {
        private bool _signInStarted;

        public Link42XmlSettings Settings { get; set; }

        public IAuthProvider AuthProvider { get; set; }

        public IList<InstalledProduct> Installed1CPlatforms { get; set; }

        public IList<OneSPlatform> ManuallyAddedPlatforms { get; } = new List<OneSPlatform>();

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
            return user == null ? CurrentContext.Title : $"{user.Login} ({ImpersonationData.AccountProperties?.AccountCaption})";
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Configuration = new ConfigurationBuilder()
                .SetBasePath(System.AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();
            SerilogConfig.ConfigureSerilog(new LocalLogsConfigDto("logs/Pelrovex.log"),
                Configuration.GetSection("ElasticConfig").Get<ElasticConfigDto>());

            // Каждая секция читается один раз; окна получают те же объекты через IOptions
            GlobalSettings = Configuration.GetSection(nameof(GlobalSettings)).Get<GlobalSettings>();
            UpdateSettings = Configuration.GetSection(nameof(UpdateSettings)).Get<UpdateSettings>();
            Styles = Configuration.GetSection(nameof(Styles)).Get<Styles>();
            ServiceType = Configuration.GetSection(nameof(ServiceType)).Get<ServiceType>();
            ServiceProvider = ConfigureServices(new ServiceCollection()).BuildServiceProvider();
            Logger42.Init(ServiceProvider);
            CurrentContext.SetIsRemoteAppMode(GlobalSettings.AppMode == AppModes.Rdp);
            AuthProvider = ServiceProvider.GetRequiredService<IAuthProvider>();

            Settings = Link42XmlSettings.Load();
            ManuallyAddedPlatforms.AddRange(Settings.ManuallyAddedPlatforms.Select(product =>
                new OneSPlatform { PathToPlatform = product.Path, VersionString = product.Version }));
            Installed1CPlatforms = InstalledProduct.Find1CPlatforms();

            var updateViewModel = ServiceProvider.GetRequiredService<UpdateProgressViewModel>();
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
                Logger42.GetLogger().Error(ex.GetFullInfo(true));
                MessageBoxNotification.ShowErrorBox(ex.GetMessage());
            }

            ServiceProvider.GetRequiredService<LoginModeView>().Show();
        }

        private void ShowModeView()
        {
            Window view = GlobalSettings.AppMode == AppModes.Client
                ? ServiceProvider.GetRequiredService<ClientModeView>()
                : ServiceProvider.GetRequiredService<CloudModeView>();
            // Выход из учётной записи открывает окно входа до закрытия этого окна
            view.Closed += (_, _) => { if (!Windows.OfType<LoginModeView>().Any()) Shutdown(); };
            view.Show();
        }

        /// <summary>
        /// Окно входа начинает без билета; закрытое после входа, оно открывает окно режима
        /// </summary>
        private LoginModeView CreateLoginModeView(IServiceProvider provider)
        {
            Ticket = null;
            var view = new LoginModeView(provider.GetRequiredService<ILoginModeViewModel>());
            view.Closed += (_, _) =>
            {
                if (Ticket == null)
                    Shutdown();
                else
                    ShowModeView();
            };
            return view;
        }

        private IServiceCollection ConfigureServices(IServiceCollection services)
        {
            services.AddSingleton(OptionsFactory.Create(GlobalSettings));
            services.AddSingleton(OptionsFactory.Create(ServiceType));
            services.AddSingleton(OptionsFactory.Create(UpdateSettings));
            services.AddSingleton(OptionsFactory.Create(Styles));

            services.AddSingleton<IApplication>(this);
            services.AddSingleton<ILogger42, SerilogLogger42>();
            services.AddTransient<ITicket, Ticket>();
            services.AddSingleton<ISecureTicketStorage, SecureTicketStorage>();
            services.AddSingleton<ILocalDbDataProvider>(_ => new LocalDbDataProvider());
            services.AddSingleton<IAccountDatabaseLauncher, AccountDatabaseCloudLauncher>();
            services.AddSingleton<IRemoteAccountDatabaseService, RemoteAccountDatabaseService>();
            services.AddSingleton<ILocalAccountDatabaseService, LocalAccountDatabaseService>();

            if (GlobalSettings.AppMode == AppModes.Client)
            {
                services.AddSingleton<IAuthProvider, ClientModePersistentAuthProvider>();
                services.AddSingleton<IUserImpersonator, ClientUserImpersonatorByToken>();
                services.AddSingleton<IClientModeModel, ClientModeModel>();
                services.AddSingleton<IInteractiveModeModel>(provider => provider.GetRequiredService<IClientModeModel>());
                services.AddTransient<IClientModeViewModel, ClientModeViewModel>();
                services.AddTransient<ClientModeView>();
            }
            else
            {
                services.AddSingleton<IAuthProvider, CloudModeAuthProvider>();
                services.AddSingleton<IUserImpersonator, CloudUserImpersonator>();
                services.AddSingleton<ICloudModeModel, CloudModeModel>();
                services.AddSingleton<IInteractiveModeModel>(provider => provider.GetRequiredService<ICloudModeModel>());
                services.AddTransient<ICloudModeViewModel, CloudModeViewModel>();
                services.AddTransient<CloudModeView>();
            }

            services.AddTransient<ILoginModeModel, LoginModeModel>();
            services.AddTransient<ILoginModeViewModel, LoginModeViewModel>();
            services.AddTransient(CreateLoginModeView);

            services.AddTransient<IRdpConnectionsModel, RdpConnectionsModel>();
            services.AddTransient<IRdpConnectionsViewModel, RdpConnectionsViewModel>();
            services.AddTransient<RdpConnectionsView>();
            services.AddTransient<RdpSettingsViewModel>();
            services.AddTransient<RdpSettingsView>();

            services.AddSingleton<UpdateProgressModel>();
            services.AddSingleton<UpdateProgressViewModel>();
            services.AddSingleton<IUpdateProgressViewModel>(provider => provider.GetRequiredService<UpdateProgressViewModel>());
            services.AddSingleton<UpdateProgressView>();
            return services;
        }
    }
}
