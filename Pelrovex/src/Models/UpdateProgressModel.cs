/*
 * Gives the update window an updater built from its view model and from the application's
 * ServiceType and UpdateSettings. These values are read at each call, so a replaced Application is
 * picked up.
 */
using System.Threading.Tasks;
using Pelrovex.Updater;
using Pelrovex.ViewModels;

namespace Pelrovex.Models
{
    /// <summary>
    /// Модель окна проверки обновлений
    /// </summary>
    public class UpdateProgressModel : IUpdateProgressModel
    {
        public UpdateProgressModel(IApplication application)
        {
            Application = application;
        }

        public IApplication Application { get; set; }

        public Task<HomemadeUpdater> GetUpdaterAsync(UpdateProgressViewModel updateProgressViewModel) =>
            HomemadeUpdater.GetUpdaterAsync(updateProgressViewModel, Application.ServiceType, Application.UpdateSettings);
    }
}
