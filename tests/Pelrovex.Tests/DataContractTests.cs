/*
 * Checks how the data contract classes map to wire formats and apply their own rules. It covers an
 * XmlSerializer reading of the impersonation reply, the IsValid ranges on two request types, the
 * layout of the error text, building a session record from session parameters, and the element
 * names DataContractSerializer writes. Each test builds its own objects and asserts on public
 * properties, so the tests share no state and can run in any order.
 */
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Pelrovex.Common.Enums;
using Pelrovex.DataContracts.Data;
using Xunit;

namespace Pelrovex.Tests;

public class DataContractTests
{
    [Fact]
    public void ImpersonationReplyReadsEveryPart()
    {
        // Element names follow the service reply. The inner AccountDatabaseList is one entry
        // inside the outer list wrapper. Role items and the bit depth are written as enum member
        // names, while LaunchType is a plain number.
        const string xml = """
            <Result>
              <AccountUserProperties><ID>aaaaaaaa-0000-0000-0000-000000000001</ID><AccountID>11111111-1111-1111-1111-111111111111</AccountID><Login>demo</Login></AccountUserProperties>
              <AccountProperties><AccountCaption>Ромашка</AccountCaption><IndexNumber>7</IndexNumber><Removed>false</Removed></AccountProperties>
              <AccountDatabasesBalance><AccountBalance>12.50</AccountBalance></AccountDatabasesBalance>
              <SegmentData><ID>33333333-3333-3333-3333-333333333333</ID><Stable83Version>8.3.24</Stable83Version></SegmentData>
              <AccountUserRolesList><Item>AccountUser</Item><Item>Accountadmin</Item></AccountUserRolesList>
              <AccountDatabaseList>
                <AccountDatabaseList>
                  <Caption>Бухгалтерия</Caption><ID>d1000000-0000-0000-0000-000000000001</ID><LaunchType>2</LaunchType>
                  <Delimiter><Zone>42</Zone><SourceDatabaseName>src</SourceDatabaseName><IsDemo>true</IsDemo></Delimiter>
                  <Application1CBitDepth>X64</Application1CBitDepth>
                </AccountDatabaseList>
              </AccountDatabaseList>
            </Result>
            """;

        // XmlSerializer matches elements to properties by name, so the asserts below also check
        // renamings such as AccountID to AccountId and Delimiter to DelimiterInfo, not just the
        // values.
        var data = (AccountUserImpersonateDataDto)new XmlSerializer(typeof(AccountUserImpersonateDataDto)).Deserialize(new StringReader(xml))!;

        Assert.Equal("demo", data.AccountUserProperties!.Login);
        Assert.Equal(Guid.Parse("11111111-1111-1111-1111-111111111111"), data.AccountUserProperties.AccountId);
        Assert.Equal("Ромашка", data.AccountProperties!.AccountCaption);
        Assert.Equal(12.50m, data.AccountDatabasesBalance!.AccountBalance);
        Assert.Equal("8.3.24", data.SegmentData!.Stable83Version);
        // Roles come back in document order, so the two sequences are compared element by element.
        Assert.Equal(new[] { AccountUserGroup.AccountUser, AccountUserGroup.Accountadmin }, data.AccountUserRolesList!.Items);
        // Assert.Single fails unless the inner list has exactly one entry, and it returns that
        // entry for the checks below.
        var database = Assert.Single(data.AccountDatabaseList!.AccountDatabaseList);
        Assert.Equal("Бухгалтерия", database.Caption);
        Assert.Equal(2, database.LaunchType);
        Assert.Equal(ApplicationBitDepthEnum.X64, database.Application1CBitDepth);
        Assert.Equal(42, database.DelimiterInfo!.Zone);
        Assert.True(database.DelimiterInfo.IsDemo);
    }

    /// <summary>
    /// A request is valid only with a non-empty server ID and a session ID of zero or more. Zero
    /// passes, -1 fails, and Guid.Empty fails even with session 3.
    /// </summary>
    [Theory]
    [InlineData("7e000000-0000-0000-0000-000000000001", 0, true)]
    [InlineData("7e000000-0000-0000-0000-000000000001", -1, false)]
    [InlineData("00000000-0000-0000-0000-000000000000", 3, false)]
    public void CloseRequestNeedsServerAndNonNegativeSession(string serverId, int sessionId, bool valid)
    {
        var request = new CloudTerminalServerPostRequestCloseDTO { TerminalServerID = Guid.Parse(serverId), UserRdpSessionID = sessionId };
        Assert.Equal(valid, request.IsValid);
    }

    /// <summary>
    /// Both ends of the range 0..6 are accepted, and one step past either end is rejected.
    /// </summary>
    [Theory]
    [InlineData(0, true)]
    [InlineData(6, true)]
    [InlineData(7, false)]
    [InlineData(-1, false)]
    public void LaunchTypeRequestAcceptsZeroToSix(int launchType, bool valid)
    {
        Assert.Equal(valid, new PostRequestLaunchTypeDTO { LaunchType = launchType }.IsValid);
    }

    [Fact]
    public void ErrorPutsEachFieldOnItsOwnLine()
    {
        var error = new ErrorStucturedDTO { Code = 5, Description = "x", DebugInfo = "y" };
        // Every field starts on a new line, including the first one, and every field but the last
        // ends with a comma.
        Assert.Equal("\nCode: 5,\nDescription: x,\nDebugInfo: y", error.ToString());
    }

    [Fact]
    public void SessionFromParamsTakesServerFromCaller()
    {
        var serverId = Guid.NewGuid();
        var entry = new DateTime(2026, 12, 1, 9, 0, 0);
        // The session fields are copied from the parameters, while the server ID comes from the
        // second constructor argument.
        var session = new UserRdpSessionsDTO(new RdpSessionParams
        {
            UserRdpSessionID = 3, SessionName = "RDP-Tcp#3", UserName = "demo", SessionStatus = "Active",
            Downtime = new DateTime(2026, 12, 1, 1, 2, 30), EntryTime = entry,
        }, serverId);

        Assert.Equal((3, "RDP-Tcp#3", "demo", "Active", entry, serverId),
            (session.UserRdpSessionID, session.SessionName, session.UserName, session.SessionStatus, session.EntryTime, session.TerminalServerID));
        // An idle time of 1 h 2 min 30 s
        Assert.Equal(3750, session.Downtime);
        // Downtime is the time of day in seconds: 3600 + 120 + 30 = 3750. IdleInMinutes divides
        // that by 60, giving 62.5.
        Assert.Equal(62.5, session.IdleInMinutes);
    }

    [Fact]
    public void AccountDataTravelsUnderItsContractNames()
    {
        var stream = new MemoryStream();
        // The C# property names differ from the element names asserted below, so the contract
        // attributes decide what goes on the wire.
        new DataContractSerializer(typeof(AccountCommonDataDto)).WriteObject(stream,
            new AccountCommonDataDto { ReferralAccountId = Guid.Empty, Inn = "7700000000" });
        // WriteObject writes UTF-8 into the stream, so decoding the bytes as UTF-8 gives back the
        // XML text.
        var xml = Encoding.UTF8.GetString(stream.ToArray());

        // Guid.Empty is still written out in full as an element rather than being left out.
        Assert.Contains("<ReferralAccountID>00000000-0000-0000-0000-000000000000</ReferralAccountID>", xml);
        Assert.Contains("<INN>7700000000</INN>", xml);
    }
}
