/*
 * An RDP settings window that takes the concrete RdpSettingsViewModel and binds it as data context
 * after loading XAML.
 */
using Pelrovex.Interfaces;
using Pelrovex.ViewModels;

namespace Pelrovex.Views
{
    /// <summary>
    /// Логика взаимодействия для RdpSettingsView.xaml
    /// </summary>
    public partial class RdpSettingsView : ICloseable
    {
        public RdpSettingsView(RdpSettingsViewModel rdpSettingViewModel)
        {
            InitializeComponent();
            DataContext = rdpSettingViewModel;
        }
    }
}
