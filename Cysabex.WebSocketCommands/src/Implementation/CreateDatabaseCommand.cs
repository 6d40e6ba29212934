/*
 * Serializable command carrying a single account database property set as its whole payload.
 */
using Pelrovex.DataContracts.Data;
using System;

namespace Cysabex.WebSocketCommands.Implementation
{
    [Serializable]
    public class CreateDatabaseCommand : WebSocketCommand
    {
        public AccountDatabasePropertiesDTO AccountDatabase { get; set; }
    }
}
