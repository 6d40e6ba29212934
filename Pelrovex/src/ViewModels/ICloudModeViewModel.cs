namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Модель представления окна облачного режима
    /// </summary>
    public interface ICloudModeViewModel
    {
    }
}
