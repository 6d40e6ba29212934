namespace Pelrovex.Common.Enums
{
    /// <summary>
    /// Действие пользователя: создание и/или запуск информационной базы
    /// </summary>
    public enum LinkActionType
    {
        Launch
    }
}
