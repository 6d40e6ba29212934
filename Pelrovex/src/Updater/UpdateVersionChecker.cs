/*
 * Fetches the update configuration from the service's limits endpoint. It returns the
 * configuration only when the reply reports success and its version string parses, so callers can
 * parse that version without checking; otherwise it returns null.
 */
using Jalrorex.Logger;
using Pelrovex.Common.Extensions;
using Pelrovex.DataContracts;
using Pelrovex.Helpers;
using Pelrovex.Options;
using Newtonsoft.Json;
using System;

namespace Pelrovex.Updater
{
    public static class UpdateVersionChecker
    {
        private static readonly ILogger42 Log = Logger42.GetLogger();
        public static async Task<Link42ConfigurationDto> GetVersionAtTheSite(ServiceType serviceType)
        {
            try
            {
                var url = new Uri(new Uri(serviceType.Core.HostUri), "pelrovex-configuration/limits");
                var stringContent = await HttpClientHelper.GetAsStringAsync(url);
                var response = JsonConvert.DeserializeObject<ResponseResultDto<Link42ConfigurationDto>>(stringContent);
                // An empty or unparsable reply deserializes to null or throws, and either way it
                // ends as null.
                if (response?.Success != true)
                {
                    return null;
                }

                if (Version.TryParse(response?.Data?.Version, out var newVersion))
                {
                    return response.Data;
                }
                else
                {
                    Log.Error("[CheckForUpdatesEx] Version parsing from {0} failed", response?.Data?.Version);
                    return null;
                }
            }
            catch (Exception e)
            {
                // Network and JSON errors are logged by message only and turned into null.
                Log.Error("[CheckForUpdatesEx] Reading version file failed cause {0}", e.GetMessage());
                return null;
            }
        }
    }
}
