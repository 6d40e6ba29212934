/*
 * A cloud-mode window that binds the injected view model as its data context after its XAML
 * components load.
 */
using System.Windows;
using Pelrovex.Interfaces;
using Pelrovex.ViewModels;

namespace Pelrovex.Views
{
    /// <summary>
    /// Логика взаимодействия для CloudModeView.xaml
    /// </summary>
    public partial class CloudModeView : ICloseable
    {
        public CloudModeView(ICloudModeViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
