using System;
using System.IO;
using System.Security.Cryptography;
using Jalrorex.Logger;
using Pelrovex.Authorization.CryptoSupport;
using Pelrovex.Helpers;
using Newtonsoft.Json;

namespace Pelrovex.Authorization.Tickets.Storage
{
    /// <summary>
    /// Безопасное хранилище учетных данных
    /// </summary>
    public class SecureTicketStorage : ISecureTicketStorage
    {
        /// <summary>
        /// Путь к папке хранилища учётки
        /// </summary>
        private static readonly string DefaultPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\PELROVEX";

        /// <summary>
        /// Путь к папке хранилища учётки electron приложения
        /// </summary>
        private static readonly string ElectronLink42Folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\pelrovex";

        /// <summary>
        /// Полный путь к файлу хранилища учётки
        /// </summary>
        private static readonly string DefaultFullPath = Path.Combine(DefaultPath, "AccountUserData");

        /// <summary>
        /// Имя RSA контейнера для хранения закрытого ключа
        /// </summary>
        private const string ConstRsaSecureContainerName = "Link42KeysContainer";

        /// <summary>
        /// Обработчик логов
        /// </summary>
        private readonly ILogger42 Log;

        /// <summary>
        /// Инициализация хранилища учетных данных
        /// </summary>
        /// <param name="logger42">Экземпляр обработчика логов</param>
        public SecureTicketStorage(ILogger42 logger42)
        {
            Log = logger42;
        }

        /// <summary>
        /// Файл хранения учетных данных
        /// </summary>
        public string FileName { get; set; } = DefaultFullPath;

        /// <summary>
        /// Имя файла с учетными данными по умолчанию
        /// </summary>
        private const string ConstDefaultFileName = "AccountUserData";

        /// <summary>
        /// Читает учетные данные из файла
        /// </summary>
        /// <returns>Интерфейс учетных данных пользователя</returns>
        public ITicket Load()
        {

            // Loading returns null when the ticket file is missing. The file holds a
            // length-prefixed JSON string with the RSA-encrypted AES key and IV, then the AES
            // ciphertext of a length-prefixed JSON ticket. Reads must follow the order Save writes
            // in.
            using (var aesProvider = Aes.Create())
            {
                if (!File.Exists(FileName))
                    return null;

                // One FileStream feeds both readers, so the CryptoStream starts right where the
                // header string ended.
                using (var file = File.OpenRead(FileName))
                using (var reader = new BinaryReader(file))
                using (var asymetricRsa = new RsaWithCspKey(ConstRsaSecureContainerName))
                {
                    // The header decrypts only with the private key in the named CSP container.
                    // Once Cleanup deletes that key file, older ticket files cannot be read.
                    var aesEncryptedKeys = JsonConvert.DeserializeObject<AesKeyIVPair>(reader.ReadString())
                                           ?? throw new InvalidOperationException(
                                               "aesEncryptedKeys is null");

                    var aesKeyIVPair = new AesKeyIVPair
                    {
                        Key = asymetricRsa.DecryptData(aesEncryptedKeys.Key),
                        IV = asymetricRsa.DecryptData(aesEncryptedKeys.IV)
                    };

                    using (var dec = aesProvider.CreateDecryptor(aesKeyIVPair.Key, aesKeyIVPair.IV))
                    using (var cs = new CryptoStream(file, dec, CryptoStreamMode.Read))
                    using (var cryptoReader = new BinaryReader(cs))
                    {
                        // Every successful load also rewrites the companion app's config with this
                        // refresh token.
                        var ticket = JsonConvert.DeserializeObject<Ticket>(cryptoReader.ReadString());
                        WriteRefreshTokenToElectronLink(ticket.RefreshToken);
                        return ticket;
                    }
                }
            }
        }

        /// <summary>
        /// Записывает учетные данные в файл
        /// </summary>
        /// <param name="ticket">Интерфейс учетных данных пользователя</param>
        public void Save(ITicket ticket)
        {
            // Aes.Create generates a new random key and IV, so every save uses fresh ones.
            using (var aesProvider = Aes.Create())
            {
                // CreateDirectory does nothing when the folder already exists.
                var directory = Directory.CreateDirectory(Path.GetDirectoryName(FileName) ?? throw new InvalidOperationException());
                if (!directory.Exists)
                    throw new DirectoryNotFoundException($"Путь {directory.Name} не существует");
                // File.Create empties an existing file, so no bytes of a longer old ticket remain.
                using (var file = File.Create(FileName))
                using (var asymetricRsa = new RsaWithCspKey(ConstRsaSecureContainerName))
                {
                    // The key and IV are RSA-encrypted separately. Load decrypts each field on its
                    // own.
                    var aesKeyIvPair = new AesKeyIVPair
                    {
                        Key = asymetricRsa.EncryptData(aesProvider.Key),
                        IV = asymetricRsa.EncryptData(aesProvider.IV),
                    };

                    // BinaryWriter.Write(string) puts a length prefix before the text, which
                    // BinaryReader.ReadString in Load expects.
                    using (var writer = new BinaryWriter(file))
                    {
                        writer.Write(JsonConvert.SerializeObject(aesKeyIvPair));

                        // The second Aes instance only builds the encryptor. Key and IV come from
                        // aesProvider, so they match the header written above.
                        using (var encryptAes = Aes.Create())
                        using (var enc = encryptAes.CreateEncryptor(aesProvider.Key, aesProvider.IV))
                        using (var cs = new CryptoStream(file, enc, CryptoStreamMode.Write))
                        using (var cryptoWriter = new BinaryWriter(cs))
                        {
                            cryptoWriter.Write(JsonConvert.SerializeObject(ticket));
                            // The final cipher block is flushed only when the CryptoStream is
                            // disposed, after this call returns.
                            WriteRefreshTokenToElectronLink(ticket.RefreshToken);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Этот метод вызывается при выходе из учётки.
        /// Удаляет актуальные учетные данные для всех видов продуктов
        /// </summary>
        public void Cleanup()
        {
            // The RSA key file is removed first, then the ticket file. File.Delete does not throw
            // when the file is absent.
            var suitableRsaPath = RsaFileHelper.GetSuitableRSAFilePath(ConstRsaSecureContainerName);
            if (!string.IsNullOrEmpty(suitableRsaPath) && File.Exists(suitableRsaPath))
            {
                DeleteSuitableRSAFile(suitableRsaPath);
            }

            File.Delete(FileName);
        }


        /// <summary>
        /// Удаление RSA файла подходящего формата.
        /// </summary>
        /// <param name="rsaFilePath"></param>
        private void DeleteSuitableRSAFile(string rsaFilePath)
        {
            try
            {
                File.Delete(rsaFilePath);
            }
            catch (Exception ex)
            {
                // A failure here is logged and rethrown, so the ticket file is left in place.
                var innerMessage = $"Ошибка авторизации приложения. Код ошибки f20191029114355 :: {ex.Message}";
                Log.Error(innerMessage);
                throw new InvalidOperationException(innerMessage);
            }
        }

        /// <summary>
        /// Записывает refresh token в файл  учетных данных для electron приложения
        /// </summary>
        /// <param name="refreshToken">Токен для обновления jwt токена</param>
        private void WriteRefreshTokenToElectronLink(string refreshToken)
        {
            if (!Directory.Exists(ElectronLink42Folder))
                Directory.CreateDirectory(ElectronLink42Folder);

            // File.Create replaces config.json on each call. It holds only the refresh token as
            // UTF-8 JSON, and GetBytes writes no byte order mark.
            using (var electronLink42Config = File.Create(Path.Combine(ElectronLink42Folder, "config.json")))
            {
                var electronConfigJson = JsonConvert.SerializeObject(new ElectronConfig
                {
                    RefreshToken = refreshToken
                });

                var bytes = System.Text.Encoding.UTF8.GetBytes(electronConfigJson);
                electronLink42Config.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
