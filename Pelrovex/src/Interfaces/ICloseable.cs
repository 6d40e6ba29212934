namespace Pelrovex.Interfaces
{
    /// <summary>
    /// Интерфейс закрываемого элемента интерфейса.
    /// </summary>
    public interface ICloseable
    {
        /// <summary>
        /// Закрывает элемент интерфейса.
        /// </summary>
        void Close();
    }
}
