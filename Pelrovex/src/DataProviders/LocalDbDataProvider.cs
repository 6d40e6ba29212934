/*
 * Parses the 1C base list line by line into a list of base DTOs: a bracketed line opens a new
 * base, and the ID= and Connect= lines after it fill that base until the next section. A missing
 * file gives an empty list, and lines before the first section or without '=' are skipped. The
 * Connect value is split into quoted Key="value" pairs that decide between a file base and a
 * server base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Pelrovex.Common.Enums;
using Pelrovex.DataContracts.Data;

namespace Pelrovex.DataProviders
{
    /// <summary>
    /// Читает список баз, который 1С ведёт для пользователя (ibases.v8i):
    /// раздел [Имя] на каждую базу со строками Connect=File="…"; или Connect=Srvr="…";Ref="…"; и ID=…
    /// </summary>
    public class LocalDbDataProvider : ILocalDbDataProvider
    {
        /// <summary>
        /// The 1CEStart folder under the current user's roaming application data folder.
        /// </summary>
        private static readonly string DefaultFileName = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "1C", "1CEStart", "ibases.v8i");

        /// <summary>
        /// Пара Ключ="значение" строки соединения; кавычки внутри значения удваиваются
        /// </summary>
        private static readonly Regex ConnectPart = new Regex("(\\w+)=\"((?:[^\"]|\"\")*)\"");

        private readonly string _fileName;

        /// <summary>
        /// A null fileName uses the default path; any other path is read in the same format.
        /// </summary>
        public LocalDbDataProvider(string fileName = null)
        {
            _fileName = fileName ?? DefaultFileName;
        }

        public async Task<AccountDatabaseListDTO> GetAccountDatabaseList()
        {
            var list = new AccountDatabaseListDTO();
            if (!File.Exists(_fileName))
                return list;

            AccountDatabasePropertiesDTO current = null;
            foreach (var rawLine in await File.ReadAllLinesAsync(_fileName))
            {
                var line = rawLine.Trim();
                // e.g. "[Accounting]" gives Caption "Accounting": only the brackets are removed.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Найденная локальная база считается готовой к запуску
                    current = new AccountDatabasePropertiesDTO { Caption = line[1..^1], State = nameof(DatabaseState.Ready) };
                    list.AccountDatabaseList.Add(current);
                    continue;
                }

                var separator = line.IndexOf('=');
                if (current == null || separator < 0)
                    continue;

                var value = line[(separator + 1)..];
                // The key is trimmed, but the value keeps everything after the first '='; key
                // matching here is case-sensitive, and unknown keys are ignored.
                switch (line[..separator].Trim())
                {
                    case "ID":
                        // An unparsable ID becomes Guid.Empty instead of stopping the read.
                        current.ID = Guid.TryParse(value, out var id) ? id : Guid.Empty;
                        break;
                    case "Connect":
                        ReadConnectionString(current, value);
                        break;
                }
            }

            return list;
        }

        private static void ReadConnectionString(AccountDatabasePropertiesDTO database, string connect)
        {
            // Keys ignore case, and a repeated key keeps its last value.
            var parts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match match in ConnectPart.Matches(connect))
                parts[match.Groups[1].Value] = match.Groups[2].Value.Replace("\"\"", "\"");

            // IsFile is true only when a File part exists; e.g. Srvr="s1";Ref="db"; gives IsFile
            // false, FilePath null, ServerName s1 and DbName db.
            database.IsFile = parts.TryGetValue("File", out var filePath);
            database.FilePath = filePath;
            database.ServerName = parts.GetValueOrDefault("Srvr");
            database.DbName = parts.GetValueOrDefault("Ref");
        }
    }
}
