/*
 * Keeps a WebSocket connection to the cloud server open and passes incoming commands to a command
 * processor on the UI thread. The constructor starts a background loop. Every ten seconds the loop
 * checks the socket; if it isn't open, the loop closes it and builds a new one with a token
 * cookie, attaches the handlers and connects. Each message is deserialized into a WebSocketCommand
 * and queued on the dispatcher at background priority. CloseConnection only clears a flag; the
 * loop sees it after its current delay, then detaches the handlers and closes the socket.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Jalrorex.Logger;
using Cysabex.WebSocketCommands;
using Cysabex.WebSocketCommands.Implementation;
using Pelrovex.Common.Enums;
using Pelrovex.Common.Extensions;
using Pelrovex.Options;
using Pelrovex.ViewModels.Base;
using WebSocketSharp;

namespace Pelrovex.WebSocketConnection
{
    public class WsConnectionProvider
    {
        private readonly WsCommandProvider _wsCommandProvider;

        private static readonly ILogger42 Logger = Logger42.GetLogger();

        private WebSocket? _activeWs;
        /// <summary>
        /// Written by CloseConnection and read by the background loop, which runs until this
        /// becomes false.
        /// </summary>
        private bool _connectionAlive = true;


        public WsConnectionProvider(BaseViewModel viewModel, GlobalSettings settings, 
            ServiceType serviceType, Styles styles)
        {
            _wsCommandProvider = new WsCommandProvider(viewModel);

            // StartNew with an async lambda isn't awaited, so the constructor returns at once
            // while the reconnect loop runs in the background.
            Task.Factory.StartNew(async () => await InstallConnection(serviceType, settings, styles));
        }

        public void CloseConnection()
        {
            _connectionAlive = false;
        }

        /// <summary>
        /// Установить соединение.
        /// </summary>
        private async Task InstallConnection(ServiceType serviceType, GlobalSettings settings, Styles styles)
        {
           // One handler instance, so the same one that is added can be removed at the end.
           EventHandler<MessageEventArgs> onMessage = (_, e) => OnMessageHandler(e, settings, styles);

           while (_connectionAlive)
           {
                try
                {
                    // continue still runs the finally block, so an open socket is checked again
                    // every ten seconds.
                    if (_activeWs is { ReadyState: WebSocketState.Open })
                    {
                        continue;
                    }

                    // Closes the stale socket before replacing it; on the first pass there is
                    // none.
                    _activeWs?.Close(CloseStatusCode.Normal);
                    _activeWs = new WebSocket(serviceType.WsServer.HostUri);
                    _activeWs.SetCookie(GetCookie(settings));

                    _activeWs.OnMessage += onMessage;
                    _activeWs.OnError += OnErrorHandler;

                    // WebSocketSharp's Connect is synchronous, so this loop waits here until the
                    // attempt ends.
                    _activeWs.Connect();
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Ошибка установки соединения с облаком");
                }
                finally
                {
                    // Runs after every pass, whether it connected, skipped or failed, so there is
                    // at most one attempt per ten seconds.
                    await Task.Delay(TimeSpan.FromSeconds(10));
                }
           }

           if (_activeWs != null)
           {
                _activeWs.OnMessage -= onMessage;
                _activeWs.OnError -= OnErrorHandler;
           }

           // The handlers are detached first, so no further messages reach the command processor
           // while the socket closes.
           _activeWs?.Close(CloseStatusCode.Normal);
        }

        private static WebSocketSharp.Net.Cookie GetCookie(GlobalSettings settings)
        {
            // In Rdp mode the token is the internal prefix followed by the impersonated account
            // login; in any other mode it is the application's authentication JWT.
            var jsonWebToken = settings.AppMode != AppModes.Rdp 
                ? Pelrovex.AppContext.CurrentContext.Application.Ticket.AuthenticationJsonWebToken
                : WebSocketConstants.InternalSystemTokenWithLoginPrefix + Pelrovex.AppContext.CurrentContext.Application.ImpersonationData.AccountUserProperties.Login;

            return new WebSocketSharp.Net.Cookie("Token", jsonWebToken);
        }

        private void OnMessageHandler(MessageEventArgs e, GlobalSettings settings, Styles styles)
        {
            WebSocketCommand? receivedCommandInfo = e.Data.DeserializeFromJson<WebSocketCommand>();

            // A message that deserializes to null throws here, so nothing is queued for it.
            if (receivedCommandInfo == null)
            {
                throw new InvalidOperationException($"Полученна недостимая команда {e.Data}. Допускаются только команды типа {typeof (WebSocketCommand)}");
            }
            // BeginInvoke queues the command on the UI thread without waiting, so the socket's
            // receive thread isn't blocked; Background priority runs it after pending input and
            // rendering work.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => _wsCommandProvider.ProcessCommand(receivedCommandInfo, settings, styles)));
        }

        /// <summary>
        /// Обработка ошибки соединения
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргументы ошибки</param>
        private static void OnErrorHandler(object? sender, ErrorEventArgs e)
        {
            // Only logs the error; recovery is left to the loop, which replaces the socket once
            // its state is no longer Open.
            Logger.Error(e.Exception, "Ошибка в устаноавленном соединение с облаком");
        }
    }
}
