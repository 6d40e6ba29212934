/*
 * A client-mode window that keeps one instance open: each new instance closes the previous one
 * through that window's view model close command, then takes its place and binds its own view
 * model.
 */
using System.Windows;
using Pelrovex.Interfaces;
using Pelrovex.ViewModels;

namespace Pelrovex.Views
{
    /// <summary>
    /// Логика взаимодействия для ClientModeView.xaml
    /// </summary>
    public partial class ClientModeView : ICloseable
    {
        /// <summary>
        /// Static, so it is shared across instances; it holds the latest window, which the next
        /// constructor closes.
        /// </summary>
        private static ClientModeView? _prevClientModeView;

        public ClientModeView(IClientModeViewModel viewModel)
        {
            InitializeComponent();
            ((IClientModeViewModel?)_prevClientModeView?.DataContext)?.CloseViewCmd?.Execute(_prevClientModeView);
            _prevClientModeView = this;
            DataContext = viewModel;
        }
    }
}
