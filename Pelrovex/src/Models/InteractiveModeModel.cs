/*
 * Shared base of the client and cloud mode models. It keeps the services injected by the
 * container, the list of databases shown in the tree and a label text, and it opens personal
 * cabinet pages in the browser. Derived models reuse OpenCpPage for their own pages, as the
 * billing action here does.
 */
using System;
using System.Collections.Generic;
using Pelrovex.DatabaseLauncher;
using Pelrovex.DataProviders;
using Pelrovex.Helpers;
using Pelrovex.Options;
using Pelrovex.Services.AccountDatabaseServices;

namespace Pelrovex.Models
{
    /// <summary>
    /// Общая часть моделей интерактивных режимов: список баз, сервисы баз и запуск
    /// </summary>
    public abstract class InteractiveModeModel : IInteractiveModeModel
    {
        protected InteractiveModeModel(ILocalDbDataProvider localDataProvider, IAccountDatabaseLauncher launcher,
            IRemoteAccountDatabaseService remoteService, ILocalAccountDatabaseService localService)
        {
            LocalDataProvider = localDataProvider;
            AccountDatabaseLauncher = launcher;
            RemoteAccountDatabaseService = remoteService;
            LocalAccountDatabaseService = localService;
        }

        public ILocalDbDataProvider LocalDataProvider { get; }

        public IList<ITreeViewItemDb> OneSDatabasesList { get; set; } = new List<ITreeViewItemDb>();

        public string TextLabel { get; set; }

        public IAccountDatabaseLauncher AccountDatabaseLauncher { get; }

        public IRemoteAccountDatabaseService RemoteAccountDatabaseService { get; set; }

        public ILocalAccountDatabaseService LocalAccountDatabaseService { get; set; }

        public void OpenBillingAccountsPageAction(ServiceType serviceType) => OpenCpPage(serviceType, "billing");

        /// <summary>
        /// Открывает страницу личного кабинета в браузере
        /// </summary>
        protected static void OpenCpPage(ServiceType serviceType, string path)
        {
            // UriBuilder keeps the scheme, host and port of Cp.HostUri and replaces its path with
            // the given one, so any path already in HostUri is dropped. For example, "billing"
            // yields the host address followed by /billing.
            ProcessWindowHelper.OpenProcess(new UriBuilder(serviceType.Cp.HostUri) { Path = path }.Uri.ToString());
        }
    }
}
