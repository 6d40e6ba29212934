namespace Pelrovex.DataProviders
{
    /// <summary>
    /// Провайдер локальных баз, зарегистрированных в 1С на этом компьютере
    /// </summary>
    public interface ILocalDbDataProvider : IDbDataProvider
    {
    }
}
