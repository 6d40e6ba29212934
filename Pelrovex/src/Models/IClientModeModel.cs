using System.Threading.Tasks;
using Pelrovex.Options;

namespace Pelrovex.Models
{
    /// <summary>
    /// Client-mode actions added on top of the interactive model.
    /// </summary>
    public interface IClientModeModel : IInteractiveModeModel
    {
        Task Logout();

        /// <summary>
        /// Открывает конфигуратор/предприятие необходимого типа
        /// </summary>
        /// <param name="serviceType">Тип сервиса для запуска 1С</param>
        void RunCpAccountDatabase(ServiceType serviceType);
        
        /// <summary>
        /// Starts the RDP connection asynchronously.
        /// </summary>
        Task RunRdp();
    }
}
