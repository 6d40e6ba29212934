/*
 * Sets the injected view model as data context before loading XAML, so bindings see it as soon as
 * they are created.
 */
using Pelrovex.ViewModels;

namespace Pelrovex.Views
{
    /// <summary>
    /// Логика взаимодействия для DatabaseInfoView.xaml
    /// </summary>
    public partial class DatabaseInfoView
    {
        public DatabaseInfoView(IDatabaseInfoViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
