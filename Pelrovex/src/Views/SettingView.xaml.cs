/*
 * A settings window that binds its view model and, however the window closes, runs that view
 * model's close-settings command with itself.
 */
using Pelrovex.Interfaces;
using Pelrovex.ViewModels;

namespace Pelrovex.Views
{
    /// <summary>
    /// Interaction logic for SettingView.xaml
    /// </summary>
    public partial class SettingView : ICloseable
    {
        public SettingView(SettingsViewModel settingsViewModel)
        {
            InitializeComponent();
            DataContext = settingsViewModel;
            Closed += (_, _) => settingsViewModel.CloseSettingsView.Execute(this);
        }
    }
}
