using Pelrovex.Models;
namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Статус проверки обновлениия
    /// </summary>
    public enum CheckingForUpdateStatus
    {
        /// <summary>
        /// Неопределенный статус
        /// </summary>
        Undefined,

        /// <summary>
        /// Доступно Обновление
        /// </summary>
        UpdateRequested,

        /// <summary>
        /// Обновление отменено
        /// </summary>
        UpdateHasBeenCancelled,

        /// <summary>
        /// Нет обновлений
        /// </summary>
        NoUpdatesAvailable,
    }

    /// <summary>
    /// Делегат события завершения проверки о доступности обновления
    /// </summary>
    public delegate void CheckingForUpdateCompleted(object sender, CheckingForUpdateCompletedArgs args);

    /// <summary>
    /// Progress text plus an event raised once the update check finishes.
    /// </summary>
    public interface IUpdateProgressViewModel
    {
        /// <summary>
        /// Текст, отображаемый в окне проверки наличия обновления
        /// </summary>
        string ProgressText { get; set; }

        /// <summary>
        /// Событие, генерируемое при завершении проверки о доступности обновления
        /// </summary>        
        public event CheckingForUpdateCompleted OnCheckingForUpdateCompleted;
    }

}
