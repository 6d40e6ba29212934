/*
 * Serializable command that identifies an account database only by its Guid.
 */
using System;
using Pelrovex.DataContracts.Data;

namespace Cysabex.WebSocketCommands.Implementation
{
    [Serializable]
    public class DeleteAccessDatabaseCommand : WebSocketCommand
    {
        public Guid AccountDatabaseId { get; set; }
    }
}
