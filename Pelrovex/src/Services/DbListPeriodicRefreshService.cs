/*
 * Polls the account database list on a WPF DispatcherTimer and passes each fresh list to a
 * callback. The constructor starts the timer at once. Each tick can re-impersonate the user first,
 * then fetches the list from DbProvider and invokes the callback. IsEnabled pauses and resumes the
 * polling.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Pelrovex.Authorization.Impersonation;
using Pelrovex.DataContracts.Data;
using Pelrovex.DataProviders;

namespace Pelrovex.Services {
    public sealed class DbListPeriodicRefreshService {
        public ILocalDbDataProvider DbProvider { get; }
        private bool DoReImpersonate { get; }
        private DispatcherTimer DispatcherTimer { get; }
        private Action<AccountDatabaseListDTO> OnFreshDbReceived { get; }

        public DbListPeriodicRefreshService(
            ILocalDbDataProvider dbProvider,
            Action<AccountDatabaseListDTO> onFreshDbReceived,
            int interval,
            IUserImpersonator userImpersonator,
            bool doReImpersonate = true) {
            DoReImpersonate = doReImpersonate;
            DbProvider = dbProvider;
            OnFreshDbReceived = onFreshDbReceived;
            // The interval is in seconds, so 30 gives one tick every 30 seconds. The timer belongs
            // to the dispatcher of the thread that builds this service.
            DispatcherTimer = new() { Interval = TimeSpan.FromSeconds(interval) };
            // The timer is not stopped while a tick awaits. A fetch that takes longer than the
            // interval lets the next tick begin before it ends.
            DispatcherTimer.Tick += async (_, _) => await DoOnTimerExpired(userImpersonator);
            // The first tick comes one interval after construction, not at once.
            DispatcherTimer.Start();
        }

        private async Task DoOnTimerExpired(IUserImpersonator userImpersonator) {
            // Impersonation is awaited to completion before the list request starts.
            if(DoReImpersonate) await userImpersonator.Impersonate();
            var accountDatabaseListDTO = await DbProvider.GetAccountDatabaseList();
            OnFreshDbReceived?.Invoke(accountDatabaseListDTO);
        }

        /// <summary>
        /// These are DispatcherTimer.IsEnabled semantics: false stops the ticks, and true starts
        /// them again with a fresh interval.
        /// </summary>
        public bool IsEnabled {
            get => DispatcherTimer.IsEnabled;
            set => DispatcherTimer.IsEnabled = value;
        }
    }
}
