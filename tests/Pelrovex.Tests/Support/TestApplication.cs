using Microsoft.Extensions.Configuration;
using Pelrovex.Authorization;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Authorization.Tickets.Storage;
using Pelrovex.Common.Enums;
using Pelrovex.DataContracts.Data;
using Pelrovex.Options;
using Pelrovex.Utils;
using Pelrovex.ViewModels;

namespace Pelrovex.Tests.Support;

/// <summary>
/// The application as the program's classes see it through CurrentContext, with every service
/// aimed at a service stand-in. The WPF App can't be loaded on this machine.
/// </summary>
public sealed class TestApplication : IApplication
{
    public TestApplication(Uri service, AppModes mode)
    {
        var host = new ServiceHost { HostUri = service.ToString() };
        ServiceType = new ServiceType { AuthServer = host, Core = host, Cp = host, WsServer = new ServiceHost { HostUri = $"ws://{service.Authority}/ws" } };
        GlobalSettings = new GlobalSettings { AppMode = mode, ExternalIpAddressServiceUrl = new Uri(service, "ip").ToString() };
    }

    public void InitializeComponent() { }
    public int Run() => 0;
    public Link42XmlSettings Settings { get; set; }
    public IAuthProvider AuthProvider { get; set; }
    public IList<InstalledProduct> Installed1CPlatforms { get; set; } = new List<InstalledProduct>();
    public IList<OneSPlatform> ManuallyAddedPlatforms { get; } = new List<OneSPlatform>();
    public IList<ApplicationBitDepthEnum> ApplicationBitDepth { get; } = new[] { ApplicationBitDepthEnum.X64 };
    public string GetTextLabel() => "test";
    public ITicket Ticket { get; set; }
    public GlobalSettings GlobalSettings { get; set; }
    public UpdateSettings UpdateSettings { get; set; }
    public Styles Styles { get; set; }
    public ServiceType ServiceType { get; set; }
    public IAccountUserImpersonateDataDto ImpersonationData { get; set; }
    public IServiceProvider ServiceProvider { get; set; }
    public IConfiguration Configuration { get; set; }
}

/// <summary>
/// Keeps the ticket in memory: SecureTicketStorage needs Windows' key store (a CSP key container),
/// which this machine lacks.
/// </summary>
public sealed class MemoryTicketStorage : ISecureTicketStorage
{
    public ITicket Saved { get; private set; }
    public void Cleanup() => Saved = null;
    public ITicket Load() => Saved;
    public void Save(ITicket ticket) => Saved = ticket;
}
