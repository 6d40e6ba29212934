namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Implicit values 0, 1 and 2 follow declaration order, so inserting a member shifts them.
    /// </summary>
    public enum DatabaseStartupStatus
    {
        // Команда выполнилась успешно
        Success,
        // Произошла ошибка, после которой позволительны повторные попытки выполнить команду
        RetrievableError,
        // Произошла ошибка, после которой недопустимы дальнейшие попытки выполнить команду
        FatalError
    }
}
