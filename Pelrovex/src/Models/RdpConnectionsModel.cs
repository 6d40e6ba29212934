/*
 * Fetches the current account's RDP sessions from the server that issued the application ticket,
 * and closes the sessions the user selected. LoadRdpSessionListAsync refills the shared
 * RdpSessionsList in place. CloseSessionsAsync sends close requests one by one through
 * CloseRemoteSessionAsync and then reloads the list. Request failures are shown in a message box
 * and are not passed to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Pelrovex.Common;
using Pelrovex.DataContracts.Data;
using Pelrovex.Helpers;
using Pelrovex.Properties;
using Pelrovex.AppContext;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;

namespace Pelrovex.Models;

/// <summary>
/// Модель связанная с подключениями по Remote Desktop Protocol.
/// </summary>
public class RdpConnectionsModel : IRdpConnectionsModel
{
    /// <summary>
    /// This instance is never replaced, only cleared and refilled, so anyone holding the reference
    /// sees each reload; the cast to List when adding rows depends on it staying a List.
    /// </summary>
    public IList<UserRdpSessionsDTO> RdpSessionsList { get; } = new List<UserRdpSessionsDTO>();
        
    /// <summary>
    /// Получить список RDP-сессий.
    /// </summary>
    public async Task LoadRdpSessionListAsync()
    {
        var server = CurrentContext.Application.Ticket.IssuedBy;
        try
        {
            var terminalServerUserRdpSessionsTableResponse =
                await HttpClientHelper.GetAsync<TerminalServerUserRdpSessionsTableDTO>(
                    new Uri(server, "api_v2/CloudTerminalServers/FindUserRdpSessionsByAccountID"),
                    new NameValueCollection()
                    {
                        ["AccountID"] = CurrentContext.Application.ImpersonationData.AccountUserProperties.AccountId.ToString()
                    }, CurrentContext.Application.GlobalSettings.AppMode);

            // An error in the response is turned into an exception so the same catch reports it,
            // before the existing rows are touched.
            if (terminalServerUserRdpSessionsTableResponse.Error != null)
                throw new InvalidOperationException(terminalServerUserRdpSessionsTableResponse.Error.Description);
                
            // Clearing happens only after a successful response, so a failed load keeps the
            // previous rows.
            RdpSessionsList.Clear();
            ((List<UserRdpSessionsDTO>)RdpSessionsList).AddRange(terminalServerUserRdpSessionsTableResponse.Model.TerminalServerUserRdpSessionsTable.Rows);
        }
        catch (Exception exception)
        {
            MessageBox.Show(string.Format(Resources.RdpConnectionsViewModel_LoadRDPSessionList_A_problem_while_getting_remote_sessions_list_please_contact_with_support_and_tell_them_the_following_info_x, exception.Message), Resources.RdpConnectionsViewModel_LoadRDPSessionList_Error_while_getting_data, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
        
    /// <summary>
    ///  Закрыть сессии.
    /// </summary>
    /// <param name="rdpSessionsList">Список сессий.</param>
    public async Task CloseSessionsAsync(IEnumerable<UserRdpSessionsDTO> rdpSessionsList)
    {
        // Only rows marked Checked are closed, and the ToList snapshot is taken before any await.
        var rdpSessions = rdpSessionsList.Where(x => x.Checked).ToList();

        // Requests go one at a time; a failed close shows its own message and the loop moves on to
        // the next session.
        foreach (var rdpSession in rdpSessions)
            await CloseRemoteSessionAsync(rdpSession);
            
        // The list is reloaded after this one-second pause even when no rows were checked or every
        // close failed.
        await Task.Delay(TimeSpan.FromSeconds(1));
        await LoadRdpSessionListAsync();
    }
        
    /// <summary>
    /// Закрыть удаленную RDP сессию.
    /// </summary>
    /// <param name="rdpSession">Данные сессии.</param>
    public async Task CloseRemoteSessionAsync(UserRdpSessionsDTO rdpSession)
    {
        var closeSession = new CloudTerminalServerPostRequestCloseDTO
        {
            TerminalServerID = rdpSession.TerminalServerID,
            UserRdpSessionID = rdpSession.UserRdpSessionID
        };
        var server = CurrentContext.Application.Ticket.IssuedBy;
            
        try
        {
            // The response body is ignored; only a thrown exception counts as a failure.
            await HttpClientHelper.PostAsStringAsync(
                new Uri(server, "api_v2/CloudTerminalServers/CloseUserRdpSession"),
                JsonConvert.SerializeObject(closeSession), "application/json", CurrentContext.Application.GlobalSettings.AppMode);
        }
        catch (Exception)
        {
            // Only the session ID is shown; the exception details are dropped.
            MessageBox.Show(string.Format(Resources.RdpConnectionsViewModel_СloseRemoteSession_The_session_with_Id_0_could_not_be_found_and_closed,rdpSession.UserRdpSessionID));
        }
    }
}
