/*
 * Checks two kinds of settings. The appsettings.json copied beside the test binaries must bind
 * into GlobalSettings, ServiceType and UpdateSettings with client mode, loopback service hosts and
 * an x64 client platform. The user's XML settings must keep RDP check states and manually added
 * platforms across a save and reload through a temporary file.
 */
using Microsoft.Extensions.Configuration;
using Pelrovex.Common.Enums;
using Pelrovex.Options;
using Pelrovex.Updater;
using Pelrovex.Utils;
using Xunit;

namespace Pelrovex.Tests;

public class SettingsFileTests
{
    [Fact]
    public void ShippedAppSettingsBindAndPointAtThisMachine()
    {
        var configuration = new ConfigurationBuilder().SetBasePath(System.AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();

        var global = configuration.GetSection(nameof(GlobalSettings)).Get<GlobalSettings>()!;
        var services = configuration.GetSection(nameof(ServiceType)).Get<ServiceType>()!;
        var update = configuration.GetSection(nameof(UpdateSettings)).Get<UpdateSettings>()!;

        Assert.Equal((AppModes.Client, TimeSpan.FromSeconds(5)), (global.AppMode, global.RelaunchInterval));
        // Only the host part of each HostUri is compared, so any scheme, port or path passes; a
        // HostUri that cannot be parsed makes the Uri constructor throw.
        Assert.All(new[] { services.AuthServer, services.Core, services.WsServer, services.Cp }, host => Assert.Equal("127.0.0.1", new Uri(host.HostUri).Host));
        Assert.Equal((BitDepth.X64, LinkAppType.ClientApp), (update.Platform.BitDepth, update.Platform.LinkAppType));
    }

    [Fact]
    public void UserSettingsSurviveSaveAndLoad()
    {
        var file = Path.Combine(Path.GetTempPath(), $"settings-{Guid.NewGuid():N}.xml");
        var settings = Link42XmlSettings.Load(file);
        // The file name is new, so the test requires Load to supply RDP items when the file is
        // absent.
        Assert.NotEmpty(settings.RdpSettings.ResourceItems);

        // Checks items keyed redirectdrives and unchecks every other, so the round trip carries
        // both states.
        settings.RdpSettings.ResourceItems.ForEach(item => item.IsChecked = item.RdpKey == "redirectdrives");
        settings.ManuallyAddedPlatforms.Add(new InstalledProduct { Path = "C:\\1cv8\\8.3.24", Version = "8.3.24.1548" });
        settings.Save();
        var loaded = Link42XmlSettings.Load(file);
        // The file is removed before the asserts, so a failing assert does not leave it in the
        // temp folder.
        File.Delete(file);

        Assert.Equal(settings.RdpSettings.ResourceItems.Select(item => item.ToRdpLine()), loaded.RdpSettings.ResourceItems.Select(item => item.ToRdpLine()));
        Assert.Equal(("C:\\1cv8\\8.3.24", "8.3.24.1548"), (loaded.ManuallyAddedPlatforms.Single().Path, loaded.ManuallyAddedPlatforms.Single().Version));
    }
}
