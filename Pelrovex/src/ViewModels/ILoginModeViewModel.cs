namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Модель представления окна входа
    /// </summary>
    public interface ILoginModeViewModel
    {
    }
}
