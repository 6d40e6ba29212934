using System.Threading.Tasks;

namespace Pelrovex.Authorization.Impersonation
{
    /// <summary>
    /// Загружает данные текущего пользователя
    /// </summary>
    public interface IUserImpersonator
    {
        /// <summary>
        /// Загружает данные пользователя и заполняет контекст приложения
        /// </summary>
        Task Impersonate();
    }
}
