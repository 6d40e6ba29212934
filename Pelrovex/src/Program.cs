/*
 * Starts the application: it reads appsettings.json, configures logging, binds the settings
 * sections and builds the dependency container for the configured mode. It then creates the
 * application object, fills it with settings, services and 1C platform lists, and runs it,
 * returning its exit code. Logging is set up before the container and the application exist, and
 * the application must exist before anything resolves IApplication.
 */
using System;
using System.Linq;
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
using Pelrovex.DataProviders;
using Pelrovex.Models;
using Pelrovex.Options;
using OptionsFactory = Microsoft.Extensions.Options.Options;
using Pelrovex.Services.AccountDatabaseServices;
using Pelrovex.Utils;
using Pelrovex.ViewModels;
using Pelrovex.Views;

namespace Pelrovex
{
    public static class Program
    {
        /// <summary>
        /// Точка входа: настройки, журнал, контейнер зависимостей; затем приложение с ними запускается
        /// </summary>
        [STAThread]
        public static int Main()
        {
            // AddJsonFile without the optional flag throws if appsettings.json is missing from the
            // application folder.
            var configuration = new ConfigurationBuilder()
                .SetBasePath(System.AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();
            SerilogConfig.ConfigureSerilog(new LocalLogsConfigDto("logs/Pelrovex.log"),
                configuration.GetSection("ElasticConfig").Get<ElasticConfigDto>());

            // Каждая секция читается один раз; окна получают те же объекты через IOptions
            var globalSettings = configuration.GetSection(nameof(GlobalSettings)).Get<GlobalSettings>();
            var updateSettings = configuration.GetSection(nameof(UpdateSettings)).Get<UpdateSettings>();
            var styles = configuration.GetSection(nameof(Styles)).Get<Styles>();
            var serviceType = configuration.GetSection(nameof(ServiceType)).Get<ServiceType>();
            var services = new ServiceCollection();
            // Each settings object is wrapped in IOptions, whose Value is the same instance Main
            // also stores on the application.
            services.AddSingleton(OptionsFactory.Create(globalSettings));
            services.AddSingleton(OptionsFactory.Create(serviceType));
            services.AddSingleton(OptionsFactory.Create(updateSettings));
            services.AddSingleton(OptionsFactory.Create(styles));
            // Client mode selects the client registrations, and every other AppMode, Rdp included,
            // gets the cloud mode ones. A missing GlobalSettings section binds to null, and
            // reading AppMode then throws.
            var serviceProvider = ConfigureServices(services, globalSettings.AppMode).BuildServiceProvider();
            Logger42.Init(serviceProvider);
            CurrentContext.SetIsRemoteAppMode(globalSettings.AppMode == AppModes.Rdp);

            var app = CurrentContext.CreateApp<App>();
            app.ServiceProvider = serviceProvider;
            app.Configuration = configuration;
            app.GlobalSettings = globalSettings;
            app.ServiceType = serviceType;
            app.UpdateSettings = updateSettings;
            app.Styles = styles;
            app.AuthProvider = serviceProvider.GetRequiredService<IAuthProvider>();
            app.Settings = Link42XmlSettings.Load();
            // Platforms saved in the settings file are added to the application's list, which
            // PlatformSetupModel later copies for the settings window.
            app.ManuallyAddedPlatforms.AddRange(app.Settings.ManuallyAddedPlatforms.Select(product =>
                new OneSPlatform { PathToPlatform = product.Path, VersionString = product.Version }));
            app.Installed1CPlatforms = InstalledProduct.Find1CPlatforms();
            // The value returned by Run becomes the process exit code.
            return app.Run();
        }

        private static IServiceCollection ConfigureServices(IServiceCollection services, AppModes appMode)
        {
            // The factory runs on the first request and returns whatever
            // CurrentContext.Application holds at that moment, so IApplication must not be
            // resolved before CreateApp in Main.
            services.AddSingleton(_ => CurrentContext.Application);
            services.AddSingleton<ILogger42, SerilogLogger42>();
            // This is transient, so each resolution yields a new Ticket.
            services.AddTransient<ITicket, Ticket>();
            services.AddSingleton<ISecureTicketStorage, SecureTicketStorage>();
            services.AddSingleton<ILocalDbDataProvider>(_ => new LocalDbDataProvider());
            services.AddSingleton<IAccountDatabaseLauncher, AccountDatabaseCloudLauncher>();
            services.AddSingleton<IRemoteAccountDatabaseService, RemoteAccountDatabaseService>();
            services.AddSingleton<ILocalAccountDatabaseService, LocalAccountDatabaseService>();

            if (appMode == AppModes.Client)
            {
                services.AddSingleton<IAuthProvider, ClientModePersistentAuthProvider>();
                services.AddSingleton<IUserImpersonator, ClientUserImpersonatorByToken>();
                services.AddSingleton<IClientModeModel, ClientModeModel>();
                // IInteractiveModeModel forwards to the same singleton as the mode interface, so
                // TreeViewItemDb.Launch and the mode view model share one model instance.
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
            // The App instance builds the login view itself, so this registration needs
            // CurrentContext.Application to be an App.
            services.AddTransient(provider => ((App)CurrentContext.Application).CreateLoginModeView(provider));

            services.AddTransient<IRdpConnectionsModel, RdpConnectionsModel>();
            services.AddTransient<IRdpConnectionsViewModel, RdpConnectionsViewModel>();
            services.AddTransient<RdpConnectionsView>();
            services.AddTransient<RdpSettingsViewModel>();
            services.AddTransient<RdpSettingsView>();

            // The update window chain is registered as singletons, and IUpdateProgressViewModel
            // forwards to the same UpdateProgressViewModel, so every request gets one shared view
            // and one shared state.
            services.AddSingleton<UpdateProgressModel>();
            services.AddSingleton<UpdateProgressViewModel>();
            services.AddSingleton<IUpdateProgressViewModel>(provider => provider.GetRequiredService<UpdateProgressViewModel>());
            services.AddSingleton<UpdateProgressView>();
            return services;
        }
    }
}
