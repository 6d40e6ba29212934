namespace Pelrovex.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// Логин без префикса домена: "DOMAIN\login" даёт "login"
        /// </summary>
        public static string GetPrefixRemoved(this string login) =>
            login?.Substring(login.LastIndexOf('\\') + 1).Trim();
    }
}
