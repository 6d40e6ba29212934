namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Параметры RDP-сессии пользователя на терминальном сервере.
/// </summary>
public class RdpSessionParams
{
    public int UserRdpSessionID { get; set; }
    public string SessionName { get; set; }
    public string UserName { get; set; }
    public string SessionStatus { get; set; }
    /// <summary>
    /// Время простоя сессии
    /// </summary>
    public DateTime Downtime { get; set; }
    public DateTime EntryTime { get; set; }
}
