namespace Pelrovex.Authorization.Tickets.Storage
{
    /// <summary>
    /// Хранилище учетных данных
    /// </summary>
    public interface ISecureTicketStorage
    {
        /// <summary>
        /// Удаляет сохраненные учетные данные
        /// </summary>
        void Cleanup();

        /// <summary>
        /// Читает учетные данные
        /// </summary>
        /// <returns>Интерфейс учетных данных пользователя</returns>
        ITicket Load();

        /// <summary>
        /// Записывает учетные данные
        /// </summary>
        /// <param name="ticket">Интерфейс учетных данных пользователя</param>
        void Save(ITicket ticket);
    }
}
