/*
 * Bundles what an interactive mode screen works with: a local database provider, the displayed
 * database tree and its label text, a launcher, and remote and local database services.
 * IClientModeModel extends it with logout and launch actions.
 */
using System.Collections.Generic;
using Pelrovex.DatabaseLauncher;
using Pelrovex.DataProviders;
using Pelrovex.Options;
using Pelrovex.Services.AccountDatabaseServices;

namespace Pelrovex.Models
{
    public interface IInteractiveModeModel
    {
        ILocalDbDataProvider LocalDataProvider { get; }
        IList<ITreeViewItemDb> OneSDatabasesList { get; set; }
        string TextLabel { get; set; }

        IAccountDatabaseLauncher AccountDatabaseLauncher { get; }
        /// <summary>
        /// Both database services are settable, unlike the provider and launcher, which are
        /// get-only.
        /// </summary>
        IRemoteAccountDatabaseService RemoteAccountDatabaseService { get; set; }
        ILocalAccountDatabaseService LocalAccountDatabaseService { get; set; }

        /// <summary>
        /// Открытие страницы аккаунтов с биллингом
        /// </summary>
        /// <param name="serviceType">Тип открываемого 1с сервиса</param>
        void OpenBillingAccountsPageAction(ServiceType serviceType);
    }
}
