namespace Pelrovex.Services.AccountDatabaseServices
{
    /// <summary>
    /// Сервис облачных баз
    /// </summary>
    public interface IRemoteAccountDatabaseService : IAccountDatabaseService
    {
    }
}
