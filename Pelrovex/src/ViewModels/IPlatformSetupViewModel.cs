namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Модель представления настройки платформ 1С
    /// </summary>
    public interface IPlatformSetupViewModel
    {
    }
}
