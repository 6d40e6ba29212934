namespace Pelrovex.Models
{
    /// <summary>
    /// Модель облачного режима
    /// </summary>
    public interface ICloudModeModel : IInteractiveModeModel
    {
    }
}
