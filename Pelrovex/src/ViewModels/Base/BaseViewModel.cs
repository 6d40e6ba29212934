/*
 * Base view model for a window that lists information bases. It keeps one observable collection
 * mixing two kinds of item: cloud items, rebuilt from the current context's cloud list at
 * construction and on refresh, and local items pushed by a periodic refresh service. The
 * collection is shown through a grouped, sorted and filterable collection view, and each refresh
 * replaces only the items of one origin while keeping the filter text and selection. Commands
 * launch the selected base in Enterprise or Designer mode through a retrying launcher, open
 * settings or info dialogs, or close the window after stopping the server connection and the local
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Media;
using Pelrovex.AppContext;
using Pelrovex.Authorization.Impersonation;
using Pelrovex.Models;
using Pelrovex.Interfaces;
using Pelrovex.Options;
using Pelrovex.Properties;
using Pelrovex.Proxy.Notification;
using Pelrovex.Services;
using Pelrovex.Utils;
using Pelrovex.Views;
using Pelrovex.WebSocketConnection;
using WSC = Cysabex.WebSocketCommands;
using Microsoft.Extensions.Options;
using Prism.Commands;
using Prism.Mvvm;

namespace Pelrovex.ViewModels.Base;

/// <summary>
/// Базовая ViewModel
/// </summary>
public abstract class BaseViewModel : BindableBase
{
    #region Fields
    private string _footerText;
    private SolidColorBrush _footerTextColor;
    private GlobalSettings _globalSettings;
    private Visibility _globalAnimationVisible = Visibility.Hidden;
    private RequestState _stateOfRequest;
    private ITreeViewItemDb _selectedItem;
    /// <summary>
    /// Grouped and sorted view over OneSDatabasesCollection; it is created once by
    /// InitCollectionView and must exist before any refresh or filter change, since both go through
    /// it.
    /// </summary>
    protected CollectionViewSource CvsListDbItems;
    private string _filterText;
    /// <summary>
    /// Shared by both launch actions; each call hands it a launch delegate plus error and success
    /// callbacks.
    /// </summary>
    private readonly DbLauncherWithRetry _dbLauncherWithRetry = new DbLauncherWithRetry();
    #endregion

    #region Properties
    /// <summary>
    /// Модель для работы с данными
    /// </summary>
    protected IInteractiveModeModel Model { get; }

    /// <summary>
    /// Сервис работы с
    /// локальным провайдером данных, используется для периодического обновления списка локальных баз
    /// </summary>
    private DbListPeriodicRefreshService LocalDbListPeriodicRefreshService { get; }

    /// <summary>
    /// Менеджер подключений к серверу
    /// </summary>
    protected WsConnectionProvider WsConnectionProvider { get; }
    #endregion

    /// <summary>
    /// Initializes nothing but field defaults: no collection, view, commands or services are
    /// created here.
    /// </summary>
    protected BaseViewModel() { }

    #region Constructor
    protected BaseViewModel(IInteractiveModeModel model,
                            IUserImpersonator userImpersonator,
                            IOptions<GlobalSettings> options,
                            IOptions<ServiceType> serviceType,
                            IOptions<Styles> styles)
    {
        Model = model;
        _globalSettings = options.Value;

        #region Collect ListBoxes items
        // The collection must exist before InitCollectionView, which uses it as the view source.
        OneSDatabasesCollection = new ObservableCollection<ITreeViewItemDb>(Model.OneSDatabasesList);
        #endregion


        #region Initialize the Commands
        // Commands are created before BindAccountDatabases because setting SelectedItem during the
        // first refresh calls RaiseCanExecuteChanged on them.
        CloseViewCmd = new DelegateCommand<ICloseable>(CloseAction);
        RefreshListCmd = new DelegateCommand(async () => await RefreshListCommand(userImpersonator, options.Value, styles.Value));
        SettingsCmd = new DelegateCommand(SettingsAction, CanAction);
        LaunchEnterpriseCmd = new DelegateCommand(() => LaunchEnterpriseAction(options.Value), CanAction);
        LaunchDesignerCmd = new DelegateCommand(() => LaunchDesignerAction(options.Value), CanAction);
        TreeViewSelectionChangedCmd = new DelegateCommand(UpdateAffectedCommands);
        DatabaseInfoCmd = new DelegateCommand(DatabaseInfoAction);
        #endregion

        // Must run before BindAccountDatabases: RefreshTreeItemsDbList defers refresh on this view
        // and FilterText sets its filter.
        InitCollectionView();

        BindAccountDatabases(options.Value, styles.Value);

        // Receives this view model, so the connection provider can act on it.
        WsConnectionProvider = new WsConnectionProvider(this, options.Value, serviceType.Value, styles.Value);


        // Local items arrive only through this callback and are merged with isLocalDb set to true,
        // separately from the cloud items bound above.
        LocalDbListPeriodicRefreshService =
            new DbListPeriodicRefreshService(Model.LocalDataProvider,
                accountDatabase => OnFreshLocalDbDataReceived(accountDatabase, options.Value, styles.Value),
                options.Value.LocalDbRefreshInterval,
                userImpersonator);
    }

    private void CloseAction(ICloseable closeable)
    {
        // The connection and the local refresh timer stop before the window closes, so neither
        // keeps working after the view goes away (after a logout, for a signed-out user).
        WsConnectionProvider.CloseConnection();
        LocalDbListPeriodicRefreshService.IsEnabled = false;
        closeable.Close();
    }

    /// <summary>
    ///     Привязка полей ListBox-ов модальной формы
    /// </summary>
    /// <param name="settings">Настройки приложения</param>
    /// <param name="styles">Стили</param>
    public void BindAccountDatabases(GlobalSettings settings, Styles styles)
    {
        TextLabel = CurrentContext.Application.GetTextLabel();
        // Any type other than LocalTreeViewItemDb makes the list extension build remote items, so
        // cloud entries get their remote captions, status texts and colours.
        var cloudFoundDatabases =
            CurrentContext.CloudDatabasesList.GetAll().ToTreeViewItemDbList(typeof(Models.TreeViewItemDb.RemoteTreeViewItemDb),
                settings,
                styles);
        // Reassigning the saved text after the refresh reinstalls the filter predicate, so the new
        // items are filtered the same way as before.
        var filterText = FilterText;
        RefreshTreeItemsDbList(cloudFoundDatabases, false);
        FilterText = filterText;
    }
    #endregion

    #region Properties

    /// <summary>
    /// Состояние запроса к серверу
    /// </summary>
    public RequestState StateOfRequest
    {
        get => _stateOfRequest;
        set
        {
            // Only the three derived visibilities are announced: Pending shows the request
            // animation, Success the green bulb, Failure the red bulb, and any other state hides
            // all three.
            _stateOfRequest = value;
            RaisePropertyChanged(nameof(IsRequestAnimationVisible));
            RaisePropertyChanged(nameof(IsGreenLightBulbVisible));
            RaisePropertyChanged(nameof(IsRedLightBulbVisible));
        }
    }

    /// <summary>
    /// Глобальная видимость анимации
    /// </summary>
    public Visibility GlobalAnimationVisible
    {
        get => _globalAnimationVisible;
        set
        {
            _globalAnimationVisible = value;
            RaisePropertyChanged(nameof(GlobalAnimationVisible));
        }
    }

    /// <summary>
    /// Видимость анимации запроса
    /// </summary>
    public Visibility IsRequestAnimationVisible => StateOfRequest == RequestState.Pending ? Visibility.Visible : Visibility.Hidden;

    /// <summary>
    /// Видимость лампочки запроса при успешном ответе от сервера
    /// </summary>
    public Visibility IsGreenLightBulbVisible => StateOfRequest == RequestState.Success ? Visibility.Visible : Visibility.Hidden;

    /// <summary>
    /// Видимость лампочки запроса при ошибке ответа от сервера
    /// </summary>
    public Visibility IsRedLightBulbVisible => StateOfRequest == RequestState.Failure ? Visibility.Visible : Visibility.Hidden;

    /// <summary>
    /// Провести необходимые мероприятия когда получены новые данные.
    /// </summary>
    protected virtual void OnFreshLocalDbDataReceived(DataContracts.Data.AccountDatabaseListDTO database,
                                                      GlobalSettings settings,
                                                      Styles styles)
    {
        TextLabel = CurrentContext.Application.GetTextLabel();
        // The local list carries its own items through the same extension, which builds
        // LocalTreeViewItemDb entries flagged IsLocalDb.
        var localDbs = database
                       .AccountDatabaseList.ToTreeViewItemDbList(typeof(Models.TreeViewItemDb.LocalTreeViewItemDb),
                           settings,
                           styles);
        var filterText = FilterText;
        RefreshTreeItemsDbList(localDbs, true);
        FilterText = filterText;
    }

    /// <summary>
    /// Обновляет список баз
    /// </summary>
    /// <param name="treeItems"></param>
    /// <param name="isLocalDb"></param>
    public void RefreshTreeItemsDbList(IEnumerable<ITreeViewItemDb> treeItems, bool isLocalDb)
    {
        // A null list leaves the collection and selection untouched.
        if (treeItems == null)
        {
            return;
        }

        // The selection is remembered before items are swapped and looked up again by equality at
        // the end; it is null when the selected item is not a TreeViewItemDb instance.
        var keptItem = SelectedItem as Models.TreeViewItemDb.TreeViewItemDb;

        // Defers view regrouping and resorting until the block ends, so removals and additions are
        // applied to the view in one pass.
        using (CvsListDbItems.DeferRefresh())
        {
            // Only items of the refreshed origin are compared, so a local refresh never touches
            // cloud items and vice versa. Example: local A and B plus cloud C, incoming local B
            // and D: A is removed, B stays, D is added, C is untouched.
            var itemsToRemove = OneSDatabasesCollection
                .Where(item => item.IsLocalDb == isLocalDb).ToList();

            var itemsToAdd = treeItems
                .Where(item => item.IsLocalDb == isLocalDb).ToList();

            //Удаляем устаревшие коллекции
            foreach (var item in itemsToRemove.Except(itemsToAdd).ToList())
            {
                OneSDatabasesCollection.Remove(item);
            }

            //Добавляем новые или обновляем старые
            itemsToAdd
                .GroupJoin(itemsToRemove, x => x, z => z, (db, dbs) => (db, dbs))
                .ToList()
                .ForEach(x =>
                {
                    if (x.dbs.Any())
                    {
                        var itemToPlace = x.dbs.FirstOrDefault();
                        OneSDatabasesCollection.Remove(x.db);
                        OneSDatabasesCollection.Add(itemToPlace);
                    }
                    else
                    {
                        OneSDatabasesCollection.Add(x.db);
                    }
                });
            
            // Reassigning through the setter also refreshes the launch and settings commands'
            // availability.
            SelectedItem = OneSDatabasesCollection.FirstOrDefault(p => p.Equals(keptItem));

            // Отменяем все происходящие события, чтоб избежать ошибки
            // "A Microsoft .NET Framework error occurred while executing a XAML Reader callback."

            if (CvsListDbItems.View is ListCollectionView itemsView)
            {
                // Any open add or edit transaction on the list view is committed before the
                // deferred refresh ends.
                if (itemsView.IsAddingNew)
                {
                    itemsView.CommitNew();
                }

                if (itemsView.IsEditingItem)
                {
                    itemsView.CommitEdit();
                }
            }
        }
    }

    /// <summary>
    /// Текст в подвале формы
    /// </summary>
    public string FooterText
    {
        get => _footerText;
        set
        {
            _footerText = value;
            RaisePropertyChanged(nameof(FooterText));
        }
    }

    /// <summary>
    /// Цвет текста в подвале формы
    /// </summary>
    public SolidColorBrush FooterTextColor
    {
        get => _footerTextColor;
        set
        {
            _footerTextColor = value;
            RaisePropertyChanged(nameof(FooterTextColor));
        }
    }

    /// <summary>
    /// Текст лейбла в окне
    /// </summary>
    public string TextLabel
    {
        // The label is stored in the model rather than in a field of this view model.
        get => Model.TextLabel;
        set
        {
            Model.TextLabel = value;
            RaisePropertyChanged(nameof(TextLabel));
        }
    }

    /// <summary>
    /// Заголовок окна
    /// </summary>
    public static string Title => CurrentContext.Title;

    #endregion

    #region Commands

    public DelegateCommand LaunchEnterpriseCmd { get; }
    public DelegateCommand LaunchDesignerCmd { get; }
    public DelegateCommand<ICloseable> CloseViewCmd { get; }
    public DelegateCommand RefreshListCmd { get; }
    public DelegateCommand SettingsCmd { get; }
    public DelegateCommand TreeViewSelectionChangedCmd { get; }



    /// <summary>
    /// Запуск конфигурации 1С
    /// </summary>
    private async Task LaunchEnterpriseAction(GlobalSettings settings)
    {
        if (SelectedItem?.ObjectModel == null) return;
        // Derived models can veto the Enterprise launch by overriding CanEnterpriseBeStarted.
        if (!CanEnterpriseBeStarted()) return;
        
        GlobalAnimationVisible = Visibility.Visible;
        // Starts as a retrievable error with no instructions; every attempt overwrites it, so the
        // error callback reports the message from the last attempt.
        var res = (DatabaseStartupStatus.RetrievableError, (DataContracts.Data.IAccountDatabaseLaunchInstructionsDto)null);

        var itemToRelaunch = SelectedItem;
        // Only a base whose state is exactly "Ready" is launched; the animation shown just before
        // is hidden again before the message box appears.
        if (itemToRelaunch.ObjectModel.State != "Ready")
        {
            GlobalAnimationVisible = Visibility.Hidden;
            MessageBox.Show("База находится не в состоянии готовности", Title, MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }

        _dbLauncherWithRetry.Launch(LaunchDb, ErrorLaunchDb, SuccessLaunchDb, settings);

        // Captures itemToRelaunch rather than reading SelectedItem, so a selection change during
        // the launch does not change which base is retried.
        async Task<DatabaseStartupStatus> LaunchDb()
        {
            res = await itemToRelaunch.Launch(OneSLaunchMode.Enterprise);
            return res.Item1;
        }

        void ErrorLaunchDb()
        {
            GlobalAnimationVisible = Visibility.Hidden;
            // Instructions stay null when no attempt returned any.
            MessageBoxNotification.ShowErrorBox(res.Item2?.ValidationErrorMessage);
        }

        void SuccessLaunchDb()
        {
            GlobalAnimationVisible = Visibility.Hidden;
        }

    }

    /// <summary>
    /// Запуск конфигурационной БД 1С
    /// </summary>
    private void LaunchDesignerAction(GlobalSettings settings)
    {
        if (SelectedItem.ObjectModel == null) return;

        // A base with delimiter info cannot be opened in Designer mode, so the launch stops here
        // before the animation is shown.
        if (SelectedItem?.ObjectModel?.DelimiterInfo != null)
        {
            MessageBox.Show("Для баз на разделителях запуск конфигуратора невозможен", Title);
            return;
        }

        GlobalAnimationVisible = Visibility.Visible;
        var res = (DatabaseStartupStatus.RetrievableError, (DataContracts.Data.IAccountDatabaseLaunchInstructionsDto)null);
        // As in the Enterprise launch, every retry launches the database selected now.
        var itemToRelaunch = SelectedItem;

        _dbLauncherWithRetry.Launch(LaunchDb, ErrorLaunchDb, SuccessLaunchDb, settings);

        async Task<DatabaseStartupStatus> LaunchDb()
        {
            res = await itemToRelaunch.Launch(OneSLaunchMode.Designer);
            return res.Item1;
        }

        void ErrorLaunchDb()
        {
            GlobalAnimationVisible = Visibility.Hidden;
            MessageBoxNotification.ShowErrorBox(res.Item2?.ValidationErrorMessage);
        }

        void SuccessLaunchDb()
        {
            GlobalAnimationVisible = Visibility.Hidden;
        }
    }

    /// <summary>
    /// Обновить список инф. баз
    /// </summary>
    protected async Task RefreshListCommand(IUserImpersonator userImpersonator, GlobalSettings settings, Styles styles)
    {
        // Re-impersonates the user before rebinding, then rebuilds only the cloud items; local
        // items keep coming from the periodic service.
        GlobalAnimationVisible = Visibility.Visible;
        await userImpersonator.Impersonate();
        BindAccountDatabases(settings, styles);
        GlobalAnimationVisible = Visibility.Hidden;
    }

    /// <summary>
    /// Обработать событие вызова окна настроек 1С
    /// </summary>
    protected void SettingsAction()
    {
        // The settings model receives both the selected item and this view model.
        var wnd = new SettingView(new SettingsViewModel(new SettingsModel(SelectedItem, this)));

        wnd.ShowDialog();
    }

    /// <summary>
    /// Выбранный элемент списка инф. баз
    /// </summary>
    public ITreeViewItemDb SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            RaisePropertyChanged(nameof(SelectedItem));
            // Every selection change re-evaluates CanAction for the launch and settings commands.
            UpdateAffectedCommands();
        }
    }

    #endregion

    #region Filter Tools
    /// <summary>
    /// Список инф. баз для привязки к dataGrid
    /// </summary>
    public ICollectionView Items => CvsListDbItems.View;

    /// <summary>
    /// Заполнить CollectionViewSource
    /// </summary>
    private void InitCollectionView()
    {
        // Keeps the first view, so its groups, sorts and filter are never rebuilt here.
        if (CvsListDbItems != null) return;

        CvsListDbItems = new CollectionViewSource { Source = OneSDatabasesCollection };
        CvsListDbItems.GroupDescriptions.Add(new PropertyGroupDescription("GroupTitle"));
        CvsListDbItems.SortDescriptions.Add(new SortDescription("GroupTitle", ListSortDirection.Ascending));
        CvsListDbItems.SortDescriptions.Add(new SortDescription("Caption", ListSortDirection.Ascending));
        // Id is the last sort key, breaking ties between equal captions inside a group so their
        // order does not change between refreshes.
        CvsListDbItems.SortDescriptions.Add(new SortDescription(nameof(ITreeViewItemDb.Id), ListSortDirection.Ascending));
    }

    /// <summary>
    /// Текст фильтра
    /// </summary>
    public string FilterText
    {
        get => _filterText;
        set
        {
            // Null becomes empty, and IndexOf with an empty string returns 0, so an empty filter
            // shows every item. Example: "buh" matches a Caption or PublishText containing "Buh"
            // in any case.
            _filterText = value ?? string.Empty;
            Items.Filter =
                item => ((ITreeViewItemDb)item).Caption.IndexOf(_filterText, 0, StringComparison.CurrentCultureIgnoreCase) != -1 ||
                        ((ITreeViewItemDb)item).PublishText.IndexOf(_filterText, 0, StringComparison.CurrentCultureIgnoreCase) != -1;
            RaisePropertyChanged(nameof(FilterText));
        }
    }

    /// <summary>
    /// Коллекция отображаемых ИБ
    /// </summary>
    public ObservableCollection<ITreeViewItemDb> OneSDatabasesCollection { get; }

    /// <summary>
    /// Направление сортировки инф. баз
    /// </summary>
    public ListSortDirection CaptionSortDirection
    {
        // Returns the Caption sort direction; when no Caption sort exists, FirstOrDefault yields a
        // default SortDescription, whose direction is Ascending.
        get => CvsListDbItems?.SortDescriptions?.FirstOrDefault(x => x.PropertyName == nameof(ITreeViewItemDb.Caption)).Direction ?? default;
        set
        {
            var keepFilterText = FilterText;
            // All three sort levels are rebuilt and only Caption takes the new direction, so the
            // group order and the Id tie-break stay ascending.
            CvsListDbItems.SortDescriptions.Clear();
            CvsListDbItems.SortDescriptions.AddRange(new[]
            {
                new SortDescription("GroupTitle", ListSortDirection.Ascending),
                new SortDescription(nameof(ITreeViewItemDb.Caption), value),
                new SortDescription(nameof(ITreeViewItemDb.Id), ListSortDirection.Ascending),
            });
            // Reassigning the filter text reinstalls the predicate after the sort change.
            FilterText = keepFilterText;

            RaisePropertyChanged(nameof(CaptionSortDirection));
        }
    }

    #endregion

    public DelegateCommand DatabaseInfoCmd { get; }
    #region Support Methods
    /// <summary>
    /// Обновление связанных с TreeView элементов управления
    /// </summary>
    private void UpdateAffectedCommands()
    {
        // These three commands use CanAction, so they become enabled or disabled as soon as the
        // selection changes.
        LaunchEnterpriseCmd.RaiseCanExecuteChanged();
        LaunchDesignerCmd.RaiseCanExecuteChanged();
        SettingsCmd.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Проверка возможности работы с tv
    /// </summary>
    private bool CanAction()
    {
        return SelectedItem != null;
    }
    
    /// <summary>
    /// Проверка возможности запуска Предприятия в конкретной SPECIFIC модели
    /// </summary>
    /// <returns></returns>
    protected virtual bool CanEnterpriseBeStarted()
    {
        // The default only needs a selection; derived view models can add their own conditions.
        return SelectedItem != null;
    }
   
    public void DatabaseInfoAction()
    {
        // Opens the dialog even with no selection, in which case the view model gets a null model.
        var wnd = new DatabaseInfoView(new DatabaseInfoViewModel(SelectedItem?.ObjectModel));
        wnd.ShowDialog();
    }
    
    /// <summary>
    /// Локальный вариант запуска
    /// </summary>
    /// <param name="isEnabled">Делать обновление или нет</param>
    public void RestoreLocalDbRefreshing(bool isEnabled)
    {
        // The only public switch for the periodic local refresh; CloseAction turns it off.
        LocalDbListPeriodicRefreshService.IsEnabled = isEnabled;
    }
    #endregion
}
