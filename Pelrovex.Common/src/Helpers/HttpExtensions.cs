namespace Pelrovex.Common.Helpers
{
    /// <summary>
    /// Токены текущей сессии, которые отправляются с запросами к сервису
    /// </summary>
    public static class HttpExtensions
    {
        public static string AuthenticationJsonWebToken { get; set; }

        public static string RefreshToken { get; set; }
    }
}
