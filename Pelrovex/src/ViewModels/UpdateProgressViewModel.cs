/*
 * Runs an update check behind a progress window and reports its outcome through
 * OnCheckingForUpdateCompleted. DoUpdateCmd defers to context-idle priority on the current
 * dispatcher, then starts DoUpdateDelayedCmd on a thread-pool thread, which blocks on the model's
 * GetUpdaterAsync and passes this view model to the model. Back on the application dispatcher the
 * window is hidden and then closed; with no updater the event reports no updates, otherwise the
 * updater's DoUpdate runs with this view model. Any exception is logged and reported as an
 * undefined status.
 */
using Pelrovex.Common.Extensions;
using Pelrovex.Common.Helpers;
using Pelrovex.Interfaces;
using Pelrovex.Models;
using Pelrovex.Updater;
using Pelrovex.Utils;
using Microsoft.Extensions.Configuration;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Jalrorex.Logger;

namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Представление процесса обновления
    /// </summary>
    public class UpdateProgressViewModel : BindableBase, IUpdateProgressViewModel
    {
        private static ILogger42 Log { get; } = Logger42.GetLogger();

        /// <summary>
        /// Событие для информирования о статусе проверки наличия обновлений
        /// </summary>
        public event CheckingForUpdateCompleted? OnCheckingForUpdateCompleted;
      
        /// <summary>
        /// Null until the delayed action starts; later read from dispatcher callbacks.
        /// </summary>
        private ICloseableIHidable? _closeable;
        private readonly UpdateProgressModel _model;

        private string? _progressText;
        private Visibility _updaterVisibility;

        public string? ProgressText
        {
            get { return _progressText; }
            set
            {
                _progressText = value;
                RaisePropertyChanged(nameof(ProgressText));
            }
        }

        public DelegateCommand<ICloseableIHidable>? DoUpdateCmd { get; }

        public DelegateCommand<ICloseableIHidable>? DoUpdateDelayedCmd { get; }

        public UpdateProgressViewModel(UpdateProgressModel model)
        {
            _model = model;
            DoUpdateDelayedCmd = new DelegateCommand<ICloseableIHidable>(DoUpdateDelayedAction);
            DoUpdateCmd = new DelegateCommand<ICloseableIHidable>(DoUpdateAction);
        }

        private void DoUpdateAction(ICloseableIHidable closeable)
        {
            // ContextIdle makes the dispatcher finish higher-priority work before this runs; the
            // background task isn't awaited, so the command returns once the task is queued.
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                Task.Run(() => { DoUpdateDelayedCmd!.Execute(closeable); });
            }));
        }

        private void DoUpdateDelayedAction(ICloseableIHidable closeable)
        {
            _closeable = closeable;
            try
            {
                // Blocks this pool thread until the lookup finishes; a failure there surfaces
                // through Result as an AggregateException and lands in the catch below.
                var updater =
                    Task.Run(async () => { return await GetUpdaterAsync(); })
                        .Result;

                // This code runs on a pool thread, so window calls and the event go through the
                // application dispatcher; Hide runs before the event or DoUpdate, and Close after.
                System.Windows.Application.Current.Dispatcher?.Invoke(new Action(() =>
                    {
                        if (updater == null)
                        {
                            _closeable.Hide();
                            OnCheckingForUpdateCompleted?.Invoke(this, new CheckingForUpdateCompletedArgs
                            {
                                Status = CheckingForUpdateStatus.NoUpdatesAvailable
                            });

                            _closeable.Close();
                            return;
                        }

                        _closeable.Hide();
                        updater.DoUpdate(this);

                        _closeable.Close();
                    })
                    );
            }
            catch (Exception ex)
            {
                // A failed check or update still ends the check, so the program goes on with the
                // version it has.
                Log.Error(ex.GetFullInfo(true));
                System.Windows.Application.Current.Dispatcher?.Invoke(new Action(() =>
                    {
                        OnCheckingForUpdateCompleted?.Invoke(this, new CheckingForUpdateCompletedArgs
                        {
                            Status = CheckingForUpdateStatus.Undefined
                        });

                        _closeable.Close();
                    })
                    );
            }
        }

        private async Task<HomemadeUpdater?> GetUpdaterAsync()
        {
            var updater = await _model.GetUpdaterAsync(this);
            // Delays the result by one second, blocking the thread rather than awaiting a delay.
            Thread.Sleep(TimeSpan.FromSeconds(1));
            return updater;
        }


        /// <summary>
        /// Видимость окна обновлятора "Pelrovex.Updater.exe"
        /// </summary>
        public Visibility UpdaterVisibility
        {
            // Each set raises a change notification, even when the value is unchanged; nothing in
            // this class assigns it.
            get { return _updaterVisibility; }
            set
            {
                _updaterVisibility = value;
                RaisePropertyChanged(nameof(UpdaterVisibility));
            }
        }
    }
}
