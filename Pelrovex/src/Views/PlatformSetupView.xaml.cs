/*
 * A platform setup window that takes the concrete PlatformSetupViewModel, not an interface, and
 * binds it after loading XAML.
 */
using Pelrovex.Interfaces;
using Pelrovex.ViewModels;

namespace Pelrovex.Views
{
    /// <summary>
    /// Interaction logic for PlatformSetupView.xaml
    /// </summary>
    public partial class PlatformSetupView : ICloseable
    {
        public PlatformSetupView(PlatformSetupViewModel platformSetupViewModel)
        {
            InitializeComponent();
            DataContext = platformSetupViewModel;
        }
    }
}
