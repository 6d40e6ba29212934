/*
 * Backs a login window: on login it validates the annotated properties, fills a ticket taken from
 * the container with the login and the password read from the PasswordBox's SecureString, and
 * awaits the model's Login on a pool thread. The login button is disabled for the duration and
 * re-enabled in every outcome, and each failure type is turned into text in ErrorMsg. The register
 * and reset-password commands open pages under the configured host URI in the default browser. All
 * commands are built once in the constructor and capture the option values read there.
 */
using Jalrorex.Logger;
using Pelrovex.Authorization;
using Pelrovex.Models;
using Pelrovex.Options;
using Microsoft.Extensions.Options;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Pelrovex.Common.Extensions;
using Pelrovex.Exceptions;
using Pelrovex.Interfaces;
using Pelrovex.Properties;
using Microsoft.Extensions.DependencyInjection;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Validations.Base;
using System.Windows.Controls;

namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Модель представления, реализующая интерфейс <see cref="ILoginModeViewModel"/>
    /// </summary>
    public class LoginModeViewModel : BindableBase, ILoginModeViewModel
    {
        /// <summary>
        /// Starts true so the button is usable before any attempt has been made.
        /// </summary>
        private bool _isLoginBtnEnabled = true;
        private string _errorMsg;

        private ILoginModeModel Model { get; }

        /// <summary>
        /// Флаг доступности кнопки входа
        /// </summary>
        public bool IsLoginBtnEnabled
        {
            get => _isLoginBtnEnabled;
            set
            {
                _isLoginBtnEnabled = value;
                RaisePropertyChanged(nameof(IsLoginBtnEnabled));
            }
        }

        /// <summary>
        /// Логин для входа
        /// </summary>
        [Required(ErrorMessage = "Не заполнен логин")]
        public string Login { get; set; }

        /// <summary>
        /// Пароль для входа
        /// </summary>
        private SecureString SecurePassword { get; set; }

        /// <summary>
        /// Текст ошибки
        /// </summary>
        public string ErrorMsg
        {
            get => _errorMsg;
            set
            {
                _errorMsg = value;
                RaisePropertyChanged(nameof(ErrorMsg));
            }
        }

        /// <summary>
        /// Команда закрытия
        /// </summary>
        public DelegateCommand<ICloseable> CloseViewCmd { get; } =
            new DelegateCommand<ICloseable>(closeable => closeable.Close());

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="serviceType">Настройки сервиса</param>
        /// <param name="settings">Глобальные настройки приложения</param>
        /// <param name="serviceProvider">Инстанс провайдера сервисов</param>
        public LoginModeViewModel(ILoginModeModel model,
            IOptions<ServiceType> serviceType,
            IOptions<GlobalSettings> settings,
            IServiceProvider serviceProvider)
        {
            Model = model;
            // The option values are read once here; the commands keep these instances for the life
            // of the view model.
            SetupCommands(serviceType.Value, settings.Value, serviceProvider);
        }

        private void SetupCommands(ServiceType serviceType, GlobalSettings settings, IServiceProvider serviceProvider)
        {
            LoginCmd = new DelegateCommand<ICloseable>(async closeable =>
                await LoginAction(closeable, serviceType, settings, serviceProvider));
            // The view passes the PasswordBox itself because its password is not exposed as a
            // bindable property; the handler copies only the SecureString.
            PasswordChangedCommand = new DelegateCommand<PasswordBox>(PasswordChangedAction);
            RegisterCmd = new DelegateCommand(() => RegisterAction(serviceType));
            ResetPasswordCmd = new DelegateCommand(() => ResetPasswordAction(serviceType));
        }

        private void PasswordChangedAction(PasswordBox passwordBox)
        {
            // A null box leaves SecurePassword null.
            SecurePassword = passwordBox?.SecurePassword;
        }

        /// <summary>
        /// Команда входа
        /// </summary>
        public DelegateCommand<ICloseable> LoginCmd { get; private set; }

        /// <summary>
        /// Команда регистрации
        /// </summary>
        public DelegateCommand RegisterCmd { get; private set; }

        private static void RegisterAction(ServiceType serviceType)
        {
            // Setting Path replaces whatever path HostUri carries, keeping its scheme, host and
            // port.
            var uriBuilder = new UriBuilder(serviceType.Cp.HostUri) { Path = "signup" };

            // UseShellExecute makes the shell open the URI with its default handler instead of
            // trying to run it as a program.
            Process.Start(new ProcessStartInfo(uriBuilder.Uri.ToString())
            {
                UseShellExecute = true,
                Verb = "open",
            });
        }

        /// <summary>
        /// Команда сброса пароля
        /// </summary>
        public DelegateCommand ResetPasswordCmd { get; private set; }

        private static void ResetPasswordAction(ServiceType serviceType)
        {
            var uriBuilder = new UriBuilder(serviceType.Cp.HostUri) { Path = "resetpassword" };

            Process.Start(new ProcessStartInfo(uriBuilder.Uri.ToString())
            {
                UseShellExecute = true,
                Verb = "open",
            });
        }

        /// <summary>
        /// Команда изменения PasswordBox
        /// </summary>
        public DelegateCommand<PasswordBox> PasswordChangedCommand { get; private set; }

        private async Task LoginAction(ICloseable closeable, ServiceType serviceType, GlobalSettings settings, IServiceProvider serviceProvider)
        {

            // Any validation result stops the attempt before a ticket is created; with Login empty
            // the Required attribute gives "Не заполнен логин".
            var validationResults = this.TryValidate().ToArray();

            if (validationResults.Length > 0)
            {
                // Several messages are joined with ";" and a line break into one error text.
                ErrorMsg = string.Join(";\r\n", validationResults.Select(o => o.ErrorMessage));

                return;
            }

            // A fresh ticket is taken from the container for each attempt.
            var ticket = serviceProvider.GetRequiredService<ITicket>();

            ticket.UserName = Login;
            // NetworkCredential is used to turn the SecureString into a plain string for the
            // ticket.
            ticket.Password = new System.Net.NetworkCredential(string.Empty, SecurePassword).Password;

            try
            {
                // The old error is cleared and the button disabled before the call, so the button
                // cannot start a second attempt while this one runs.
                ErrorMsg = string.Empty;
                IsLoginBtnEnabled = false;

                // Task.Run keeps the model call off the UI thread; the await resumes on the
                // calling context, so the property setters below run there.
                await Task.Run(async () => await Model.Login(serviceType, ticket));

                serviceProvider.GetService<IApplication>();

                // The window is closed only after the login succeeds (the auth provider has saved
                // the ticket); any exception leaves the window open with the error shown.
                closeable.Close();
            }
            catch (AccessDeniedException)
            {
                // A denial of rights shows a fixed resource message and is logged only at debug
                // level.
                ErrorMsg = Resources.Message_YouDidNotHaveRightsOnThisAction;
                Log.Debug(ErrorMsg);
            }
            catch (ModelValidationException validationException)
            {
                // Validation failures from the model show their own message without being logged.
                ErrorMsg = validationException.Message;
            }
            catch (Exception ex)
            {
                // Any other exception is logged as a warning and shown in full, with GetFullInfo
                // called with false.
                Log.Warn(ex, "Auth");
                ErrorMsg = ex.GetFullInfo(false);
            }
            finally
            {
                // Runs on success and on every caught error, so the button never stays disabled.
                IsLoginBtnEnabled = true;
            }
        }

        /// <summary>
        /// Логгер сервера
        /// </summary>
        private static ILogger42 Log { get; } = Logger42.GetLogger();
    }
}
