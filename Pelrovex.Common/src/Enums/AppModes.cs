namespace Pelrovex.Common.Enums
{
    /// <summary>
    /// Режим работы приложения
    /// </summary>
    public enum AppModes
    {
        Client,
        Cloud,
        Enterprise,
        Rdp
    }
}
