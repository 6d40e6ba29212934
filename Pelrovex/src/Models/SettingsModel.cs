/*
 * Holds the launch settings of one database while its settings window is open and saves them back.
 * The constructor pauses the local database refresh through the view model, and the refresh stays
 * paused until RestoreRefreshing is called. SaveSettings always applies the bit depth locally; for
 * cloud databases it also sends each changed setting to the cloud API before copying that setting
 * into the database object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Newtonsoft.Json;
using Pelrovex.AppContext;
using Pelrovex.Common.Enums;
using Pelrovex.Common.Extensions;
using Pelrovex.DataContracts.Data;
using Pelrovex.Helpers;
using Pelrovex.Proxy.Notification;
using Pelrovex.Utils;
using Pelrovex.ViewModels;
using Pelrovex.ViewModels.Base;

namespace Pelrovex.Models
{
    /// <summary>
    /// Настройки запуска выбранной базы. Пока окно настроек открыто,
    /// обновление списка локальных баз приостановлено.
    /// </summary>
    public class SettingsModel
    {
        /// <summary>
        /// The view model whose local database refresh this model pauses and resumes.
        /// </summary>
        private readonly BaseViewModel _viewModel;
        private readonly PlatformSetupModel _platforms;

        public SettingsModel(ITreeViewItemDb treeViewItem, BaseViewModel viewModel)
        {
            TreeViewItem = treeViewItem;
            _viewModel = viewModel;
            _platforms = new PlatformSetupModel(treeViewItem);
            _viewModel.RestoreLocalDbRefreshing(false);

            var database = treeViewItem.ObjectModel;
            // This is null when there is no impersonation data, in which case all three versions
            // carry a null Version string.
            var segment = CurrentContext.Application.ImpersonationData?.SegmentData;
            // The three segment versions in display order are V82 stable, V83 alpha and V83
            // stable; their numbers come from the segment data.
            var versions = new List<OneSVersionsModel>
            {
                new OneSVersionsModel { PlatformType = PlatformType.V82, DistributionType = DistributionType.Stable, Version = segment?.Stable82Version },
                new OneSVersionsModel { PlatformType = PlatformType.V83, DistributionType = DistributionType.Alpha, Version = segment?.Alpha83Version },
                new OneSVersionsModel { PlatformType = PlatformType.V83, DistributionType = DistributionType.Stable, Version = segment?.Stable83Version }
            };
            Source = CollectionViewSource.GetDefaultView(versions);
            // For a cloud database, the first segment version that IsEqualVersion matches becomes
            // the active one. Local databases and unmatched cloud databases get null, which hides
            // the version number and makes SaveSettings skip the version step.
            ActiveVersion = treeViewItem.IsRemoteDb ? versions.FirstOrDefault(database.IsEqualVersion) : null;

            LaunchType = database.GetLaunchType();
            LaunchParameters = database.LaunchParameters;
            SelectedApplication1CBitDepth = database.Application1CBitDepth;
            ApplicationBitDepth = new ObservableCollection<ApplicationBitDepthEnum>(CurrentContext.Application.ApplicationBitDepth);
        }

        public ITreeViewItemDb TreeViewItem { get; }

        public ObservableCollection<OneSPlatform> Platforms => _platforms.Platforms;

        public ObservableCollection<OneSPlatform> AutoPlatforms => _platforms.AutoPlatforms;

        /// <summary>
        /// Версии платформы сегмента (<see cref="OneSVersionsModel"/>)
        /// </summary>
        public ICollectionView Source { get; }

        public ObservableCollection<ApplicationBitDepthEnum> ApplicationBitDepth { get; }

        public LaunchType LaunchType { get; set; }

        public OneSVersionsModel ActiveVersion { get; set; }

        public string LaunchParameters { get; set; }

        public ApplicationBitDepthEnum SelectedApplication1CBitDepth { get; set; }

        /// <summary>
        /// Выбор версии платформы: только для облачных баз не на разделителях
        /// </summary>
        public Visibility DistributiveSelectorVisibility =>
            TreeViewItem.IsRemoteDb && TreeViewItem.ObjectModel.DelimiterInfo == null ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DistributiveSelectorLabelVisibility => DistributiveSelectorVisibility;

        /// <summary>
        /// Номер версии показывается, когда версия базы найдена среди версий сегмента
        /// </summary>
        public Visibility DistributiveVersionVisibility => ActiveVersion != null ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Возобновляет обновление списка локальных баз
        /// </summary>
        public void RestoreRefreshing() => _viewModel.RestoreLocalDbRefreshing(true);

        /// <summary>
        /// Отправляет в облако изменённые настройки облачной базы и записывает их в базу списка
        /// </summary>
        public async Task SaveSettings()
        {
            var database = TreeViewItem.ObjectModel;
            // The bit depth is stored in the database object for every database, before the return
            // for local databases, and it is never sent to the cloud.
            database.Application1CBitDepth = SelectedApplication1CBitDepth;
            if (!TreeViewItem.IsRemoteDb)
                return;

            try
            {
                if (LaunchType != database.GetLaunchType())
                {
                    var request = new PostRequestLaunchTypeDTO
                    {
                        AccountDatabaseID = database.ID,
                        LaunchType = (int)LaunchType,
                        AccountUserId = CurrentContext.Application.ImpersonationData.AccountUserProperties.Id
                    };
                    // Типы запуска вне допустимых сервисом хранятся только в клиенте
                    if (request.IsValid)
                        await PostAsync("ChangeLaunchType", request);
                    database.LaunchType = (int)LaunchType;
                }

                // This step is skipped when no segment version matched or when the selection
                // equals the database's current version.
                if (ActiveVersion != null && !database.IsEqualVersion(ActiveVersion))
                {
                    var applicationName = ActiveVersion.PlatformType.GetDisplayName();
                    var distributionType = ActiveVersion.DistributionType.ToString();
                    // Both requests must succeed before the local name and distribution type
                    // change. If the second request fails, the first is already applied in the
                    // cloud while the database object keeps its old values.
                    await PostAsync("ChangeApplicationName", new PostRequestAppNameDTO { AccountDatabaseID = database.ID, ApplicationName = applicationName });
                    await PostAsync("ChangeDistributiveType", new PostRequestSetDistributiveTypeDTO { AccountDatabaseID = database.ID, DistributiveType = distributionType });
                    database.ApplicationName = applicationName;
                    database.DistributionType = distributionType;
                }

                // Null and empty launch parameters count as equal, so clearing an already empty
                // field sends nothing.
                if ((LaunchParameters ?? string.Empty) != (database.LaunchParameters ?? string.Empty))
                {
                    await PostAsync("ChangeLaunchParameters", new AccountDatabaseLaunchParametersDTO(LaunchParameters, database.ID));
                    database.LaunchParameters = LaunchParameters;
                }
            }
            catch (Exception ex)
            {
                // A failing request stops the remaining steps, while steps already finished keep
                // both their cloud and local changes. The error is shown in a message box instead
                // of being thrown.
                MessageBoxNotification.ShowErrorBox(ex.GetMessage());
            }
        }

        /// <summary>
        /// The action is resolved relative to the ticket's IssuedBy address by standard URI rules.
        /// For a base path /a/b, the result is /a/api_v2/AccountDatabases/ChangeLaunchType, because
        /// the last segment without a trailing slash is replaced. The callers do not use the
        /// response text.
        /// </summary>
        private static Task<string> PostAsync(string action, object request) =>
            HttpClientHelper.PostAsStringAsync(new Uri(CurrentContext.Application.Ticket.IssuedBy, $"api_v2/AccountDatabases/{action}"),
                JsonConvert.SerializeObject(request), "application/json", CurrentContext.Application.GlobalSettings.AppMode);
    }
}
