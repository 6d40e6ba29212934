/*
 * Runs an asynchronous launch function on a WPF dispatcher timer and repeats it after a set
 * interval while it reports a retryable error and retries remain. Launch arms a stopped timer with
 * zero interval and the first-tick handler, then starts it. The first tick switches to the
 * other-ticks handler and the configured interval, and both handlers then go through
 * DoOnTimerExpired. That method stops the timer during the attempt, then either restarts it, calls
 * the success callback, or calls the failure callback and restores the first-tick setup. Each
 * Launch call builds a new timer and replaces the stored callbacks.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Pelrovex.Options;

namespace Pelrovex.ViewModels
{
    public class DbLauncherWithRetry
    {
        private DispatcherTimer _relaunchTimer;
        private int _retryCounter;

        private Func<Task<DatabaseStartupStatus>> _launchFunc;
        private Action _onFailedLaunch;
        private Action _onSuccessfulLaunch;

        private EventHandler _firstTickHandler;
        private EventHandler _otherTicksHandler;

        public void Launch(Func<Task<DatabaseStartupStatus>> launchFunc, Action onFailedLaunch, Action onSuccessfulLaunch, GlobalSettings settings)
        {
            // Retry budget: with RelaunchRetryCount 3 and only retryable errors, the counter goes
            // 3→2→1→0 over three retries, so the fourth attempt falls through to the failure
            // branch.
            _retryCounter = settings.RelaunchRetryCount;

            _relaunchTimer = new DispatcherTimer
            {
                Interval = TimeSpan.Zero,
                IsEnabled = false,
            };
            // The handlers are kept in fields so that the same delegate instances can later be
            // removed with -=; a freshly written lambda would not match and would stay subscribed.
            _firstTickHandler = async (sender, e) => await FirstTick(sender, e, settings);
            _otherTicksHandler = async (sender, e) => await OtherTicks(sender, e, settings);
            _relaunchTimer.Tick += _firstTickHandler;

            _launchFunc = launchFunc;
            _onFailedLaunch = onFailedLaunch;
            _onSuccessfulLaunch = onSuccessfulLaunch;

            _relaunchTimer.Start();
        }

        private async Task FirstTick(object sender, EventArgs e, GlobalSettings settings)
        {
            _relaunchTimer.Stop();
            _relaunchTimer.Tick -= _firstTickHandler;
            _relaunchTimer.Tick += _otherTicksHandler;
            // The interval is set only here, so the first attempt runs at once and only the
            // retries wait RelaunchInterval.
            _relaunchTimer.Interval = settings.RelaunchInterval;

            await DoOnTimerExpired(settings);
        }

        private async Task DoOnTimerExpired(GlobalSettings settings)
        {
            // The timer stands still while an attempt runs, so a slow attempt never overlaps the next.
            _relaunchTimer.Stop();
            var retriableResult = await _launchFunc();

            switch (retriableResult)
            {
            case DatabaseStartupStatus.Success:
                _relaunchTimer.Stop();

                _onSuccessfulLaunch();

                break;
            // A retryable error with budget left spends one retry and restarts the timer, so the
            // next attempt comes one interval later through OtherTicks.
            case DatabaseStartupStatus.RetrievableError when _retryCounter > 0:

                _retryCounter--;
                _relaunchTimer.Start();

                break;
            case DatabaseStartupStatus.RetrievableError:
            case DatabaseStartupStatus.FatalError:
                _relaunchTimer.Stop();

                _onFailedLaunch();

                // Puts back the counter, zero interval and first-tick handler that Launch set up,
                // with the timer left stopped.
                _retryCounter = settings.RelaunchRetryCount;
                _relaunchTimer.Interval = TimeSpan.Zero;
                _relaunchTimer.Tick -= _otherTicksHandler;
                _relaunchTimer.Tick += _firstTickHandler;
                break;
            default:
                // Any status not covered above throws from inside the async tick handler.
                throw new InvalidOperationException($"Не найдено действие для статуса {retriableResult}");
            }
        }

        private async Task OtherTicks(object sender, EventArgs e, GlobalSettings settings) => 
            await DoOnTimerExpired(settings);
    }
}
