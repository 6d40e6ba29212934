/*
 * Base of the database list items: it carries the data shown for one database, launches that
 * database and defines equality for list refreshes. Launch asks the subclass for the local or
 * remote service, gets launch instructions, then starts Designer or Enterprise through the shared
 * launcher. It turns each failure into a status plus instructions that carry an error message.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Media;
using Jalrorex.Logger;
using Microsoft.Extensions.DependencyInjection;
using Pelrovex.AppContext;
using Pelrovex.Common.Extensions;
using Pelrovex.DataContracts.Data;
using Pelrovex.Services.AccountDatabaseServices;
using Pelrovex.ViewModels;

namespace Pelrovex.Models.TreeViewItemDb
{
    /// <summary>
    /// Элемент списка баз. Элементы равны, если показывают одну и ту же базу с теми же
    /// свойствами: обновление списка оставляет такие элементы и их выделение на месте.
    /// </summary>
    public abstract class TreeViewItemDb : ITreeViewItemDb
    {
        public string Caption { get; set; }

        public IAccountDatabasePropertiesDTO ObjectModel { get; set; }

        public string PublishText { get; set; } = string.Empty;

        public Brush PublishTextColor { get; set; }

        public bool IsLocalDb { get; set; }

        public bool IsRemoteDb { get; set; }

        public bool IsCloudDb { get; set; }

        public bool IsAvailableCloudDb { get; set; }

        public Guid Id => ObjectModel?.ID ?? Guid.Empty;

        /// <summary>
        /// Группа, в которой база показана в списке
        /// </summary>
        public abstract string GroupTitle { get; }

        /// <summary>
        /// Сервис, выдающий инструкции по запуску базы этого вида
        /// </summary>
        protected abstract IAccountDatabaseService GetDatabaseService(IInteractiveModeModel model);

        public async Task<(DatabaseStartupStatus DatabaseStartupStatus, IAccountDatabaseLaunchInstructionsDto LaunchDatabaseInstructions)> Launch(OneSLaunchMode launchMode)
        {
            // The container maps IInteractiveModeModel to the single client or cloud mode model,
            // so the launcher and services here are the same instances the window uses.
            var model = CurrentContext.Application.ServiceProvider.GetRequiredService<IInteractiveModeModel>();
            try
            {
                var instructions = await GetDatabaseService(model).GetLaunchDatabaseInstructions(this, CurrentContext.Application);
                // A refusal is returned as FatalError together with the service's own
                // instructions, and nothing is launched.
                if (!instructions.LaunchAllowed)
                    return (DatabaseStartupStatus.FatalError, instructions);

                if (launchMode == OneSLaunchMode.Designer)
                    await model.AccountDatabaseLauncher.LaunchDesignerAsync(ObjectModel, instructions);
                else
                    await model.AccountDatabaseLauncher.LaunchEnterpriseAsync(ObjectModel, instructions);

                return (DatabaseStartupStatus.Success, instructions);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // Сеть недоступна: запуск можно повторить
                Logger42.GetLogger().Warn(ex, $"Запуск базы {Caption}");
                // The filter also catches HttpClient timeouts, since they surface as
                // TaskCanceledException.
                return (DatabaseStartupStatus.RetrievableError, Failed(ex));
            }
            catch (Exception ex)
            {
                Logger42.GetLogger().Error(ex.GetFullInfo(true));
                // Any other exception is logged with full details and reported as FatalError;
                // Launch does not rethrow.
                return (DatabaseStartupStatus.FatalError, Failed(ex));
            }
        }

        /// <summary>
        /// Builds substitute instructions for a failure, with LaunchAllowed false and the exception
        /// message as the validation error.
        /// </summary>
        private static IAccountDatabaseLaunchInstructionsDto Failed(Exception ex) =>
            new AccountDatabaseLaunchInstructionsDto { LaunchAllowed = false, ValidationErrorMessage = ex.Message };

        /// <summary>
        /// Items are equal only when they have the same runtime type, caption, publish text and
        /// ModelKey, so a refreshed item whose database changed in any listed property counts as
        /// new. A property that affects display or launch must be added to ModelKey, or a refresh
        /// keeps the stale item.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is TreeViewItemDb other && other.GetType() == GetType() && other.Caption == Caption &&
            other.PublishText == PublishText && Equals(ModelKey(other.ObjectModel), ModelKey(ObjectModel));

        /// <summary>
        /// The hash uses only the type and Id. Equal items always share an ID through ModelKey, so
        /// the hash stays consistent, and items for one database with different properties merely
        /// collide.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(GetType(), Id);

        /// <summary>
        /// Свойства базы, от которых зависят её показ и запуск
        /// </summary>
        private static object ModelKey(IAccountDatabasePropertiesDTO m) => m == null ? null :
            (m.ID, m.Caption, m.State, m.IsLock, m.LaunchType, m.LaunchParameters, m.ApplicationName, m.DistributionType,
                m.Application1CBitDepth, m.IsPublished, m.WebPublishPath, m.IsFile, m.FilePath, m.ServerName, m.DbName, m.RolesJHO);
    }
}
