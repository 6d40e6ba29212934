/*
 * Serializable command naming one account database by Guid, shaped like
 * DeleteAccessDatabaseCommand.
 */
using System;
using Pelrovex.DataContracts.Data;

namespace Cysabex.WebSocketCommands.Implementation
{
    [Serializable]
    public class DeleteDatabaseCommand : WebSocketCommand
    {
        public Guid AccountDatabaseId { get; set; }
    }
}
