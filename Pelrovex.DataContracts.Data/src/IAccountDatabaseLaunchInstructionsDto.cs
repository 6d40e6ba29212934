namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Инструкция по запуску информационной базы.
/// </summary>
public interface IAccountDatabaseLaunchInstructionsDto
{
    bool LaunchAllowed { get; set; }
    string? ValidationErrorMessage { get; set; }
    string? Path1CClient { get; set; }
    string? Path1CClientX64 { get; set; }
    string? PlatformVersion { get; set; }
}
