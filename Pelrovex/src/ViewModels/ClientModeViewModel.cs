/*
 * Connects the client-mode commands to the client model and to dialog windows taken from the
 * service provider. Launching RDP, opening account databases and opening the billing page go to
 * the model. The RDP settings and RDP connections windows are resolved from dependency injection
 * and shown modally. Logout runs in a fixed order: show the global animation, close the WebSocket
 * connection, await the model's logout, show the login window, then close this view. The
 * visibility properties raise change notifications so bound controls update.
 */
using System.Windows;
using System.Windows.Input;
using Pelrovex.Authorization.Impersonation;
using Pelrovex.DataContracts.Data;
using System.Threading.Tasks;
using Pelrovex.Interfaces;
using Pelrovex.Models;
using Pelrovex.Options;
using Pelrovex.ViewModels.Base;
using Pelrovex.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Prism.Commands;
using System;
using System.Security.Cryptography.X509Certificates;
using Pelrovex.Common.Enums;
using Pelrovex.WebSocketConnection;

namespace Pelrovex.ViewModels
{
    public class ClientModeViewModel : BaseViewModel, IClientModeViewModel
    {
        private readonly IClientModeModel _clientModel;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Defaults to false, while the remote counterpart below defaults to true.
        /// </summary>
        private bool _localItemsVisibility;
        public DelegateCommand RunRdpSettingsViewCmd { get; }
        public DelegateCommand RunRdpConnectionsViewCmd { get; }
        public DelegateCommand RunRdpCmd { get; }
        public DelegateCommand RunCpAccountDatabasesCmd { get; }

        /// <summary>
        /// Starts hidden; the setter raises a change notification so a bound animation control
        /// follows it.
        /// </summary>
        private Visibility _isAnimationVisible = Visibility.Hidden;
        public Visibility IsAnimationVisible
        {
            get {  return _isAnimationVisible; }
            set { _isAnimationVisible = value; RaisePropertyChanged(nameof(IsAnimationVisible)); }
        }

        private async Task RunRdpAction()
        {
            await _clientModel.RunRdp();
        }

        private bool _remoteItemsVisibility = true;

        public ClientModeViewModel(IClientModeModel model, IOptions<ServiceType> serviceType, IServiceProvider provider, IUserImpersonator userImpersonator,
        IOptions<GlobalSettings> settings, IOptions<Styles> styles)
            : base(model, userImpersonator, settings, serviceType, styles)
        {
            _clientModel = model;
            _serviceProvider = provider;
            // Reads serviceType.Value at run time, so the current service settings are used on each
            // run.
            OpenBillingAccountsPageCmd = new DelegateCommand(() => Model.OpenBillingAccountsPageAction(serviceType.Value));
            // Passes the provider captured here, so logout resolves the login window from the same
            // container that built this view model.
            LogoutCmd = new DelegateCommand<ICloseable>(async closeable => await LogoutAction(closeable, provider));
            RunRdpSettingsViewCmd = new DelegateCommand(RunRdpSettingsViewAction);
            RunRdpConnectionsViewCmd = new DelegateCommand(RunRdpConnectionsViewAction);
            // The lambda awaits the model call, so the RDP launch finishes on the model's own
            // schedule rather than blocking the command.
            RunRdpCmd = new DelegateCommand(async () => await RunRdpAction());
            RunCpAccountDatabasesCmd = new DelegateCommand(() => RunCpAccountDatabasesAction(serviceType.Value));
        }

        private void RunCpAccountDatabasesAction(ServiceType serviceType)
        {
            _clientModel.RunCpAccountDatabase(serviceType);
        }

        public void RunRdpSettingsViewAction()
        {
            // GetRequiredService throws if the view isn't registered; ShowDialog blocks here until
            // the dialog is closed.
            _serviceProvider.GetRequiredService<RdpSettingsView>().ShowDialog();
        }

        public void RunRdpConnectionsViewAction()
        {
            _serviceProvider.GetRequiredService<RdpConnectionsView>().ShowDialog();
        }

        public ICommand OpenBillingAccountsPageCmd { get; }
        public ICommand LogoutCmd { get; }

        private async Task LogoutAction(ICloseable closeable, IServiceProvider serviceProvider)
        {
            // The animation is shown first so it stays visible during the awaited logout.
            GlobalAnimationVisible = Visibility.Visible;
            // The connection is closed before the model logs out.
            WsConnectionProvider.CloseConnection();
            await _clientModel.Logout();
            // The login window is shown before this view closes; the null-forgiving operator means
            // a missing registration fails here with a NullReferenceException.
            serviceProvider.GetService<LoginModeView>()!.Show();
            // Uses the base view model's close command on the window passed in to LogoutCmd.
            CloseViewCmd.Execute(closeable);
        }

        public bool RemoteItemsVisibility
        {
            get => _remoteItemsVisibility;
            set { _remoteItemsVisibility = value; RaisePropertyChanged(nameof(RemoteItemsVisibility)); }
        }

        public bool LocalItemsVisibility
        {
            get => _localItemsVisibility;
            set { _localItemsVisibility = value; RaisePropertyChanged(nameof(LocalItemsVisibility)); }
        }
    }
}
