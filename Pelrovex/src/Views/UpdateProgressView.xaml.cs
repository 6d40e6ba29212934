/*
 * An update progress window that binds the injected view model after loading XAML and implements
 * ICloseableIHidable instead of ICloseable.
 */
using Pelrovex.Interfaces;
using Pelrovex.ViewModels;

namespace Pelrovex.Views
{
    /// <summary>
    /// Логика взаимодействия для UpdateProgressView.xaml
    /// </summary>
    public partial class UpdateProgressView : ICloseableIHidable
    {
        public UpdateProgressView(IUpdateProgressViewModel updateProgressViewModel)
        {
            InitializeComponent();
            DataContext = updateProgressViewModel;
        }
    }
}
