/*
 * Finds the file that holds an existing RSA key container of the current Windows user, or returns
 * an empty string when the container is absent. The path joins the roaming application-data
 * folder, the Microsoft\Crypto\RSA folder, the user's SID and the container's unique file name as
 * reported by the provider.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;

namespace Pelrovex.Helpers
{
    public static class RsaFileHelper
    {
        /// <summary>
        /// Файл ключей именованного контейнера RSA текущего пользователя
        /// </summary>
        /// <param name="containerName">Имя контейнера ключей</param>
        /// <returns>Путь к файлу контейнера, пустая строка, если контейнера нет</returns>
        public static string GetSuitableRSAFilePath(string containerName)
        {
            try
            {
                // UseExistingKey makes the constructor throw CryptographicException instead of
                // creating a new container, and the catch turns that into an empty string.
                var cspParams = new CspParameters { KeyContainerName = containerName, Flags = CspProviderFlags.UseExistingKey };
                using var rsa = new RSACryptoServiceProvider(cspParams);
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Microsoft", "Crypto", "RSA", WindowsIdentity.GetCurrent().User?.Value ?? string.Empty,
                    rsa.CspKeyContainerInfo.UniqueKeyContainerName);
                return File.Exists(path) ? path : string.Empty;
            }
            catch (CryptographicException)
            {
                return string.Empty;
            }
        }
    }
}
