using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Инструкция по запуску информационной базы.
/// </summary>
[XmlRoot(ElementName = "Result")]
[DataContract(Name = "Result")]
public class AccountDatabaseLaunchInstructionsDto : IAccountDatabaseLaunchInstructionsDto
{
    /// <summary>
    /// Флаг, определяющий разрешен ли запуск.
    /// </summary>
    [XmlElement(ElementName = "LaunchAllowed")]
    [DataMember(Name = "LaunchAllowed")]
    public bool LaunchAllowed { get; set; }

    /// <summary>
    /// Сообщение, если запуск невозможен. Причину запрета.
    /// </summary>
    [XmlElement(ElementName = "ValidationErrorMessage")]
    [DataMember(Name = "ValidationErrorMessage")]
    public string? ValidationErrorMessage { get; set; }

    /// <summary>
    /// Путь к исполняемому файлу 1С на сервере (x86)
    /// </summary>
    [XmlElement(ElementName = "Path1CClient")]
    [DataMember(Name = "Path1CClient")]
    public string? Path1CClient { get; set; }

    /// <summary>
    /// Путь к исполняемому файлу 1С на сервере (x64)
    /// </summary>
    [XmlElement(ElementName = "Path1CClientX64")]
    [DataMember(Name = "Path1CClientX64")]
    public string? Path1CClientX64 { get; set; }

    /// <summary>
    /// Версия платформы 1С.
    /// </summary>
    [XmlElement(ElementName = "PlatformVersion")]
    [DataMember(Name = "PlatformVersion")]
    public string? PlatformVersion { get; set; }
}
