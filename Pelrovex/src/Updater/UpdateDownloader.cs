/*
 * Downloads the update package that matches the configured platform into the configured folder,
 * then reports the download to the server's counter endpoint. It returns the saved file path. It
 * returns null when no package matches, or when any step throws, after first showing an error box.
 */
using Jalrorex.Logger;
using Pelrovex.Common.Extensions;
using Pelrovex.DataContracts;
using Pelrovex.Helpers;
using Pelrovex.Options;
using Pelrovex.Properties;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;

namespace Pelrovex.Updater
{
    public static class UpdateDownloader
    {
        private static readonly ILogger42 Log = Logger42.GetLogger();

        public static async Task<string> DownloadUpdate(ServiceType serviceType, UpdateSettings settings, Link42ConfigurationDto configurationDto)
        {
            try
            {
                // Environment variables in the setting, such as %TEMP%, are expanded.
                // CreateDirectory does nothing if the folder already exists.
                var expandedDownloadPath = Environment.ExpandEnvironmentVariables(settings.DownloadPath);
                Directory.CreateDirectory(expandedDownloadPath);

                // The first entry that matches both the bit depth and the app type wins. If
                // nothing matches, no download happens.
                var file = configurationDto.BitDepths.FirstOrDefault(x =>
                    x.BitDepth == settings.Platform.BitDepth && x.LinkAppType == settings.Platform.LinkAppType);

                if(file == null)
                {
                    return null;
                }

                // The local file name is taken from the text after the last slash of the link.
                var fileName = Path.GetFileName(file.DownloadLink);
                var updatePackPath = Path.Combine(expandedDownloadPath, fileName ?? string.Empty);

                Log.Debug("[CheckForUpdatesEx] UpdateUrl is {0}", file.DownloadLink);
                Log.Debug("[CheckForUpdatesEx] TempPath is {0}", updatePackPath);

                using var client = new HttpClient();

                // GetAsync buffers the whole body before returning, so the ten-minute timeout
                // covers the full download and the stream below can be rewound.
                client.Timeout = TimeSpan.FromMinutes(10);

                // An error status is a failed download, not an update package
                await using var ms = await (await client.GetAsync(file.DownloadLink)).EnsureSuccessStatusCode().Content.ReadAsStreamAsync();

                await using var fs = File.Create(updatePackPath);

                ms.Seek(0, SeekOrigin.Begin);
                await ms.CopyToAsync(fs);

                // The relative path resolves against HostUri: a HostUri ending in a slash keeps
                // its last path segment, and one without the slash has that segment replaced.
                var url = new Uri(new Uri(serviceType.Core.HostUri), "pelrovex-configuration/counter/increase");
                var payload = JsonConvert.SerializeObject(new IncreaseDownloadCounterCommand { Version = configurationDto.Version } );
                await HttpClientHelper.PostAsStringAsync(url, payload, "application/json",
                    AppContext.CurrentContext.Application.GlobalSettings.AppMode);
                
                return updatePackPath;
            }
            catch (Exception ex)
            {
                // A WinForms message box is shown before logging; the null result is what
                // GetUpdaterAsync treats as a failed download.
                MessageBox.Show(Resources.HomemadeUpdater_GetUpdaterAsync_Error_while_downloading_an_update, Resources.HomemadeUpdater_GetUpdaterAsync_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.Error(ex.GetFullInfo(true));
                return null;
            }
        }
    }
}
