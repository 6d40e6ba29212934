using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Pelrovex.AppContext;

namespace Pelrovex.Helpers
{
    public static class IpAddressDeterminationHelper
    {
        /// <summary>
        /// Адрес IPv4 этой машины в локальной сети
        /// </summary>
        public static string DetermineInternalIpAddress() =>
            Dns.GetHostAddresses(Dns.GetHostName())
                .FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(address))
                ?.ToString();

        /// <summary>
        /// Внешний адрес, каким его видит сервис из настройки ExternalIpAddressServiceUrl
        /// </summary>
        /// <returns>Адрес, null если сервис не настроен</returns>
        public static string DetermineExternalIpAddress()
        {
            var serviceUrl = CurrentContext.Application.GlobalSettings.ExternalIpAddressServiceUrl;
            if (string.IsNullOrEmpty(serviceUrl))
                return null;

            // Off the caller's context: a window's thread that waits here can't also run the request's continuations.
            return Task.Run(() => HttpClientHelper.GetAsStringAsync(new Uri(serviceUrl))).GetAwaiter().GetResult().Trim();
        }
    }
}
