namespace Jalrorex.Jwt.Settings
{
    /// <summary>
    /// Key for checking signatures when reading claims, unlike issuing settings.
    /// </summary>
    public class GetClaimsFromJwtSettings
    {
        /// <summary>
        /// Signing key in Base64.
        /// </summary>
        public string SigningKeyBase64 { get; set; }
    }
}
