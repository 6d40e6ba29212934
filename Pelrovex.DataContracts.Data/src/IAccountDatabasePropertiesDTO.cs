/*
 * Describes one information base for the client: its account, how it is launched, where it lives
 * (a file path when IsFile, otherwise server and database names) and its publication and lock
 * state.
 */
using Pelrovex.Common.Enums;

namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Свойства информационной базы, которые читает и меняет клиент.
/// </summary>
public interface IAccountDatabasePropertiesDTO
{
    Guid ID { get; set; }
    Guid AccountID { get; set; }
    string? AccountCaption { get; set; }
    string? Caption { get; set; }
    string? ApplicationName { get; set; }
    string? DistributionType { get; set; }
    /// <summary>
    /// Plain int holding a LaunchType value; per that enum's notes the service stores only 0 to 6.
    /// </summary>
    int LaunchType { get; set; }
    string? LaunchParameters { get; set; }
    /// <summary>
    /// X86 is 0 and X64 is 1.
    /// </summary>
    ApplicationBitDepthEnum Application1CBitDepth { get; set; }
    AccountDatabaseDelimiterDto? DelimiterInfo { get; set; }
    bool IsFile { get; set; }
    string? FilePath { get; set; }
    string? ServerName { get; set; }
    string? DbName { get; set; }
    string? RolesJHO { get; set; }
    string? WebPublishPath { get; set; }
    bool IsPublished { get; set; }
    /// <summary>
    /// Text holding a DatabaseState member name, e.g. Ready.
    /// </summary>
    string? State { get; set; }
    bool IsLock { get; set; }
}
