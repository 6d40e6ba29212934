/*
 * Serializable command with the same single property-set payload as CreateDatabaseCommand and
 * UpdateDatabaseCommand.
 */
using Pelrovex.DataContracts.Data;
using System;

namespace Cysabex.WebSocketCommands.Implementation
{
    [Serializable]
    public class GrandAccessDatabaseCommand : WebSocketCommand
    {
        public AccountDatabasePropertiesDTO AccountDatabase { get; set; }
    }        
}
