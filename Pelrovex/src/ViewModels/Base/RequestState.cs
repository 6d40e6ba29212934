namespace Pelrovex.ViewModels.Base
{
    /// <summary>
    /// Values are set explicitly, so reordering members does not change them.
    /// </summary>
    public enum RequestState
    {
        // Описывает состояние перед выполнением действия
        Prepare = 0,
        // Описывает состояние действия во время выполнения
        Pending = 1,
        // Описывает состояние после успешного выполнения действия
        Success = 2,
        // Описывает состояние после безуспешного выполнения действия
        Failure = 3
    }
}
