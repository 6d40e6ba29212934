namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Модель представления информации о базе
    /// </summary>
    public interface IDatabaseInfoViewModel
    {
    }
}
