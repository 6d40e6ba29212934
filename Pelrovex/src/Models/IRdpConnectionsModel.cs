/*
 * Holds a user's RDP sessions, with async methods to reload the list and to close sessions in bulk
 * or one at a time.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelrovex.DataContracts.Data;

namespace Pelrovex.Models
{
    public interface IRdpConnectionsModel
    {
        IList<UserRdpSessionsDTO> RdpSessionsList { get; }
        Task CloseSessionsAsync(IEnumerable<UserRdpSessionsDTO> rdpSessionsList);
        Task CloseRemoteSessionAsync(UserRdpSessionsDTO rdpSession);
        Task LoadRdpSessionListAsync();
    }
}
