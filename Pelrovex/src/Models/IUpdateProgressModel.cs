/*
 * Holds the current application and builds an updater asynchronously from the progress view model.
 */
using Pelrovex.Updater;
using System.Threading.Tasks;
using Pelrovex.ViewModels;

namespace Pelrovex.Models
{
    public interface IUpdateProgressModel
    {
        IApplication Application { get; set; }
        Task<HomemadeUpdater> GetUpdaterAsync(UpdateProgressViewModel updateProgressViewModel);

    }
}
