/*
 * Drives Launch1CParamsFactory.GetParams through the ways it turns a base's properties and the
 * launch instructions into an executable path and a command line. The table test covers the
 * branches by launch type, designer flag, delimiter and demo state, and client version. The
 * separate facts cover refusals, the published-web rule, the bitness paths and the roles switch.
 * All tests share one factory and one instruction set, and the helpers give each case a new base
 * ID.
 */
using Pelrovex.Common.Encrypt;
using Pelrovex.Common.Enums;
using Pelrovex.DatabaseLauncher;
using Pelrovex.DataContracts.Data;
using Pelrovex.Exceptions;
using Xunit;

namespace Pelrovex.Tests;

public class Launch1CParamsFactoryTests
{
    /// <summary>
    /// The instructions allow the launch and name separate x86 and x64 client folders, so the
    /// asserted path shows which folder a branch picked. The platform version is passed through to
    /// the result.
    /// </summary>
    private static readonly AccountDatabaseLaunchInstructionsDto Instruction = new()
    {
        LaunchAllowed = true, Path1CClient = "/opt/1c/x86", Path1CClientX64 = "/opt/1c/x64", PlatformVersion = "8.3.24",
    };

    private static readonly Launch1CParamsFactory Factory = new(new DesEncryptionProvider());

    /// <summary>
    /// A file base whose stored launch type and optional extra parameters vary per case. Its
    /// ApplicationName of 8.3 matters only when the launch type is automatic.
    /// </summary>
    private static AccountDatabasePropertiesDTO FileBase(LaunchType launchType, string launchParameters = null) => new()
    {
        ID = Guid.NewGuid(), IsFile = true, FilePath = "C:\\Bases\\Acc", LaunchType = (int)launchType,
        LaunchParameters = launchParameters, ApplicationName = "8.3", WebPublishPath = "https://web/acc",
    };

    /// <summary>
    /// A server base split by delimiter zone 42. Its stored thick-client launch type is overridden:
    /// the delimiter rows of the table end with a thin or web client.
    /// </summary>
    private static AccountDatabasePropertiesDTO Delimiter(bool isDemo, bool mustUseWeb) => new()
    {
        ID = Guid.NewGuid(), ServerName = "srv", DbName = "db", WebPublishPath = "https://web/d", LaunchType = (int)LaunchType.ThickClient,
        DelimiterInfo = new AccountDatabaseDelimiterDto { Zone = 42, SourceDatabaseName = "src", IsDemo = isDemo, DelimiterDatabaseMustUseWebService = mustUseWeb },
    };

    /// <summary>
    /// Columns are the branch label, the base, the designer flag, the expected executable name, the
    /// expected parameters and the launch type reported back. Designer mode picks the thick client
    /// even for a thin-client base. A delimiter base connects to its source database with a /Z zone
    /// switch unless it is a demo. A thick-client file base gets /RunModeOrdinaryApplication only
    /// when it has no parameters of its own. Active is treated like automatic, picking the thin
    /// client only for 8.3, and Remote falls back to the thin client.
    /// </summary>
    public static TheoryData<string, AccountDatabasePropertiesDTO, bool, string, string, LaunchType> Branches => new()
    {
        { "designer", FileBase(LaunchType.ThinClient), true, "1cv8.exe", "DESIGNER /F \"C:\\Bases\\Acc\";", LaunchType.ThickClient },
        { "delimiter", Delimiter(false, false), false, "1cv8c.exe", "ENTERPRISE /S srv\\src /Z -,42", LaunchType.ThinClient },
        { "delimiter web", Delimiter(false, true), false, "1cv8c.exe", "ENTERPRISE /ws https://web/d /Z -,42", LaunchType.ThinClientWeb },
        { "demo", Delimiter(true, false), false, "1cv8c.exe", "ENTERPRISE /ws https://web/d", LaunchType.ThinClientWeb },
        { "thick", FileBase(LaunchType.ThickClient), false, "1cv8.exe", "ENTERPRISE /F \"C:\\Bases\\Acc\";/RunModeOrdinaryApplication", LaunchType.ThickClient },
        { "thick with parameters", FileBase(LaunchType.ThickClient, "/UseHwLicenses"), false, "1cv8.exe", "ENTERPRISE /F \"C:\\Bases\\Acc\";/UseHwLicenses", LaunchType.ThickClient },
        { "thin", new AccountDatabasePropertiesDTO { ServerName = "srv", DbName = "db", LaunchType = (int)LaunchType.ThinClient, LaunchParameters = "/L ru" }, false, "1cv8c.exe", "ENTERPRISE /S srv\\db /L ru", LaunchType.ThinClient },
        { "auto 8.3", FileBase(LaunchType.AutoMod), false, "1cv8c.exe", "ENTERPRISE /F \"C:\\Bases\\Acc\";", LaunchType.ThinClient },
        { "auto other", new AccountDatabasePropertiesDTO { IsFile = true, FilePath = "C:\\B", LaunchType = (int)LaunchType.Active, ApplicationName = "8.2" }, false, "1cv8.exe", "ENTERPRISE /F \"C:\\B\";", LaunchType.ThickClient },
        { "fallback", FileBase(LaunchType.Remote), false, "1cv8c.exe", "ENTERPRISE /F \"C:\\Bases\\Acc\";", LaunchType.ThinClient },
    };

    [Theory]
    [MemberData(nameof(Branches))]
    public void EachBranchBuildsItsCommandLine(string branch, AccountDatabasePropertiesDTO database, bool isDesigner,
        string exe, string parameters, LaunchType launchType)
    {
        var arguments = Factory.GetParams(database, Instruction, isDesigner);

        // Assert.True with the branch label as its message names the failing row. Every row
        // expects the x86 folder because no bitness is set.
        Assert.True(Path.Combine("/opt/1c/x86", exe) == arguments.ProcessArguments.Client1CPath, branch);
        Assert.Equal(parameters, arguments.ProcessArguments.ExeParameters);
        // The tuple compares the remaining outputs in one assert: the resolved launch type, the
        // base ID, the platform version taken from the instructions, and the Launch action.
        Assert.Equal((launchType, database.ID, "8.3.24", LinkActionType.Launch),
            (arguments.LaunchType, arguments.AccountDatabaseId, arguments.PlatformVersion1C, arguments.Action));
    }

    [Fact]
    public void DesignerIsRefusedForDelimiterBases()
    {
        Assert.Throws<ArgumentException>(() => Factory.GetParams(Delimiter(false, false), Instruction, true));
    }

    [Fact]
    public void UnpublishedWebClientIsRefused()
    {
        var database = FileBase(LaunchType.ThinClientWeb);
        // A web-client launch needs the base to be published. Once IsPublished is set, the same
        // base launches with /ws and its publish path.
        Assert.Throws<LaunchValidationException>(() => Factory.GetParams(database, Instruction, false));

        database.IsPublished = true;
        Assert.Equal("ENTERPRISE /ws https://web/acc", Factory.GetParams(database, Instruction, false).ProcessArguments.ExeParameters);
    }

    [Fact]
    public void BitnessPicksItsPathAndNeedsIt()
    {
        var database = FileBase(LaunchType.ThickClient);
        database.Application1CBitDepth = ApplicationBitDepthEnum.X64;
        // Setting X64 switches to the x64 folder. Without an x64 path in the instructions the
        // factory throws ArgumentException, and null instructions throw ArgumentNullException.
        Assert.Equal(Path.Combine("/opt/1c/x64", "1cv8.exe"), Factory.GetParams(database, Instruction, false).ProcessArguments.Client1CPath);

        var noX64 = new AccountDatabaseLaunchInstructionsDto { Path1CClient = "/opt/1c/x86" };
        Assert.Throws<ArgumentException>(() => Factory.GetParams(database, noX64, false));
        Assert.Throws<ArgumentNullException>(() => Factory.GetParams(database, null, false));
    }

    [Fact]
    public void RolesAddTheProcessingSwitch()
    {
        var database = FileBase(LaunchType.ThinClient);
        database.RolesJHO = "JHO";
        // With roles set, the thin-client command gains a space and a /C switch that quotes the
        // roles, followed by an assignment whose value is empty in this run.
        Assert.Equal("ENTERPRISE /F \"C:\\Bases\\Acc\"; /C \"JHO; Путь=\"",
            Factory.GetParams(database, Instruction, false).ProcessArguments.ExeParameters);
    }
}
