/*
 * Gathers the 1C platforms for the settings window: a new collection copied from the application's
 * manually added platforms, and one built from the platforms found installed, each mapped to a
 * path and a version. Adding or removing items in Platforms does not change the application's own
 * list.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Pelrovex.AppContext;
using Pelrovex.ViewModels;

namespace Pelrovex.Models
{
    /// <summary>
    /// Платформы 1С: добавленные пользователем (редактируемая копия) и найденные установленными
    /// </summary>
    public class PlatformSetupModel
    {
        public PlatformSetupModel(ITreeViewItemDb treeViewItem)
        {
            TreeViewItem = treeViewItem;
            var application = CurrentContext.Application;
            Platforms = new ObservableCollection<OneSPlatform>(application.ManuallyAddedPlatforms);
            AutoPlatforms = new ObservableCollection<OneSPlatform>(application.Installed1CPlatforms.Select(product =>
                new OneSPlatform { PathToPlatform = product.Path, VersionString = product.Version }));
        }

        public ITreeViewItemDb TreeViewItem { get; }

        public ObservableCollection<OneSPlatform> Platforms { get; }

        public ObservableCollection<OneSPlatform> AutoPlatforms { get; }
    }
}
