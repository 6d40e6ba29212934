namespace Pelrovex.Interfaces
{
    /// <summary>
    /// Интерфейс скрываемой формы.
    /// </summary>
    public interface IHideable
    {
        /// <summary>
        /// Скрывает форму.
        /// </summary>
        void Hide();
    }
}
