using System.Threading.Tasks;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Options;

namespace Pelrovex.Models
{
    /// <summary>
    /// Модель окна входа
    /// </summary>
    public interface ILoginModeModel
    {
        /// <summary>
        /// Авторизует пользователя по логину и паролю билета и загружает его данные
        /// </summary>
        /// <returns>Приложение с установленным билетом</returns>
        Task<IApplication> Login(ServiceType serviceType, ITicket ticket);
    }
}
