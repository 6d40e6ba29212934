namespace Pelrovex.Common.Enums
{
    /// <summary>
    /// Группа (роль) пользователя аккаунта
    /// </summary>
    public enum AccountUserGroup
    {
        AccountUser,
        Accountadmin
    }
}
