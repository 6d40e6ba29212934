namespace Pelrovex.Services.AccountDatabaseServices
{
    /// <summary>
    /// Сервис локальных баз
    /// </summary>
    public interface ILocalAccountDatabaseService : IAccountDatabaseService
    {
    }
}
