/*
 * An RDP connections window that lists session rows and shows in bold the row whose session ID
 * matches the Terminal Services session this process runs in.
 */
using System.Windows;
using System.Windows.Controls;
using Pelrovex.DataContracts.Data;
using Cassia;
using Pelrovex.Interfaces;
using Pelrovex.ViewModels;

namespace Pelrovex.Views
{
    /// <summary>
    /// Логика взаимодействия для RdpConnectionsView.xaml
    /// </summary>
    public partial class RdpConnectionsView: ICloseable
    {
        private readonly int _sessionID;
        private readonly TerminalServicesManager _tsManager = new TerminalServicesManager();
        
        public RdpConnectionsView(IRdpConnectionsViewModel rdpConnectionsViewModel)
        {
            // Read once here, so rows are compared with the session that was current when the
            // window opened.
            _sessionID = _tsManager.CurrentSession.SessionId;
            DataContext = rdpConnectionsViewModel;
            InitializeComponent();
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // The cast assumes each grid item is a UserRdpSessionsDTO; any other item type throws.
            var row = (UserRdpSessionsDTO)e.Row.Item;
            // Both weights are assigned because the grid can reuse row containers, which would
            // otherwise keep a stale bold.
            e.Row.FontWeight = row.UserRdpSessionID == _sessionID ? FontWeights.Bold : FontWeights.Normal;
        }
    }
}
