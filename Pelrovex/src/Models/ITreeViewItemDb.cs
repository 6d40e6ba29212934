using System.Threading.Tasks;
using Pelrovex.DataContracts.Data;
using Pelrovex.ViewModels;
using System.Windows.Media;

namespace Pelrovex.Models
{
    /// <summary>
    /// Интерфейс модели представления отображаемых баз в TreeView на форме выбора базы
    /// </summary>
    public interface ITreeViewItemDb
    {
        /// <summary>
        /// Идентификатор базы
        /// </summary>
        System.Guid Id { get; }

        /// <summary>
        /// Наименование базы
        /// </summary>
        string Caption { get; set; }

        /// <summary>
        /// Объект базы
        /// </summary>
        IAccountDatabasePropertiesDTO ObjectModel { get; set; }

        /// <summary>
        /// Текст информации об работе метода публикации
        /// </summary>
        string PublishText { get; set; }

        /// <summary>
        /// Цвет текста о работе метода публикации
        /// </summary>
        Brush PublishTextColor { get; set; }

        /// <summary>
        /// Является ли база локальной
        /// </summary>
        bool IsLocalDb { get; set; }
        
        /// <summary>
        /// Является ли база удаленной
        /// </summary>
        bool IsRemoteDb { get; set; }

        /// <summary>
        /// Является ли база облачной
        /// </summary>
        bool IsCloudDb { get; set; }

        /// <summary>
        /// Является ли база доступной для запуска в облаке
        /// </summary>
        bool IsAvailableCloudDb { get; set; }
        
        /// <summary>
        /// Запускает базу в необходимом режиме работы
        /// </summary>
        /// <param name="launchMode">Сервис в котором необходимо запустить 1С</param>
        /// <returns>Статус запуска базы и данные для запуска</returns>
        Task<(DatabaseStartupStatus DatabaseStartupStatus, IAccountDatabaseLaunchInstructionsDto LaunchDatabaseInstructions)> Launch(OneSLaunchMode launchMode);
    }
}
