namespace Pelrovex.Common.Enums
{
    /// <summary>
    /// Тип запуска информационной базы. Сервис хранит значения 0..6;
    /// остальные типы запуска облачного приложения выбираются только локально.
    /// </summary>
    public enum LaunchType
    {
        AutoMod = 0,
        ThickClient = 1,
        ThinClient = 2,
        ThinClientWeb = 3,
        Web = 4,
        Active = 5,
        Remote = 6,
        RemoteServiceVersion83 = 7,
        RemoteServiceVersion82 = 8,
        WebClient = 9,
        ServerFile = 10
    }
}
