/*
 * Serializable command carrying one account database property set, shaped like
 * CreateDatabaseCommand.
 */
using System;
using Pelrovex.DataContracts.Data;

namespace Cysabex.WebSocketCommands.Implementation
{
    [Serializable]
    public class UpdateDatabaseCommand : WebSocketCommand
    {
        public AccountDatabasePropertiesDTO AccountDatabase { get; set; }
    }
}
