/*
 * Round-trips each database command through JSON. It serializes against the base WebSocketCommand
 * type and reads the result back with the project's DeserializeFromJson. Each command must return
 * as its own concrete type with its database id intact.
 */
using Cysabex.WebSocketCommands.Implementation;
using Newtonsoft.Json;
using Pelrovex.Common.Extensions;
using Pelrovex.DataContracts.Data;
using Xunit;

namespace Pelrovex.Tests;

public class WebSocketCommandTests
{
    /// <summary>
    /// One static id serves every case and the final assertion, so they compare against the same
    /// value.
    /// </summary>
    private static readonly Guid DatabaseId = Guid.NewGuid();

    public static TheoryData<WebSocketCommand> Commands => new()
    {
        new CreateDatabaseCommand { AccountDatabase = new AccountDatabasePropertiesDTO { ID = DatabaseId } },
        new UpdateDatabaseCommand { AccountDatabase = new AccountDatabasePropertiesDTO { ID = DatabaseId } },
        new GrandAccessDatabaseCommand { AccountDatabase = new AccountDatabasePropertiesDTO { ID = DatabaseId } },
        new DeleteDatabaseCommand { AccountDatabaseId = DatabaseId },
        new DeleteAccessDatabaseCommand { AccountDatabaseId = DatabaseId },
    };

    [Theory]
    [MemberData(nameof(Commands))]
    public void CommandComesBackAsItsOwnType(WebSocketCommand sent)
    {
        // The sender names the concrete type, as the socket server does.
        var json = JsonConvert.SerializeObject(sent, typeof(WebSocketCommand),
            new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });

        var received = json.DeserializeFromJson<WebSocketCommand>();

        Assert.IsType(sent.GetType(), received);
        // Delete commands hold the id directly; the other three reach it through AccountDatabase
        // by dynamic access.
        var id = received switch
        {
            DeleteDatabaseCommand c => c.AccountDatabaseId,
            DeleteAccessDatabaseCommand c => c.AccountDatabaseId,
            _ => ((dynamic)received).AccountDatabase.ID,
        };
        // One arm is dynamic, which makes id dynamic; the cast fixes the Guid overload of
        // Assert.Equal.
        Assert.Equal(DatabaseId, (Guid)id);
    }
}
