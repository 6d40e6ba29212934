/*
 * Runs the program's self-update. GetUpdaterAsync reads the running assembly's file version and
 * asks UpdateVersionChecker for the site configuration. If the site version is newer and allowed,
 * it asks the user on the UI thread, then has UpdateDownloader fetch the package, writing a
 * progress message to the view model at each step. Every failed or declined step ends in null, so
 * a caller gets an updater only when a package path exists. DoUpdate then closes the main window
 * and launches that package. SetAppConfigValue is independent of this flow and replaces one
 * appSettings entry.
 */
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Jalrorex.Logger;
using Pelrovex.Helpers;
using Pelrovex.Options;
using Pelrovex.Properties;
using Pelrovex.ViewModels;
using Pelrovex.Common.Extensions;


namespace Pelrovex.Updater
{
    /// <summary>
    /// Собственное обновление Pelrovex
    /// </summary>
    public class HomemadeUpdater
    {
        private static readonly ILogger42 Log = Logger42.GetLogger();

        /// <summary>
        /// Путь к файлу обновления
        /// </summary>
        public string UpdatePackPath { get; private set; }

        /// <summary>
        /// Новая версия обновления
        /// </summary>
        public Version NewVersion { get; private set; }

        /// <summary>
        /// Текущая версия
        /// </summary>
        public Version CurrentVersion { get; private set; }

        /// <summary>
        /// The constructor is private, so an instance exists only after GetUpdaterAsync has passed
        /// every step and set all three properties.
        /// </summary>
        private HomemadeUpdater()
        {
        }

        /// <summary>
        /// The steps run in a fixed order: the user is asked only after the site version is
        /// confirmed newer, and the download starts only after a Yes.
        /// </summary>
        public static async Task<HomemadeUpdater> GetUpdaterAsync(UpdateProgressViewModel updateProgressViewModel, ServiceType serviceType, UpdateSettings settings)
        {
            // Получить версию текущей программы
            Version curVersion;
            var vstr =
                FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            // When parsing fails, TryParse leaves curVersion null, and the check below relies on
            // that; a missing FileVersion also ends here.
            Version.TryParse(vstr, out curVersion);
            if (curVersion == null)
            {
                Log.Error("[CheckForUpdatesEx] Version parsing from {0} failed", vstr);
                return null;
            }

            updateProgressViewModel.ProgressText = "Текущая версия " + vstr + ". Поиск обновлений...";

            // Получить версию на сайте
            Link42ConfigurationDto configurationDto = await UpdateVersionChecker.GetVersionAtTheSite(serviceType);
            if (configurationDto == null)
            {
                updateProgressViewModel.ProgressText =
                    "Не удалось получить информацию о версии приложения на сайте облака";
                return null;
            }

            var newVersion = Version.Parse(configurationDto.Version);

            // Объект Version автоматически игнорирует лидирующие нули в каждом номере версии
            // Например, 12.09.345.6789 будет приравнен к 12.9.345.6789
            if (!configurationDto.AllowDownload ||
                newVersion <= curVersion)
            {
                updateProgressViewModel.ProgressText = Resources.HomemadeUpdater_GetUpdaterAsync_No_updates_available;
                Log.Debug("[CheckForUpdatesEx] Update skipped. Current {0} new {1}", curVersion.ToString(),
                    newVersion.ToString());
                return null;
            }

            updateProgressViewModel.ProgressText =
                string.Format(Resources.HomemadeUpdater_GetUpdaterAsync_There_is_a_new_version_available_0_,
                    newVersion);

            // The confirmation dialog must run on the UI thread, so a missing dispatcher is the
            // one case here that throws instead of returning null.
            if (Application.Current.Dispatcher == null)
                throw new InvalidOperationException(
                    "Невозможно получить Application.Current.Dispatcher. Обратитесь в службу поддержки");

            // Если на форме включен режим 'Выполнить обновление', обязательно спросить юзера 
            // хочет ли он обновления. А только потом вызывать обновление.
            updateProgressViewModel.UpdaterVisibility = Visibility.Visible;
            // Invoke blocks until the user answers; Yes is the default button, and any other
            // answer counts as a refusal.
            bool confirm = Application.Current.Dispatcher.Invoke(() =>
                MessageBox.Show(
                    $"Версия на сайте {newVersion} новее, чем установленная локально {curVersion}, выполнить обновление? \n\r Новая версия содержит новые возможности и исправления существующих проблем. \n\r Рекомендуется выполнить обновление.",
                    AppContext.CurrentContext.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.Yes
                    ) == MessageBoxResult.Yes);
            // The panel shown before the question is hidden again whatever the answer.
            updateProgressViewModel.UpdaterVisibility = Visibility.Collapsed;

            if (!confirm)
            {
                updateProgressViewModel.ProgressText = "Отказ в обновление. Запуск текущей версии.";
                return null;
            }

            // загрузка обновления
            Log.Debug("[CheckForUpdatesEx] Update starts. Current {0} Actual {1}", curVersion.ToString(),
                newVersion.ToString());
            updateProgressViewModel.ProgressText = Resources.HomemadeUpdater_GetUpdaterAsync_Updates_are_available_Downloading;

            // Скачать обновление
            var updatePackPath = await UpdateDownloader.DownloadUpdate(serviceType, settings, configurationDto);
            // DownloadUpdate returns null both when no package matches the platform and when any
            // download step throws, so both cases end here.
            if (string.IsNullOrEmpty(updatePackPath))
            {
                updateProgressViewModel.ProgressText = "Скачивание обновления завершилось с ошибкой. Проверьте ваше подключение к сети или обратитесь с службу поддержки solmeVik"; 
                return null;
            }

            // Загрузка завершена
            updateProgressViewModel.ProgressText = "Обновление успешно получено. Приступаем к обновлению.";

            return new HomemadeUpdater
            {
                UpdatePackPath = updatePackPath,
                NewVersion = newVersion,
                CurrentVersion = curVersion
            };
        }

        /// <summary>
        /// Выполнить обновление
        /// </summary>
        public void DoUpdate(UpdateProgressViewModel updateProgressViewModel)
        {
            // Relies on UpdatePackPath set by GetUpdaterAsync; the progress text is written before
            // the main window closes.
            updateProgressViewModel.ProgressText =
                Resources.HomemadeUpdater_DoUpdate_Updating_Pelrovex_Updates_setup_;
            Application.Current.MainWindow.Close();
            // Запустить установщик обновления, процесс установки обновления продолжится в другом процессе установщика.
            ProcessWindowHelper.OpenProcess(UpdatePackPath);
        }

        /// <summary>
        /// Меняет в App.config значение параметра application
        /// </summary>
        /// <param name="paramName">Имя параметра</param>
        /// <param name="paramValue">Новое значение для параметра</param>
        public static bool SetAppConfigValue(string paramName, string paramValue)
        {
            try
            {
                // ConfigurationUserLevel.None opens the config file that belongs to the
                // executable, not a per-user file.
                Configuration configuration =
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // Removing the key first matters because AppSettings.Settings.Add on an existing
                // key appends the value comma-separated instead of replacing it. Removing an
                // absent key does nothing.
                configuration.AppSettings.Settings.Remove(paramName);
                configuration.Save(ConfigurationSaveMode.Modified);
                // RefreshSection makes the next ConfigurationManager.AppSettings read come from
                // disk, not from the cached section.
                ConfigurationManager.RefreshSection("appSettings");

                configuration.AppSettings.Settings.Add(paramName, paramValue);

                configuration.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");

                return true;
            }
            catch (Exception ex)
            {
                // Any failure while opening, editing or saving the file is logged and reported as
                // false instead of thrown.
                Log.Error(ex.GetFullInfo(true));
                return false;
            }
        }
    }
}
