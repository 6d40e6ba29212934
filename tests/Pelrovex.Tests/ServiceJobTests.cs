/*
 * Exercises the program's service jobs end to end against a stub service process. It covers
 * signing in and keeping tokens, refreshing an expired token, impersonation in client and cloud
 * mode, launching a base and recording the launch, the web socket command push, the update check
 * and download, and how service errors surface. ServiceStubFixture starts one stub per test class;
 * some tests also start their own stub or a RawHttpServer with scripted replies. SignIn makes its
 * application current and copies the tokens it gets into the static HttpExtensions fields.
 */
using System.Configuration;
using System.Net;
using Cysabex.WebSocketCommands.Implementation;
using Jalrorex.Logger;
using Newtonsoft.Json.Linq;
using Pelrovex.AppContext;
using Pelrovex.Authorization;
using Pelrovex.Authorization.Impersonation;
using Pelrovex.Common.Encrypt;
using Pelrovex.Common.Enums;
using Pelrovex.Common.Extensions;
using Pelrovex.Common.Helpers;
using Pelrovex.DatabaseLauncher;
using Pelrovex.DataContracts.Data;
using Pelrovex.Exceptions;
using Pelrovex.Helpers;
using Pelrovex.Models.TreeViewItemDb;
using Pelrovex.Services.AccountDatabaseServices;
using Pelrovex.Tests.Support;
using Pelrovex.Updater;
using Xunit;

namespace Pelrovex.Tests;

/// <summary>
/// Starts one stub service process on a free port when the class fixture is created and stops it on
/// Dispose. The URI ends with a slash so that relative paths such as admin/activities append to it.
/// </summary>
public sealed class ServiceStubFixture : IDisposable
{
    public ServiceStubFixture()
    {
        var port = StubProcess.FreePort();
        Stub = StubProcess.Start("ServiceStub", port, "--urls", $"http://127.0.0.1:{port}");
        Uri = new Uri($"http://127.0.0.1:{port}/");
    }

    public StubProcess Stub { get; }
    public Uri Uri { get; }
    public void Dispose() => Stub.Dispose();
}

/// <summary>
/// The program's service jobs against the service stand-in. CurrentContext and the tokens are
/// static, so these tests run one after another with the other users of the logger.
/// </summary>
[Collection("Logger")]
public class ServiceJobTests : IClassFixture<ServiceStubFixture>
{
    /// <summary>
    /// Two of the listed bases: a file base in the Ready state and one still InProcessing.
    /// </summary>
    private static readonly Guid FileBaseId = Guid.Parse("d1000000-0000-0000-0000-000000000001");
    private static readonly Guid InProcessingBaseId = Guid.Parse("d1000000-0000-0000-0000-000000000003");
    private readonly Uri _service;

    public ServiceJobTests(ServiceStubFixture fixture) => _service = fixture.Uri;

    /// <summary>
    /// Signs in as the demo user through the persistent provider with an in-memory ticket store,
    /// and returns the store so callers can inspect what was saved.
    /// </summary>
    private static async Task<(TestApplication App, MemoryTicketStorage Storage)> SignIn(Uri service)
    {
        var storage = new MemoryTicketStorage();
        var app = new TestApplication(service, AppModes.Client) { AuthProvider = new ClientModePersistentAuthProvider(storage, Logger42.GetLogger()) };
        CurrentContext.Application = app;
        app.Ticket = await app.AuthProvider.Authorize(app.ServiceType, app.GlobalSettings, new NetworkCredential("demo", "demo123"));
        return (app, storage);
    }

    [Fact]
    public async Task SignInHoldsTokensAndSavedTicketIsChecked()
    {
        var (app, storage) = await SignIn(_service);

        // IssuedBy keeps only the scheme, host and port of the service address.
        Assert.Equal(("demo", new Uri(_service.GetLeftPart(UriPartial.Authority))), (app.Ticket.UserName, app.Ticket.IssuedBy));
        // The new tokens are also held in the static HttpExtensions fields that later requests
        // use.
        Assert.Equal((app.Ticket.AuthenticationJsonWebToken, app.Ticket.RefreshToken), (HttpExtensions.AuthenticationJsonWebToken, HttpExtensions.RefreshToken));
        Assert.Same(app.Ticket, storage.Saved);

        // Signing in again without credentials takes the saved ticket once the service says its token is valid.
        HttpExtensions.AuthenticationJsonWebToken = null;
        // Assert.Same shows that the saved instance itself comes back, not a newly built ticket.
        Assert.Same(storage.Saved, await app.AuthProvider.Authorize(app.ServiceType, app.GlobalSettings));

        var wrong = await Assert.ThrowsAsync<ModelValidationException>(() =>
            app.AuthProvider.Authorize(app.ServiceType, app.GlobalSettings, new NetworkCredential("demo", "wrong")));
        // The service's error text becomes the exception message unchanged.
        Assert.Equal("Неверный логин или пароль", wrong.Message);

        // A reply without tokens is no sign-in: nothing replaces the saved ticket.
        var saved = storage.Saved;
        // RawHttpServer answers with the given raw response: here an empty JSON object with a
        // matching Content-Length of 2.
        using var noTokens = new RawHttpServer(_ => "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: 2\r\nConnection: close\r\n\r\n{}");
        await Assert.ThrowsAsync<InvalidOperationException>(() => app.AuthProvider.Authorize(
            new TestApplication(noTokens.Uri, AppModes.Client).ServiceType, app.GlobalSettings, new NetworkCredential("demo", "demo123")));
        Assert.Same(saved, storage.Saved);
    }

    [Fact]
    public async Task ExpiredTokenIsRefreshedOnceAndRequestSucceeds()
    {
        var port = StubProcess.FreePort();
        // A private stub whose access tokens live one second, so the shared stub's tokens are left
        // alone.
        using var stub = StubProcess.Start("ServiceStub", port, "--urls", $"http://127.0.0.1:{port}", "--AccessTokenLifetimeSeconds", "1");
        var (app, storage) = await SignIn(new Uri($"http://127.0.0.1:{port}/"));
        var expired = HttpExtensions.AuthenticationJsonWebToken;
        // Waiting 1.5 seconds lets the one-second token expire before the request is made.
        await Task.Delay(1500);

        // The request goes out while the held token has expired. The helper obtains a new token,
        // and the call still returns OK.
        var body = await HttpClientHelper.GetAsStringAsync(new Uri(app.Ticket.IssuedBy, "api/Identity/TestConnection"), null, AppModes.Client);

        Assert.Equal("OK", body);
        Assert.NotEqual(expired, HttpExtensions.AuthenticationJsonWebToken);
        // The refreshed token is written back to the saved ticket as well as to the static field.
        Assert.Equal(HttpExtensions.AuthenticationJsonWebToken, storage.Saved.AuthenticationJsonWebToken);
    }

    [Fact]
    public async Task ImpersonationFillsContextInClientAndCloudMode()
    {
        var (app, _) = await SignIn(_service);
        // Impersonation fills the application's impersonation data and the shared cloud base list
        // for the signed-in user.
        await new ClientUserImpersonatorByToken().Impersonate();
        AssertDemoContext(app);

        // Cloud mode uses its own provider without ticket storage, and the cloud application
        // replaces the client one in the shared context before signing in.
        var cloud = new TestApplication(_service, AppModes.Cloud) { AuthProvider = new CloudModeAuthProvider() };
        CurrentContext.Application = cloud;
        cloud.Ticket = await cloud.AuthProvider.Authorize(cloud.ServiceType, cloud.GlobalSettings, new NetworkCredential("demo", "demo123"));
        await new CloudUserImpersonator().Impersonate();
        AssertDemoContext(cloud);
    }

    private static void AssertDemoContext(TestApplication app)
    {
        Assert.Equal("demo", app.ImpersonationData.AccountUserProperties!.Login);
        Assert.Contains(AccountUserGroup.Accountadmin, app.ImpersonationData.AccountUserRolesList!.Items!);
        // The stub lists four bases for the demo user, and the same count is expected in both
        // modes.
        Assert.Equal(4, CurrentContext.CloudDatabasesList.GetAll().Count);
        Assert.Contains(CurrentContext.CloudDatabasesList.GetAll(), db => db.ID == FileBaseId && db.State == "Ready");
    }

    [Fact]
    public async Task LaunchStartsOneCWithFactoryArgumentsAndIsRecorded()
    {
        var (app, _) = await SignIn(_service);
        await new ClientUserImpersonatorByToken().Impersonate();
        var databases = CurrentContext.CloudDatabasesList.GetAll();
        var service = new RemoteAccountDatabaseService();
        var log = Path.GetTempFileName();
        // The launched executables record their arguments in this empty temp file, one line per
        // launch.
        Environment.SetEnvironmentVariable("PELROVEX_1C_LOG", log);

        var database = databases.Single(db => db.ID == FileBaseId);
        // The service returns the instructions for this base, carrying the client paths and
        // platform version that the factory needs.
        var instructions = await service.GetLaunchDatabaseInstructions(new RemoteClientModeTreeViewItemDb { ObjectModel = database }, app);
        Assert.True(instructions.LaunchAllowed);
        var launcher = new AccountDatabaseCloudLauncher();
        // Both launches start processes and return before anything is recorded.
        await launcher.LaunchEnterpriseAsync(database, instructions);
        await launcher.LaunchDesignerAsync(database, instructions);

        var factory = new Launch1CParamsFactory(new DesEncryptionProvider());
        // Rebuilds the expected lines from the factory itself: the executable file name, then each
        // space-separated parameter with quotes removed, all joined by tabs. Enterprise comes
        // first, then Designer.
        var expected = new[] { false, true }.Select(designer => factory.GetParams(database, instructions, designer).ProcessArguments)
            .Select(p => string.Join("\t", new[] { Path.GetFileName(p.Client1CPath) }.Concat(p.ExeParameters.Replace("\"", "").Split(' '))))
            .ToList();
        for (var i = 0; i < 50 && File.ReadAllLines(log).Length < 2; i++)
            await Task.Delay(100);
        // The two processes may write in either order. Sorting puts the line starting with
        // 1cv8.exe last, since false sorts before true, which matches the expected
        // Enterprise-then-Designer order.
        Assert.Equal(expected, File.ReadAllLines(log).OrderBy(line => line.StartsWith("1cv8.exe")).ToList());
        File.Delete(log);

        using var http = new HttpClient();
        // The stub's admin endpoint lists recorded activities. At least two that mention the base
        // ID, in any letter case, show that both launches were reported.
        var activities = JArray.Parse(await http.GetStringAsync(new Uri(_service, "admin/activities")));
        Assert.True(activities.Count(a => a.ToString().Contains(FileBaseId.ToString(), StringComparison.OrdinalIgnoreCase)) >= 2);

        // A base still InProcessing is refused at the instruction stage, with its state named in
        // the message.
        var notReady = await service.GetLaunchDatabaseInstructions(
            new RemoteClientModeTreeViewItemDb { ObjectModel = databases.Single(db => db.ID == InProcessingBaseId) }, app);
        Assert.False(notReady.LaunchAllowed);
        Assert.Contains("InProcessing", notReady.ValidationErrorMessage);
    }

    [Fact]
    public async Task SocketOfSignedInUserReceivesServerCommand()
    {
        var (app, _) = await SignIn(_service);
        var received = new TaskCompletionSource<WebSocketCommand>();
        // The socket address comes from the service settings of the signed-in application.
        using var socket = new WebSocketSharp.WebSocket(app.ServiceType.WsServer.HostUri);
        // The cookie the program's WsConnectionProvider sends outside Rdp mode
        socket.SetCookie(new WebSocketSharp.Net.Cookie("Token", app.Ticket.AuthenticationJsonWebToken));
        // TrySetResult keeps only the first message; later messages are ignored.
        socket.OnMessage += (_, e) => received.TrySetResult(e.Data.DeserializeFromJson<WebSocketCommand>());
        socket.Connect();

        // Marking the base Ready through the stub's admin endpoint makes the server push an update
        // command for that base to connected sockets.
        using var http = new HttpClient();
        (await http.PutAsync(new Uri(_service, $"admin/databases/{FileBaseId}"), new StringContent("{\"State\":\"Ready\"}"))).EnsureSuccessStatusCode();

        // The message must deserialize to an UpdateDatabaseCommand within 10 seconds, or WaitAsync
        // throws TimeoutException.
        var command = Assert.IsType<UpdateDatabaseCommand>(await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal(FileBaseId, command.AccountDatabase.ID);
    }

    [Fact]
    public async Task UpdateIsFoundDownloadedAndConfigured()
    {
        var app = new TestApplication(_service, AppModes.Client);
        CurrentContext.Application = app;

        // The stub advertises version 99.0.0.0. The first bit-depth entry's link is then
        // downloaded with a part count of 4.
        var site = await UpdateVersionChecker.GetVersionAtTheSite(app.ServiceType);
        Assert.Equal("99.0.0.0", site.Version);

        var folder = Directory.CreateTempSubdirectory().FullName;
        var result = await ParallelDownloader.Download(new Uri(site.BitDepths.First().DownloadLink), folder, 4);
        var installer = Path.Combine(StubProcess.RepoRoot, "stubs", "ServiceStub", "installer", "PelrovexSetup.cmd");
        // The assembled file must match the stub's installer byte for byte, which checks that the
        // parts were joined in order.
        Assert.Equal(File.ReadAllBytes(installer), File.ReadAllBytes(result.FilePath));
        Directory.Delete(folder, true);

        // A key of the test's own, so that the launch tests still read no PathToJhoEpf.
        Assert.True(HomemadeUpdater.SetAppConfigValue("UpdateTestKey", "1"));
        Assert.True(HomemadeUpdater.SetAppConfigValue("UpdateTestKey", "2"));
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        Assert.Equal("2", configuration.AppSettings.Settings["UpdateTestKey"].Value);
        // The key is removed and the configuration saved, so the key does not stay in the
        // configuration file.
        configuration.AppSettings.Settings.Remove("UpdateTestKey");
        configuration.Save();
    }

    [Fact]
    public async Task DownloadTakesAnUnsizedFileWholeAndRefusesAWholeBodyForARange()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        const string body = "0123456789";
        // The HEAD reply gives no Content-Length, so the size is unknown and the whole file comes
        // from the single GET reply.
        using var unsized = new RawHttpServer(head => head.StartsWith("HEAD")
            ? "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\nConnection: close\r\n\r\n"
            : $"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}");
        var result = await ParallelDownloader.Download(new Uri(unsized.Uri, "setup.cmd"), folder, 4);
        Assert.Equal(body, File.ReadAllText(result.FilePath));

        // A server that ignores Range sends the whole file for every part.
        using var rangeIgnored = new RawHttpServer(head =>
            $"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{(head.StartsWith("HEAD") ? "" : body)}");
        // HEAD reports 10 bytes, so the file is split into two ranges. Each part then receives all
        // 10 bytes instead of 5, and the download fails with an AggregateException.
        await Assert.ThrowsAsync<AggregateException>(() => ParallelDownloader.Download(new Uri(rangeIgnored.Uri, "setup.cmd"), folder, 2));
        Directory.Delete(folder, true);
    }

    [Fact]
    public async Task ServiceErrorsBecomeErrorOrExceptions()
    {
        var (app, _) = await SignIn(_service);
        // The impersonation endpoint that looks users up by login, used here only for its error
        // replies.
        var endpoint = new Uri(app.Ticket.IssuedBy, "api_v2/AccountUserImpersonateData/GetByAccountUserLogin");

        var missing = await HttpClientHelper.GetAsync<AccountUserImpersonateDataDto>(endpoint,
            new System.Collections.Specialized.NameValueCollection { ["login"] = "nobody" }, AppModes.Client);
        // A 404 comes back as an error object with a null model instead of being thrown.
        Assert.Null(missing.Model);
        Assert.Equal(404, missing.Error.Code);

        // Asking for another user's data is refused, and that refusal is thrown as
        // AccessDeniedException.
        await Assert.ThrowsAsync<AccessDeniedException>(() => HttpClientHelper.GetAsStringAsync(endpoint,
            new System.Collections.Specialized.NameValueCollection { ["login"] = "user2" }, AppModes.Client));

        // Before sign-in (the update's download counter) a Cloud-mode request has no ticket and goes without authorisation.
        CurrentContext.Application = new TestApplication(_service, AppModes.Cloud);
        // The new application has no Ticket, so the counter post is sent without credentials, and
        // the stub still answers with true.
        Assert.Contains("true", await HttpClientHelper.PostAsStringAsync(new Uri(_service, "pelrovex-configuration/counter/increase"),
            "{\"Version\":\"99.0.0.0\"}", "application/json", AppModes.Cloud));
    }
}
