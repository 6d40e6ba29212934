/*
 * Lists the user's RDP sessions held by the model. The constructor starts a load, and the update
 * and close commands each await a model call and then replace the observable list with the model's
 * current list. Closing hands the whole displayed list to the model.
 */
using Pelrovex.DataContracts.Data;
using Pelrovex.Models;
using Pelrovex.Properties;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Pelrovex.Interfaces;

namespace Pelrovex.ViewModels
{
    public class RdpConnectionsViewModel : BindableBase, IRdpConnectionsViewModel
    {
        private readonly IRdpConnectionsModel _model;

        public ObservableCollection<UserRdpSessionsDTO> RdpSessionsList { get; } =
            new ObservableCollection<UserRdpSessionsDTO>();

        /// <summary>
        /// Each read of the property builds a new command.
        /// </summary>
        public ICommand UpdateCommand => new DelegateCommand(UpdateAction);

        private Visibility _loadingVisibility;
        public Visibility LoadingVisibility
        {
            get => _loadingVisibility;
            set
            {
                _loadingVisibility = value;
                RaisePropertyChanged(nameof(LoadingVisibility));
            }
        }

        /// <summary>
        /// An async void command: the model shows load errors itself, so the loading indicator is
        /// hidden after every load.
        /// </summary>
        private async void UpdateAction()
        {
            await _model.LoadRdpSessionListAsync();

            LoadingVisibility = Visibility.Collapsed;
            // Clear then AddRange replaces the shown items with the model's list rather than
            // merging them.
            RdpSessionsList.Clear();
            RdpSessionsList.AddRange(_model.RdpSessionsList);
        }

        public ICommand CloseCommand => new DelegateCommand(CloseAction);

        private async void CloseAction()
        {
            // Every displayed session is passed to the model, and the list is then refreshed from
            // the model's own list.
            await _model.CloseSessionsAsync(RdpSessionsList);
            RdpSessionsList.Clear();
            RdpSessionsList.AddRange(_model.RdpSessionsList);
        }

        /// <summary>
        /// The closeable comes in as the command parameter from the view.
        /// </summary>
        public ICommand CloseViewCmd => new DelegateCommand<ICloseable>(CloseViewAction);


        public RdpConnectionsViewModel(IRdpConnectionsModel rdpConnectionsModel)
        {
            _model = rdpConnectionsModel;

            // The async void load returns at its first await, so the constructor finishes before
            // the sessions arrive and the list fills later.
            UpdateAction();
        }

        private static void CloseViewAction(ICloseable closeable)
        {
            closeable.Close();
        }
    }
}
