using System.Runtime.Serialization;
using System.Xml.Serialization;
using Pelrovex.Common.Enums;

namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Данные действия пользователя - создание и/или запуск информационной базы.
/// </summary>
[XmlRoot(ElementName = "Request")]
[DataContract(Name = "Request")]
public class LinkLaunchActionInfoDTO
{
    /// <summary>
    /// Тип запуска.
    /// </summary>
    [XmlElement(ElementName = "LaunchType")]
    [DataMember(Name = "LaunchType")]
    public LaunchType LaunchType { get; set; }
    /// <summary>
    /// Версия 1С:Предприятия.
    /// </summary>
    [XmlElement(ElementName = "PlatformVersion1C")]
    [DataMember(Name = "PlatformVersion1C")]
    public string? PlatformVersion1C { get; set; }

    /// <summary>
    /// Идентификатор учетной записи.
    /// </summary>
    [XmlElement(ElementName = "AccountId")]
    [DataMember(Name = "AccountId")]
    public Guid AccountId { get; set; }

    /// <summary>
    /// Логин учетной записи.
    /// </summary>
    [XmlElement(ElementName = "Login")]
    [DataMember(Name = "Login")]
    public string? Login { get; set; }

    /// <summary>
    /// Версия Линка при запуске.
    /// </summary>
    [XmlElement(ElementName = "LinkAppVersion")]
    [DataMember(Name = "LinkAppVersion")]
    public string? LinkAppVersion { get; set; }

    /// <summary>
    /// Тип Линка при запуске.
    /// </summary>
    [XmlElement(ElementName = "LinkAppType")]
    [DataMember(Name = "LinkAppType")]
    public AppModes LinkAppType { get; set; }
    /// <summary>
    /// Records which user action this log entry describes, creation and/or launch.
    /// </summary>
    [XmlElement(ElementName = "Action")]
    [DataMember(Name = "Action")]
    public LinkActionType Action { get; set; }

    [XmlElement(ElementName = "InternalIpAddress")] 
    [DataMember(Name = "InternalIpAddress")]
    public string? InternalIpAddress { get; set; }
    
    /// <summary>
    /// Has no XmlElement attribute, so XmlSerializer still writes it with the property name as
    /// default; only the data contract name is explicit.
    /// </summary>
    [DataMember(Name = "ExternalIpAddress")]
    public string? ExternalIpAddress { get; set; }
}
