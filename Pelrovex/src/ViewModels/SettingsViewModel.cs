/*
 * Backs the database settings dialog. The constructor copies launch type, platform version, launch
 * parameters and bit depth from a SettingsModel into local fields that the view edits. Most other
 * properties read straight through to the model, its tree item or the global application mode.
 * Setting LaunchType recomputes the two warning captions for web and thin-web launch from the
 * cloud mode and whether the database is published. OkCmd writes the copied values back to the
 * model, saves and closes, so closing any other way leaves the model's values as they were; every
 * close path calls RestoreRefreshing on the model.
 */
using Pelrovex.Common.Enums;
using Pelrovex.Helpers;
using Pelrovex.Interfaces;
using Pelrovex.Models;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Pelrovex.Common;
using Pelrovex.Utils;
using Pelrovex.Views;

namespace Pelrovex.ViewModels
{
    public class SettingsViewModel : BindableBase
    {
        /// <summary>
        /// Supplies the initial values and receives them on save; many getters dereference its
        /// TreeViewItem and ObjectModel with no null checks, so both must be set.
        /// </summary>
        public readonly SettingsModel Model;
        private string _webClientLaunchCaption;
        private string _thinWebClientLaunchCaption;
        private LaunchType _launchType;
        private OneSVersionsModel _activeVersion;
        private string _launchParameters;
        private ApplicationBitDepthEnum _selectedApplication1CBitDepth;

        public ObservableCollection<OneSPlatform> Platforms
        {
            get { return Model.Platforms; }
        }

        public ObservableCollection<OneSPlatform> AutoPlatforms
        {
            get { return Model.AutoPlatforms; }
        }

        public string CaptionDb
        {
            get { return Model.TreeViewItem.ObjectModel.Caption; }
        }

        public string PathDb
        {
            get { return Model.TreeViewItem.ObjectModel.GetRepresentationPathDb(); }
        }

        public bool ThinWebClientLaunchAllowed
        {
            get { return Model.TreeViewItem.ObjectModel.IsPublished; }
        }
        public string WebClientLaunchCaption
        {
            get { return _webClientLaunchCaption; }
            set
            {
                _webClientLaunchCaption = value;
                RaisePropertyChanged(nameof(WebClientLaunchCaption));
            }
        }

        public string ThinWebClientLaunchCaption
        {
            get { return _thinWebClientLaunchCaption; }
            set
            {
                _thinWebClientLaunchCaption = value;
                RaisePropertyChanged(nameof(ThinWebClientLaunchCaption));
            }
        }

        /// <summary>
        /// Keys are (launch type, cloud mode, database published); a hit means the chosen launch
        /// needs publication, and the value names that launch in the save-time warning. Every key
        /// has published set to false, so a published database never matches; ThinClient is listed
        /// for both modes, Web only outside cloud mode.
        /// </summary>
        private readonly Dictionary<(LaunchType, bool, bool), string> _mapLaunchTypeWithParamsToString = new Dictionary<(LaunchType, bool, bool), string>
        {
            {(LaunchType.Web, false, false), "Web клиент"},
            {(LaunchType.ThinClient, true, false), "Тонкий клиент (web)"},
            {(LaunchType.ThinClient, false, false), "Тонкий клиент (web)"}
        };
        /// <summary>
        /// Same key shape, giving the web-launch caption: in cloud mode Web gets the automatic-mode
        /// caption whether published or not, outside cloud mode only when unpublished, and Web on a
        /// published database outside cloud mode has no entry.
        /// </summary>
        private readonly Dictionary<(LaunchType, bool, bool), string> _mapWebLaunchTypeToCaption = new Dictionary<(LaunchType, bool, bool), string>
        {
            {(LaunchType.Web, false, false), "(База не опубликована)"},
            {(LaunchType.Web, true, true), "(Режим запуска определится автоматически)"},
            {(LaunchType.Web, true, false), "(Режим запуска определится автоматически)"}
        };

        public LaunchType LaunchType
        {
            get { return _launchType; }
            set
            {
                _launchType = value;
                // Example: Web in client mode on an unpublished database gives the not-published
                // caption; ThinClient or any other non-Web type misses the map and clears the
                // caption to empty.
                WebClientLaunchCaption = _mapWebLaunchTypeToCaption.TryGetValue((_launchType, AppContext.CurrentContext.Application.GlobalSettings.AppMode == AppModes.Cloud,
                        Model.TreeViewItem.ObjectModel.IsPublished), out var webCaption) ? webCaption : string.Empty;
                // Warns only when ThinClient is chosen for an unpublished database, whatever the
                // app mode.
                ThinWebClientLaunchCaption = (!ThinWebClientLaunchAllowed) && (_launchType == LaunchType.ThinClient) ? "(База не опубликована)" : string.Empty;
                RaisePropertyChanged(nameof(LaunchType));
            }
        }

        public bool IsRemote
        {
            get { return Model.TreeViewItem.IsRemoteDb; }
        }

        public Visibility IsNotWebClientCheckedVisibility
        {
            get
            {
                // Hidden only in cloud mode when the stored launch type isn't Web; it reads the
                // object model's launch type, not the LaunchType being edited, and nothing here
                // raises a change for it.
                if (AppContext.CurrentContext.Application.GlobalSettings.AppMode != AppModes.Cloud ||
                    Model.TreeViewItem.ObjectModel.GetLaunchType() == LaunchType.Web)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility IsNotOnDelimitersVisibility
        {
            get
            {
                // Shown only when the database has no DelimiterInfo.
                return Model.TreeViewItem.ObjectModel.DelimiterInfo == null ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility PathesTo1CExeVisibility
        {
            get
            {
                // Executable paths are hidden in cloud app mode, and also for a tree item that is
                // a cloud database or an available cloud database.
                if (AppContext.CurrentContext.Application.GlobalSettings.AppMode == AppModes.Cloud)
                    return Visibility.Collapsed;

                if (Model.TreeViewItem.IsCloudDb || Model.TreeViewItem.IsAvailableCloudDb)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility VisibleOnlyForClientApp
        {
            get
            {
                return AppContext.CurrentContext.Application.GlobalSettings.AppMode == AppModes.Client
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public Visibility VisibleOnlyForCloudApp
        {
            get
            {
                return AppContext.CurrentContext.Application.GlobalSettings.AppMode == AppModes.Cloud
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public Visibility DistributiveSelectorVisibility => Model.DistributiveSelectorVisibility;

        public Visibility DistributiveVersionVisibility => Model.DistributiveVersionVisibility;

        /// <summary>
        /// True when no role in the impersonated account's list matches Accountadmin via In, or
        /// when the database isn't remote; either condition alone blocks edits.
        /// </summary>
        public bool IsChangingLaunchParametersImpossible =>
            !AppContext.CurrentContext.Application.ImpersonationData.AccountUserRolesList.Items
                .Any(x => x.In(AccountUserGroup.Accountadmin)) || !IsRemote;

        public Visibility DistributiveSelectorLabelVisibility => Model.DistributiveSelectorLabelVisibility;

        public ICollectionView Source => Model.Source;
        public ObservableCollection<ApplicationBitDepthEnum> ApplicationBitDepth => Model.ApplicationBitDepth;

        public ApplicationBitDepthEnum SelectedApplication1CBitDepth
        {
            get { return _selectedApplication1CBitDepth; }
            set
            {
                _selectedApplication1CBitDepth = value;
                RaisePropertyChanged(nameof(SelectedApplication1CBitDepth));
            }
        }

        public OneSVersionsModel ActiveVersion
        {
            get { return _activeVersion; }
            set
            {
                _activeVersion = value;
                RaisePropertyChanged(nameof(ActiveVersion));
            }
        }

        /// <summary>
        /// Unlike the other edited values, this one is neither copied from nor saved to the model
        /// here.
        /// </summary>
        public OneSPlatform SelectedPlatform { get; set; }

        public string LaunchParameters
        {
            get { return _launchParameters; }
            set
            {
                _launchParameters = value;
                RaisePropertyChanged(nameof(LaunchParameters));
            }
        }

        /// <summary>
        /// A new command is built on each read; it has no CanExecute check.
        /// </summary>
        public ICommand RunPlatformSetupCmd
        {
            get
            {
                return new DelegateCommand(RunPlatformSetupAction);
            }
        }

        private void RunPlatformSetupAction()
        {
            // Builds the platform setup dialog around the same tree item and shows it with
            // ShowDialog.
            var viewModel = new PlatformSetupViewModel(new PlatformSetupModel(Model.TreeViewItem));
            var view = new PlatformSetupView(viewModel);
            view.ShowDialog();
        }

        /// <summary>
        /// Команда скачивания тонкого клиента
        /// </summary>
        public ICommand DownloadThinClientCmd
        {
            get
            {
                return new DelegateCommand(DownloadThinClient);
            }
        }

        /// <summary>
        /// Метод открывает url на скачивание 1С:Предприятие
        /// </summary>
        public void DownloadThinClient()
        {
            // Keeps the scheme and host of the service's HostUri and replaces the path with the
            // configured thin client path; Path.Combine with a single argument returns it
            // unchanged.
            var urlToDownload = new UriBuilder(AppContext.CurrentContext.Application.ServiceType.Cp.HostUri)
            {
                Path = Path.Combine(AppContext.CurrentContext.Application.UpdateSettings.ThinClientPath)
            };

            // UseShellExecute lets the operating system open the URL with its default handler
            // instead of trying to run it as an executable.
            Process.Start(new ProcessStartInfo { FileName = urlToDownload.Uri.ToString(), UseShellExecute = true });
        }

        /// <summary>
        /// Rebuilt on each read; CanSave enables it only for remote databases, so OK stays disabled
        /// for any other database.
        /// </summary>
        public DelegateCommand<ICloseable> OkCmd => new DelegateCommand<ICloseable>(SaveAndClose, CanSave);

        private bool CanSave(ICloseable arg)
        {
            return IsRemote;
        }

        /// <summary>
        /// Restores refreshing but leaves closing the view to the caller, while CloseViewCmd does
        /// both.
        /// </summary>
        public DelegateCommand<ICloseable> CloseSettingsView { get; }

        public DelegateCommand<ICloseable> CloseViewCmd { get; }

        public SettingsViewModel(SettingsModel model)
        {
            Model = model;
            // Goes through the setter rather than the field so the initial captions are computed
            // too; Model must be assigned first, because the setter reads Model.TreeViewItem.
            LaunchType = Model.LaunchType;
            ActiveVersion = Model.ActiveVersion;
            LaunchParameters = Model.LaunchParameters;
            SelectedApplication1CBitDepth = Model.SelectedApplication1CBitDepth;

            CloseSettingsView = new DelegateCommand<ICloseable>(
                closeable => { Model.RestoreRefreshing(); });

            CloseViewCmd = new DelegateCommand<ICloseable>(
                closeable =>
                {
                    Model.RestoreRefreshing();
                    closeable.Close();
                });
        }

        private void SaveAndClose(ICloseable closeable)
        {
            // When the chosen launch needs publication and the database isn't published, the user
            // is asked whether to pick another launch: Yes returns without saving, leaving the
            // dialog open, No saves anyway. Example: Web in client mode on an unpublished database
            // matches, while a published database never triggers the prompt.
            if (_mapLaunchTypeWithParamsToString.TryGetValue((LaunchType, AppContext.CurrentContext.Application.GlobalSettings.AppMode == AppModes.Cloud,
                    Model.TreeViewItem.ObjectModel.IsPublished), out var launchName) &&
                MessageBox.Show(
                    $"База данных не опубликована. Для запуска базы с помощью \"{launchName}\" ее необходимо опубликовать. Опубликовать базу можно в личном кабинете на сайте. Желаете выбрать другой способ запуска?",
                    AppContext.CurrentContext.Title, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                return;
            }

            Model.SelectedApplication1CBitDepth = SelectedApplication1CBitDepth;
            Model.LaunchType = LaunchType;
            Model.ActiveVersion = ActiveVersion;
            Model.LaunchParameters = _launchParameters;
            // Values are copied to the model before SaveSettings so the save sees the edits;
            // RestoreRefreshing then runs before closing, as on the cancel paths.
            Model.SaveSettings();
            Model.RestoreRefreshing();
            closeable.Close();
        }
    }
}
