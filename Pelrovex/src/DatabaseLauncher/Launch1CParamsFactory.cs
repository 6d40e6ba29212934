/*
 * Turns an information-base description plus a launch instruction into the 1C client executable
 * path and its command-line arguments. The constructor builds an ordered list of predicate and
 * builder pairs. GetParams walks that list, and the first predicate that accepts the database and
 * mode picks the builder, with the automatic-mode builder as the fallback. Each builder chooses
 * 1cv8.exe (thick client or designer) or 1cv8c.exe (thin client), resolves the platform directory
 * by bit depth and assembles arguments, mostly through the shared connection-string helpers. The
 * result is wrapped with the launch type, platform version and database id.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Pelrovex.Common.Encrypt;
using Pelrovex.Common.Enums;
using Pelrovex.Common.Extensions;
using Pelrovex.DataContracts.Data;
using Pelrovex.Exceptions;
using Pelrovex.Models;
using Pelrovex.Properties;
using Pelrovex.Utils;

namespace Pelrovex.DatabaseLauncher
{
    /// <summary>
    /// Формирует параметры для запуска 1С через Run1CProcessAsync
    /// </summary>
    public class Launch1CParamsFactory
    {
        /// <summary>
        /// Holds the pair a launcher needs: the full path to the client executable and the argument
        /// string passed to it.
        /// </summary>
        public class Params
        {
            public string Client1CPath { get; internal set; }
            public string ExeParameters { get; internal set; }
        }

        /// <summary>
        /// Предикат и генератор параметров, основанный на типе инф. базы и режиме запуска
        /// </summary>
        private readonly List<(Func<IAccountDatabasePropertiesDTO, bool, bool> Predicate, Func<IAccountDatabasePropertiesDTO, IAccountDatabaseLaunchInstructionsDto, Run1CProcessArguments> CreateParams)> _list;
        

        /// <summary>
        /// Режимы запуска, которые могут быть запущены в авто режиме
        /// </summary>
        private static readonly HashSet<LaunchType> NeedToLaunchInAutoMod = new HashSet<LaunchType>
        {
            LaunchType.AutoMod,
            LaunchType.Active
        };

        /// <summary>
        /// The encryption provider argument is accepted but no field keeps it. List order matters:
        /// the designer entry comes first, so every designer request reaches GetDesignerParams,
        /// even for delimiter databases, which it then rejects. The simple entries require
        /// DelimiterInfo to be null, so they never compete with the delimiter entries.
        /// </summary>
        public Launch1CParamsFactory(IEncryptionProvider encryptionProvider)
        {
            // список действий перечислять в порядке приоритета выполнения

            _list = new List<(Func<IAccountDatabasePropertiesDTO, bool, bool>, Func<IAccountDatabasePropertiesDTO, IAccountDatabaseLaunchInstructionsDto, Run1CProcessArguments>)>
            {
                // Настроенные ИС

                (   // Настроенные ИС. Конфигуратор
                    (database, isDesigner) => isDesigner,
                    GetDesignerParams
                ),
                (   // Настроенные ИС. Предприятие
                    (database, isDesigner) => database.DelimiterInfo is {IsDemo: false},
                    GetDelimiterParams
                ),
                (   // Настроенные ИС. Демо
                    (database, isDesigner) => database.DelimiterInfo is {IsDemo: true},
                    GetDemoDelimiterParams
                ),

                // Инф. базы, которые не являются настроенными ИС
                (   // В режиме толстого клиента
                    (database, isDesigner) => SimpleLaunchMode(database, isDesigner) 
                        && database.GetLaunchType() == LaunchType.ThickClient,
                    GetThickParams
                ),
                (   // В режиме тонкого клиента
                    (database, isDesigner) => SimpleLaunchMode(database, isDesigner) 
                        && database.GetLaunchType() == LaunchType.ThinClient,
                    GetThinParams
                ),
                (   // Веб-клиент
                    (database, isDesigner) => SimpleLaunchMode(database, isDesigner) 
                        && database.GetLaunchType() == LaunchType.ThinClientWeb,
                    GetThinWebParams
                ),
                (   // Автоматический запуск
                    (database, isDesigner) => SimpleLaunchMode(database, isDesigner) 
                        && NeedToLaunchInAutoMod.Contains(database.GetLaunchType()),
                    GetAutoParams
                )
            };
        }

        /// <summary>
        /// Получить параметры для запуска 1С
        /// </summary>
        /// <param name="database"> Инф. база для запуска </param>
        /// <param name="instruction"> Инструкция (определяет разрядность и версию 1С) </param>
        /// <param name="isDesigner"> Конфигуратор </param>
        public Run1CProcessArguments GetParams(IAccountDatabasePropertiesDTO database, IAccountDatabaseLaunchInstructionsDto instruction, bool isDesigner)
        {
            // Both arguments are checked up front because every predicate and builder dereferences
            // them.
            if (database == null)
            {
                throw new ArgumentNullException(nameof(database), Resources.Launch1CParamsFactory_GetParams_ArgCantBeNull);
            }
            if (instruction == null)
            {
                throw new ArgumentNullException(nameof(instruction), Resources.Launch1CParamsFactory_GetParams_ArgCantBeNull);
            }

            // The first matching entry wins. For example, a non-designer base with no
            // DelimiterInfo and launch type ThinClient fails the first three predicates and the
            // thick-client check, then matches the thin-client entry.
            foreach (var item in _list)
            {
                var (predicate, getArguments) = item;

                if (!predicate(database, isDesigner))
                {
                    continue;
                }
                
                return getArguments(database, instruction);
            }

            // Reached when no predicate matches, for example a base without DelimiterInfo whose
            // launch type is none of the listed ones. Such a base still gets automatic-mode
            // parameters.
            return GetAutoParams(database, instruction);            
        }

        /// <summary>
        /// Получить путь к 1с c учетом разрядности приложения
        /// </summary>
        /// <param name="application1CBitDepth">Разрядность приложения 0 - 32х битное, 1 - 64х битное</param>
        /// <param name="path1CClientX86">Путь к 1с для 32х битного приложения</param> 
        /// <param name="path1CClientX64">Путь к 1с для 64х битного приложения</param>
        /// <returns>Путь к 1с c учетом разрядности приложения</returns>
        /// <exception cref="ArgumentException">
        /// Выпадает в том случае, если не пройдена валидация на существование пути к 1с для требуемой разрядности приложения
        /// </exception>
        private static string Get1CPlatformWithValidation(ApplicationBitDepthEnum application1CBitDepth, string path1CClientX86, string path1CClientX64)
        {
			// Only a missing path for the requested bit depth is rejected; the other path may be
			// empty.
			switch (application1CBitDepth)
            {
                case ApplicationBitDepthEnum.X86 when string.IsNullOrEmpty(path1CClientX86):
                    throw new ArgumentException(Resources.Launch1CParamsFactory_InternalPropertyIsNull, nameof(path1CClientX86));
                case ApplicationBitDepthEnum.X64 when string.IsNullOrEmpty(path1CClientX64):
                    throw new ArgumentException(Resources.Launch1CParamsFactory_InternalPropertyIsNull, nameof(path1CClientX64));
            }

            // Only X64 selects the 64-bit path. Every other value, including X86, falls back to
            // the 32-bit path.
            return application1CBitDepth == ApplicationBitDepthEnum.X64
                ? path1CClientX64
                : path1CClientX86;
        }

        /// <summary>
        /// Получить параметры для запуска базы в режиме конфигуратора
        /// </summary>
        private static Run1CProcessArguments GetDesignerParams(IAccountDatabasePropertiesDTO database, IAccountDatabaseLaunchInstructionsDto instruction)
        {
            // Delimiter databases cannot be opened in designer mode. Because designer requests
            // always land here, every such request ends in this exception.
            if (database.DelimiterInfo != null)
            {
                throw new ArgumentException($"Код ошибки: 112720180511. Режим конфигуратора недоступен.");
            }

            // Designer mode ignores the database's own launch parameters and JHO roles; only the
            // file or server connection is passed.
            var connectionString = GetDesignerConnectionString(database);
            var path1CClient = Get1CPlatformWithValidation(database.Application1CBitDepth, instruction.Path1CClient, instruction.Path1CClientX64);

            return new Run1CProcessArguments
            {
                ProcessArguments = new Params
                {
                    Client1CPath = Path.Combine(path1CClient, "1cv8.exe"),
                    ExeParameters = connectionString
                },
                LaunchType = LaunchType.ThickClient,
                PlatformVersion1C = instruction.PlatformVersion,
                AccountDatabaseId = database.ID,
                Action = LinkActionType.Launch
            };
        }

        /// <summary>
        /// Получить параметры для запуска демо базы
        /// </summary>
        private static Run1CProcessArguments GetDemoDelimiterParams(IAccountDatabasePropertiesDTO database, IAccountDatabaseLaunchInstructionsDto instruction)
        {
            // Demo delimiter bases always connect through the web publication, with no zone
            // argument, unlike GetDelimiterParams.
            var launchParams = $"ENTERPRISE /ws {database.WebPublishPath}";
            var path1CClient = Get1CPlatformWithValidation(database.Application1CBitDepth, instruction.Path1CClient, instruction.Path1CClientX64);

            return new Run1CProcessArguments
            {
                ProcessArguments = new Params
                {
                    Client1CPath = Path.Combine(path1CClient, "1cv8c.exe"),
                    ExeParameters = launchParams,
                },
                LaunchType = LaunchType.ThinClientWeb,
                PlatformVersion1C = instruction.PlatformVersion,
                AccountDatabaseId = database.ID,
                Action = LinkActionType.Launch,
            };
        }

        /// <summary>
        /// Получить параметры для запуска настроенной ИС, не демо
        /// </summary>
        private static Run1CProcessArguments GetDelimiterParams(IAccountDatabasePropertiesDTO database, IAccountDatabaseLaunchInstructionsDto instruction)
        {
            // The web service is forced either by the delimiter flag or by the database's own
            // ThinClientWeb launch type; any other combination uses a direct server connection.
            var launchType = database.DelimiterInfo.DelimiterDatabaseMustUseWebService || database.GetLaunchType() == LaunchType.ThinClientWeb
                ? LaunchType.ThinClientWeb
                : LaunchType.ThinClient;

            // For a server connection the delimiter's source database name is used, not DbName.
            // With server "srv" and source "src" the value is "ENTERPRISE /S srv\src".
            var exeParams = launchType == LaunchType.ThinClientWeb
                ? $"ENTERPRISE /ws {database.WebPublishPath}"
                : $"ENTERPRISE /S {database.ServerName}\\{database.DelimiterInfo.SourceDatabaseName}";

            var path1CClient = Get1CPlatformWithValidation(database.Application1CBitDepth, instruction.Path1CClient, instruction.Path1CClientX64);

            return new Run1CProcessArguments
            {
                ProcessArguments = new Params
                {
                    Client1CPath = Path.Combine(path1CClient, "1cv8c.exe"),
                    ExeParameters = $"{exeParams} /Z -,{database.DelimiterInfo.Zone}",
                },
                LaunchType = launchType,
                PlatformVersion1C = instruction.PlatformVersion,
                AccountDatabaseId = database.ID,
                Action = LinkActionType.Launch,
            };
        }

        /// <summary>
        /// Получить параметры для запуска толстого клиента
        /// </summary>
        private static Run1CProcessArguments GetThickParams(IAccountDatabasePropertiesDTO database, IAccountDatabaseLaunchInstructionsDto instruction)
        {
            // An empty or null parameter string is replaced by the ordinary-application switch, so
            // the thick client opens in ordinary mode unless told otherwise.
            var parameters = database.LaunchParameters;
            if (string.IsNullOrEmpty(database.LaunchParameters))
            {
                parameters = "/RunModeOrdinaryApplication";
            }

            var connectionString = GetEnterpriseConnectionString(database, parameters);
            var path1CClient = Get1CPlatformWithValidation(database.Application1CBitDepth, instruction.Path1CClient, instruction.Path1CClientX64);

            return new Run1CProcessArguments
            {
                ProcessArguments = new Params
                {
                    Client1CPath = Path.Combine(path1CClient, "1cv8.exe"),
                    ExeParameters = connectionString,
                },
                LaunchType = LaunchType.ThickClient,
                PlatformVersion1C = instruction.PlatformVersion,
                AccountDatabaseId = database.ID,
                Action = LinkActionType.Launch,
            };
        }

        /// <summary>
        /// Получить параметры для запуска тонкого клиента
        /// </summary>
        private static Run1CProcessArguments GetThinParams(IAccountDatabasePropertiesDTO database, IAccountDatabaseLaunchInstructionsDto instruction)
        {
            // Launch parameters are passed as they are, and an empty value adds nothing.
            var connectionString = GetEnterpriseConnectionString(database, database.LaunchParameters);
            var path1CClient = Get1CPlatformWithValidation(database.Application1CBitDepth, instruction.Path1CClient, instruction.Path1CClientX64);

            return new Run1CProcessArguments
            {
                ProcessArguments = new Params
                {
                    Client1CPath = Path.Combine(path1CClient, "1cv8c.exe"),
                    ExeParameters = connectionString,
                },
                LaunchType = LaunchType.ThinClient,
                PlatformVersion1C = instruction.PlatformVersion,
                AccountDatabaseId = database.ID,
                Action = LinkActionType.Launch,
            };
        }

        /// <summary>
        /// Получить параметры для запуска веб тонкого клиента
        /// </summary>
        private static Run1CProcessArguments GetThinWebParams(IAccountDatabasePropertiesDTO database, IAccountDatabaseLaunchInstructionsDto instruction)
        {
            // A web launch needs a publication, so an unpublished base stops here with a message
            // the user can act on, before any path is resolved.
            if (!database.IsPublished)
            {
                throw new LaunchValidationException($"База данных не опубликована. " +
                                                    $"Для запуска базы с помощью \"Тонкий клиент (web)\" ее необходимо опубликовать. " +
                                                    $"Опубликовать базу можно в личном кабинете на сайте.");
            }

            // The web client ignores the launch parameters and the JHO roles and uses only the
            // publication path.
            var connectionString = $"ENTERPRISE /ws {database.WebPublishPath}";

            var path1CClient = Get1CPlatformWithValidation(database.Application1CBitDepth, instruction.Path1CClient, instruction.Path1CClientX64);

            return new Run1CProcessArguments
            {
                ProcessArguments = new Params
                {
                    Client1CPath = Path.Combine(path1CClient, "1cv8c.exe"),
                    ExeParameters = connectionString,
                },
                LaunchType = LaunchType.ThinClientWeb,
                PlatformVersion1C = instruction.PlatformVersion,
                AccountDatabaseId = database.ID,
                Action = LinkActionType.Launch,
            };
        }

        /// <summary>
        /// Получить параметры для запуска в режиме "Автоматический запуск"
        /// </summary>
        private static Run1CProcessArguments GetAutoParams(IAccountDatabasePropertiesDTO database, IAccountDatabaseLaunchInstructionsDto instruction)
        {
            // The connection string is built the same way for both outcomes; only the executable
            // and the launch type depend on the application name.
            var connectionString = GetEnterpriseConnectionString(database, database.LaunchParameters);
            // Only an ApplicationName that matches the V83 display name starts the thin client.
            // Any other name, including null, starts the thick client.
            var launchType = database.ApplicationName == PlatformType.V83.GetDisplayName()
                ? LaunchType.ThinClient
                : LaunchType.ThickClient;

            // The executable follows the chosen launch type: thick runs 1cv8.exe and thin runs
            // 1cv8c.exe.
            var clientFileName = launchType == LaunchType.ThickClient
                ? "1cv8.exe"
                : "1cv8c.exe";

            var path1CClient = Get1CPlatformWithValidation(database.Application1CBitDepth, instruction.Path1CClient, instruction.Path1CClientX64);

            return new Run1CProcessArguments
            {
                ProcessArguments = new Params
                {
                    Client1CPath = Path.Combine(path1CClient, clientFileName),
                    ExeParameters = connectionString,
                },
                LaunchType = launchType,
                PlatformVersion1C = instruction.PlatformVersion,
                AccountDatabaseId = database.ID,
                Action = LinkActionType.Launch,
            };
        }

        /// <summary>
        /// Returns true only for a non-delimiter base opened outside designer mode. It gates all
        /// four simple entries.
        /// </summary>
        private static bool SimpleLaunchMode(IAccountDatabasePropertiesDTO database, bool isDesigner) => 
            database.DelimiterInfo == null && !isDesigner;

        /// <summary>
        /// Получить строку соединения с информационной базой в режиме предприятия
        /// </summary>
        /// <param name="accountDatabase">
        /// Информация о базе
        /// </param>
        /// <remarks>
        /// для режима файловый варианта: \"C:\1CFile\"
        /// </remarks>
        private static string GetEnterpriseConnectionString(IAccountDatabasePropertiesDTO accountDatabase, string launchParameters)
        {
            string connectionString;
            // A file base is addressed by its quoted folder, and a server base by server and
            // database name.
            if (accountDatabase.IsFile)
            {
                // The semicolon follows the quoted path directly, so parameters are glued on
                // without a space. With FilePath "C:\Base" and "/RunModeOrdinaryApplication" the
                // result is "ENTERPRISE /F "C:\Base";/RunModeOrdinaryApplication".
                connectionString = $"ENTERPRISE /F \"{accountDatabase.FilePath}\";";
                connectionString += string.IsNullOrEmpty(launchParameters) ? "" : launchParameters;
            }
            else
            {
                // The trailing space separates the server connection from the parameters. With
                // server "srv", database "db" and no parameters the result is "ENTERPRISE /S
                // srv\db " with that space kept.
                connectionString = $"ENTERPRISE /S {accountDatabase.ServerName}\\{accountDatabase.DbName} ";
                connectionString += string.IsNullOrEmpty(launchParameters) ? "" : launchParameters;
            }

            // Roles are appended only when present, after the parameters, as a quoted /C value.
            if (!string.IsNullOrEmpty(accountDatabase.RolesJHO))
            {
                // The processing path comes from the "PathToJhoEpf" application setting; if the
                // key is absent the value after "Путь=" is empty.
                connectionString += $" /C \"{accountDatabase.RolesJHO}; Путь={ConfigurationManager.AppSettings["PathToJhoEpf"]}\"";
            }

            return connectionString;
        }

        /// <summary>
        /// Получить строку соединения с информационной базой в режиме конфигуратора
        /// для конфигуратора игнорим режим запуска тк запуск всегда будет таким тип запуска формируется
        /// в конструкторе
        /// </summary>
        /// <param name="accountDatabase">
        /// Информация о базе
        /// </param>
        /// <returns>строка типа: DESIGNER /S Сервер\База</returns>
        /// <remarks>
        /// для режима файловый варианта: \"C:\1CFile\"
        /// </remarks>
        private static string GetDesignerConnectionString(IAccountDatabasePropertiesDTO accountDatabase)
        {
            // Designer connections take no parameters and no roles, and the server form has no
            // trailing space.
            return accountDatabase.IsFile
                ? $"DESIGNER /F \"{accountDatabase.FilePath}\";"
                : $"DESIGNER /S {accountDatabase.ServerName}\\{accountDatabase.DbName}";
        }
    }
}
