using System;

namespace Pelrovex.Authorization.CryptoSupport
{
    /// <summary>
    /// Пара ключей для защиты данных AES
    /// </summary>
    [Serializable]
    public class AesKeyIVPair
    {
        /// <summary>
        /// Both arrays hold RSA-encrypted bytes. Json.NET writes byte arrays as base64 strings.
        /// </summary>
        public byte[] Key { get; set; } 
        public byte[] IV { get; set; }
    }
}
