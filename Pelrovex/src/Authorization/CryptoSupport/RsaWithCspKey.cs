using System;
using System.Security.Cryptography;

namespace Pelrovex.Authorization.CryptoSupport
{
    /// <summary>
    /// Асимметричная криптосистема RSA.
    /// Использует именованный контейнер ключей криптопровайдера для хранения ключей и
    /// шифрования/дешифрования данных
    /// </summary>
    public sealed class RsaWithCspKey : IDisposable
    {
        private RSACryptoServiceProvider RsaProvider { get; }
        private CspParameters CspParams { get; set; }


        /// <summary>
        /// A missing container is created on first use, and the key persists in the user's key
        /// store. Instances with the same name share one key pair.
        /// </summary>
        public RsaWithCspKey(string containerName)
        {
            CspParams = new CspParameters { KeyContainerName = containerName };
            RsaProvider = new RSACryptoServiceProvider(CspParams);
        }

       
        /// <summary>
        /// Шифрует данные
        /// </summary>
        /// <param name="dataToEncrypt">Ключ</param>
        /// <returns>Зашифрованные данные</returns>
        public byte[] EncryptData(byte[] dataToEncrypt)
        {
            // false selects PKCS#1 v1.5 padding. Input is limited to the key size minus 11 bytes:
            // a 1024-bit key allows 117 bytes, enough for a 32-byte AES key.
            return RsaProvider.Encrypt(dataToEncrypt, false);
        }

        /// <summary>
        /// Расшифровывает данные
        /// </summary>
        /// <param name="dataToDecrypt">Зашифрованные данные</param>
        /// <returns>Расшифрованные данные</returns>
        public byte[] DecryptData(byte[] dataToDecrypt)
        {
            // This must use the same padding as EncryptData.
            return RsaProvider.Decrypt(dataToDecrypt, false);
        }


        /// <inheritdoc />
        public void Dispose()
        {
            RsaProvider?.Dispose();
        }
    }
}
