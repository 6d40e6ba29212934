/*
 * Runs the login and launch paths of the window models against the shared service stub process.
 * CurrentContext.Application is set to a client-mode test application whose container registers
 * ClientModeModel as the interactive mode model. Login must run first in each test because it
 * fills the ticket, the impersonation data and the cloud base list that later launches read from
 * CurrentContext. Launches are checked through the status they return and through the command line
 * recorded in the file named by PELROVEX_1C_LOG.
 */
using System.Collections.Concurrent;
using System.Net;
using Jalrorex.Logger;
using Microsoft.Extensions.DependencyInjection;
using Pelrovex.AppContext;
using Pelrovex.Authorization;
using Pelrovex.Authorization.Impersonation;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Common.Enums;
using Pelrovex.DatabaseLauncher;
using Pelrovex.DataContracts.Data;
using Pelrovex.DataProviders;
using Pelrovex.Models;
using Pelrovex.Models.TreeViewItemDb;
using Pelrovex.Services.AccountDatabaseServices;
using Pelrovex.Tests.Support;
using Pelrovex.ViewModels;
using Xunit;

namespace Pelrovex.Tests;

/// <summary>
/// The window models' jobs whose path runs without WPF: signing in through the login model and
/// launching a listed base through the mode model that the program registers.
/// </summary>
[Collection("Logger")]
public class ModeModelTests : IClassFixture<ServiceStubFixture>
{
    private readonly Uri _service;

    public ModeModelTests(ServiceStubFixture fixture) => _service = fixture.Uri;

    /// <summary>
    /// Builds the client-mode application with an in-memory ticket store, makes it current, and
    /// returns it only once LoginModeModel hands back that same instance. A wrong password makes
    /// the login throw.
    /// </summary>
    private async Task<TestApplication> Login(string password = "demo123")
    {
        var app = new TestApplication(_service, AppModes.Client)
        {
            AuthProvider = new ClientModePersistentAuthProvider(new MemoryTicketStorage(), Logger42.GetLogger()),
            ServiceProvider = new ServiceCollection().AddSingleton<IInteractiveModeModel>(new ClientModeModel(new LocalDbDataProvider(),
                new AccountDatabaseCloudLauncher(), new RemoteAccountDatabaseService(), new LocalAccountDatabaseService())).BuildServiceProvider(),
        };
        // CurrentContext is static and shared, which is why this class runs in the Logger
        // collection, one test after another.
        CurrentContext.Application = app;
        Assert.Same(app, await new LoginModeModel(new ClientUserImpersonatorByToken())
            .Login(app.ServiceType, new Ticket { UserName = "demo", Password = password }));
        return app;
    }

    [Fact]
    public async Task LoginSetsTicketAndLoadsUser()
    {
        var app = await Login();

        Assert.Equal("demo", app.Ticket.UserName);
        Assert.False(string.IsNullOrEmpty(app.Ticket.AuthenticationJsonWebToken));
        Assert.Equal("demo", app.ImpersonationData.AccountUserProperties!.Login);
        // The failing attempt still replaces CurrentContext.Application with a new application, so
        // nothing after it may rely on app being current.
        await Assert.ThrowsAnyAsync<Exception>(() => Login("wrong"));
    }

    [Fact]
    public async Task ListedBaseLaunchesThroughModeModel()
    {
        var app = await Login();
        var log = Path.GetTempFileName();
        // The recorded command line goes to this temp file. The file starts empty, which the
        // polling below relies on.
        Environment.SetEnvironmentVariable("PELROVEX_1C_LOG", log);
        // Wraps the listed base with the given ID, taken from the cloud list that login loaded, in
        // a remote tree item. Single throws if the ID is absent.
        ITreeViewItemDb Remote(string id) => new RemoteClientModeTreeViewItemDb
        {
            ObjectModel = CurrentContext.CloudDatabasesList.GetAll().Single(db => db.ID == Guid.Parse(id)),
        };

        // On one thread that runs its own continuations, as the window's dispatcher does.
        var (status, _) = await OnOneThread(() => Remote("d1000000-0000-0000-0000-000000000002").Launch(OneSLaunchMode.Enterprise));
        Assert.Equal(DatabaseStartupStatus.Success, status);
        // Launch returns before the command line is written, so the file is polled up to 50 times
        // at 100 ms, about 5 seconds in all.
        for (var i = 0; i < 50 && File.ReadAllText(log).Length == 0; i++)
            await Task.Delay(100);
        // Arguments are recorded tab-separated after the executable name. This server base
        // connects with /S to its server and database name.
        Assert.StartsWith("1cv8c.exe\tENTERPRISE\t/S\tsrv1c.local\\zup_romashka", File.ReadAllText(log));
        File.Delete(log);

        // A base whose state is InProcessing gets FatalError, and its instructions carry a message
        // naming that state.
        var (notReady, instructions) = await Remote("d1000000-0000-0000-0000-000000000003").Launch(OneSLaunchMode.Enterprise);
        Assert.Equal(DatabaseStartupStatus.FatalError, notReady);
        Assert.Contains("InProcessing", instructions.ValidationErrorMessage);

        // A local base with only its state set fails with FatalError and a non-empty message.
        var local = new LocalTreeViewItemDb { IsLocalDb = true, ObjectModel = new AccountDatabasePropertiesDTO { State = "Ready" } };
        var (localStatus, localInstructions) = await local.Launch(OneSLaunchMode.Enterprise);
        Assert.Equal(DatabaseStartupStatus.FatalError, localStatus);
        Assert.False(string.IsNullOrEmpty(localInstructions.ValidationErrorMessage));

        // A service that can't be reached is worth retrying.
        app.Ticket.IssuedBy = new Uri($"http://127.0.0.1:{StubProcess.FreePort()}/");
        // IssuedBy now points at a free port with nothing listening, so the instruction request
        // cannot connect, and Launch reports RetrievableError. Item1 is the status.
        Assert.Equal(DatabaseStartupStatus.RetrievableError, (await Remote("d1000000-0000-0000-0000-000000000002").Launch(OneSLaunchMode.Designer)).Item1);
    }

    /// <summary>
    /// Runs the work on a new thread whose SynchronizationContext queues continuations back to it, like a
    /// dispatcher: a continuation that the thread blocks on never runs, and the result times out.
    /// </summary>
    private static Task<T> OnOneThread<T>(Func<Task<T>> work)
    {
        // The thread reports its result through this source, so the caller can await it from any
        // thread.
        var result = new TaskCompletionSource<T>();
        var thread = new Thread(() =>
        {
            var queue = new BlockingCollection<Action>();
            // The context is set before the work starts, so every await inside the work posts its
            // continuation to this queue.
            SynchronizationContext.SetSynchronizationContext(new QueueContext(queue));
            var task = work();
            // Pumps queued continuations, waiting at most 50 ms per try so that completion is
            // noticed even when nothing is queued.
            while (!task.IsCompleted)
                if (queue.TryTake(out var next, 50))
                    next();
            result.TrySetFromTask(task);
        }) { IsBackground = true };
        thread.Start();
        // The 20-second limit turns a deadlock into a TimeoutException instead of a hung test, and
        // the background flag keeps a stuck thread from holding the process open.
        return result.Task.WaitAsync(TimeSpan.FromSeconds(20));
    }

    private sealed class QueueContext(BlockingCollection<Action> queue) : SynchronizationContext
    {
        /// <summary>
        /// Only Post is overridden, so each posted continuation is queued and runs on the pumping
        /// thread.
        /// </summary>
        public override void Post(SendOrPostCallback d, object? state) => queue.Add(() => d(state));
    }

    [Fact]
    public void ItemsAreEqualOnlyWhileTheyShowTheSameBaseAlike()
    {
        AccountDatabasePropertiesDTO Base() => new() { ID = Guid.Parse("d1000000-0000-0000-0000-000000000001"), Caption = "Б", LaunchType = 2, State = "Ready" };
        var shown = new RemoteClientModeTreeViewItemDb { Caption = "Б", ObjectModel = Base() };
        var fresh = new RemoteClientModeTreeViewItemDb { Caption = "Б", ObjectModel = Base() };
        // Two separate instances with the same caption and equal base fields compare equal and
        // have equal hash codes.
        Assert.Equal(shown, fresh);
        Assert.Equal(shown.GetHashCode(), fresh.GetHashCode());

        // Changing one field of the base, here its launch type, makes the items differ.
        fresh.ObjectModel.LaunchType = 1;
        Assert.NotEqual(shown, fresh);
        // A local item with the same caption and base still differs, so the item type takes part
        // in equality.
        Assert.NotEqual<TreeViewItemDb>(shown, new LocalTreeViewItemDb { Caption = "Б", ObjectModel = Base() });
    }
}
