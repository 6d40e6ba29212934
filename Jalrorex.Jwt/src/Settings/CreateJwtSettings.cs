using System;

namespace Jalrorex.Jwt.Settings
{
    /// <summary>
    /// Settings for creating a JWT token.
    /// </summary>
    public sealed class CreateJwtSettings
    {
        /// <summary>
        /// Issuer of the token.
        /// </summary>
        public string Issuer { get; set; }

        /// <summary>
        /// Audience of the token.
        /// </summary>
        public string Audience { get; set; }

        /// <summary>
        /// Token lifetime.
        /// </summary>
        public TimeSpan TimeToLive { get; set; }

        /// <summary>
        /// Signing key in Base64.
        /// </summary>
        public string SigningKeyBase64 { get; set; }
    }
}
