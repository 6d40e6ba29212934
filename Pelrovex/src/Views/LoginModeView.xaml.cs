/*
 * A login window that binds its view model and forwards password changes to that view model's
 * command, since WPF's PasswordBox password can't be data-bound.
 */
using Pelrovex.Interfaces;
using Pelrovex.ViewModels;

namespace Pelrovex.Views
{
    /// <summary>
    /// Логика взаимодействия для LoginModeView.xaml
    /// </summary>
    public partial class LoginModeView : ICloseable
    {
        public LoginModeView(ILoginModeViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>
        /// Does nothing when the data context isn't a LoginModeViewModel; the cast assumes the
        /// sender is a PasswordBox.
        /// </summary>
        private void OnPasswordChanged(object sender, System.Windows.RoutedEventArgs e) => (DataContext as LoginModeViewModel)?.PasswordChangedCommand.Execute((System.Windows.Controls.PasswordBox)sender);
    }
}
