/*
 * Edits the RDP resource items held in the application settings. The constructor copies the list
 * into an observable collection, so adding or removing items affects only the copy until OK writes
 * it back in order and closes; the item objects themselves are shared with the settings.
 */
using System.Collections.ObjectModel;
using Pelrovex.AppContext;
using Pelrovex.Interfaces;
using Pelrovex.Utils;
using Prism.Commands;
using Prism.Mvvm;

namespace Pelrovex.ViewModels
{
    public class RdpSettingsViewModel : BindableBase
    {
        public ObservableCollection<ResourceItem> ResourceItems { get; set; }

        public DelegateCommand<ICloseable> OkCommand
        {
            get => new DelegateCommand<ICloseable>(OkAction);
        }

        public DelegateCommand<ICloseable> CloseViewCmd { get; } =
            new DelegateCommand<ICloseable>(closeable => closeable.Close());

        public RdpSettingsViewModel()
        {
            ResourceItems =
                new ObservableCollection<ResourceItem>(CurrentContext.Application.Settings.RdpSettings.ResourceItems);
        }

        private void OkAction(ICloseable closeable)
        {
            // Clearing before re-adding makes the settings list match the edited collection,
            // including its order and any removals.
            CurrentContext.Application.Settings.RdpSettings.ResourceItems.Clear();

            foreach (var resource in ResourceItems)
            {
                CurrentContext.Application.Settings.RdpSettings.ResourceItems.Add(resource);
            }

            // Reuses the close command so OK and cancel close the window the same way.
            CloseViewCmd.Execute(closeable);
        }
    }
}
