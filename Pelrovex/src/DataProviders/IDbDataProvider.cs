using System.Threading.Tasks;
using Pelrovex.DataContracts.Data;

namespace Pelrovex.DataProviders
{
    /// <summary>
    /// One call returns both cloud and local bases in a single list.
    /// </summary>
    public interface IDbDataProvider
    {
        /// <summary>
        /// Возвращает список баз пользователя (облачных и локальных)
        /// </summary>
        Task<AccountDatabaseListDTO> GetAccountDatabaseList();
    }
}
