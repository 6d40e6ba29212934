namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Модель представления списка RDP-сессий
    /// </summary>
    public interface IRdpConnectionsViewModel
    {
    }
}
