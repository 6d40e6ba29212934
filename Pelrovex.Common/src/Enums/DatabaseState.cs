/*
 * States of an information base; local bases read from the 1C list get the name Ready as their
 * State text.
 */
namespace Pelrovex.Common.Enums
{
    /// <summary>
    /// Состояние информационной базы
    /// </summary>
    public enum DatabaseState
    {
        Ready,
        InProcessing,
        CannotBeDeleted,
        TransferArchiveToTomb,
        AutomaticDeleteError,
        TransferArchiveToTombError,
        DeletedFromExternalFormError,
        UnknownState
    }
}
