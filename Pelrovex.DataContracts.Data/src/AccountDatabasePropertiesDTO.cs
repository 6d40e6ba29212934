/*
 * Flat record of one account database: owning account, dates, configuration and application names,
 * publication and storage location, size, launch settings, and lock and demo flags. It serves as a
 * standalone Result root and as the item type of AccountDatabaseListDTO, and it can nest an
 * AccountDatabaseDelimiterDto. Each member gets its wire name from an explicit ElementName and
 * Name pair, so XmlSerializer and DataContractSerializer produce the same element names.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Pelrovex.Common.Enums;

namespace Pelrovex.DataContracts.Data;
[Serializable]
[XmlRoot(ElementName = "Result")]
[DataContract(Name = "Result")]
public class AccountDatabasePropertiesDTO : IAccountDatabasePropertiesDTO
{
    [XmlElement(ElementName = "AccountID")]
    [DataMember(Name = "AccountID")]
    public Guid AccountID { get; set; }
    /// <summary>
    /// CreationDate and LastActivityDate are non-nullable, so an absent element leaves
    /// default(DateTime), which is DateTime.MinValue. BackupDate below can instead stay null.
    /// </summary>
    [XmlElement(ElementName = "CreationDate")]
    [DataMember(Name = "CreationDate")]
    public DateTime CreationDate { get; set; }
    [XmlElement(ElementName = "LastActivityDate")]
    [DataMember(Name = "LastActivityDate")]
    public DateTime LastActivityDate { get; set; }
    [XmlElement(ElementName = "Caption")]
    [DataMember(Name = "Caption")]
    public string? Caption { get; set; }
    [XmlElement(ElementName = "ConfigurationName")]
    [DataMember(Name = "ConfigurationName")]
    public string? ConfigurationName { get; set; }
    [XmlElement(ElementName = "ConfigurationVersion")]
    [DataMember(Name = "ConfigurationVersion")]
    public string? ConfigurationVersion { get; set; }
    [XmlElement(ElementName = "ApplicationName")]
    [DataMember(Name = "ApplicationName")]
    public string? ApplicationName { get; set; }
    [XmlElement(ElementName = "DistributionType")]
    [DataMember(Name = "DistributionType")]
    public string? DistributionType { get; set; }
    [XmlElement(ElementName = "AccountDomainID")]
    [DataMember(Name = "AccountDomainID")]
    public Guid? AccountDomainID { get; set; }
    [XmlElement(ElementName = "WebPublishPath")]
    [DataMember(Name = "WebPublishPath")]
    public string? WebPublishPath { get; set; }
    [XmlElement(ElementName = "IsPublished")]
    [DataMember(Name = "IsPublished")]
    public bool IsPublished { get; set; }
    [XmlElement(ElementName = "DbName")]
    [DataMember(Name = "DbName")]
    public string? DbName { get; set; }
    [XmlElement(ElementName = "DbNumber")]
    [DataMember(Name = "DbNumber")]
    public int DbNumber { get; set; }
    /// <summary>
    /// State and LockedState are plain strings, so deserialization accepts any text and checks it
    /// against no set of values.
    /// </summary>
    [XmlElement(ElementName = "State")]
    [DataMember(Name = "State")]
    public string? State { get; set; }
    [XmlElement(ElementName = "SqlName")]
    [DataMember(Name = "SqlName")]
    public string? SqlName { get; set; }
    [XmlElement(ElementName = "ServerName")]
    [DataMember(Name = "ServerName")]
    public string? ServerName { get; set; }
    [XmlElement(ElementName = "LockedState")]
    [DataMember(Name = "LockedState")]
    public string? LockedState { get; set; }
    /// <summary>
    /// IsFile and FilePath are independent members, and nothing in this type ties one to the other.
    /// </summary>
    [XmlElement(ElementName = "IsFile")]
    [DataMember(Name = "IsFile")]
    public bool IsFile { get; set; }
    [XmlElement(ElementName = "FilePath")]
    [DataMember(Name = "FilePath")]
    public string? FilePath { get; set; }
    [XmlElement(ElementName = "BackupDate")]
    [DataMember(Name = "BackupDate")]
    public DateTime? BackupDate { get; set; }
    [XmlElement(ElementName = "ArchivePath")]
    [DataMember(Name = "ArchivePath")]
    public string? ArchivePath { get; set; }
    /// <summary>
    /// The property is SizeInMb but the wire name is SizeInMB. Renaming the property leaves the
    /// wire format unchanged, while editing ElementName or Name changes it.
    /// </summary>
    [XmlElement(ElementName = "SizeInMB")]
    [DataMember(Name = "SizeInMB")]
    public int SizeInMb { get; set; }
    [XmlElement(ElementName = "TemplateId")]
    [DataMember(Name = "TemplateId")]
    public Guid? TemplateId { get; set; }
    [XmlElement(ElementName = "ServiceName")]
    [DataMember(Name = "ServiceName")]
    public string? ServiceName { get; set; }
    [XmlElement(ElementName = "LinkUser")]
    [DataMember(Name = "LinkUser")]
    public string? LinkUser { get; set; }
    /// <summary>
    /// ID and AccountID are separate non-nullable Guids, so a missing element for either yields
    /// Guid.Empty.
    /// </summary>
    [XmlElement(ElementName = "ID")]
    [DataMember(Name = "ID")]
    public Guid ID { get; set; }
    /// <summary>
    /// LaunchType is a raw int with no range check here. PostRequestLaunchTypeDTO.IsValid limits
    /// its own LaunchType to 0 through 6, but nothing applies that rule to this member.
    /// </summary>
    [XmlElement(ElementName = "LaunchType")]
    [DataMember(Name = "LaunchType")]
    public int LaunchType { get; set; }
    [XmlElement(ElementName = "RolesJHO")]
    [DataMember(Name = "RolesJHO")]
    public string? RolesJHO { get; set; }
    [XmlElement(ElementName = "LinkServicePath")]
    [DataMember(Name = "LinkServicePath")]
    public string? LinkServicePath { get; set; }
    [XmlElement(ElementName = "AccountCaption")]
    [DataMember(Name = "AccountCaption")]
    public string? AccountCaption { get; set; }
    [XmlElement(ElementName = "IsDemoExpired")]
    [DataMember(Name = "IsDemoExpired")]
    public bool IsDemoExpired { get; set; }
    [XmlElement(ElementName = "IsLock")]
    [DataMember(Name = "IsLock")]
    public bool IsLock { get; set; }
    /// <summary>
    /// Параметры запуска.
    /// </summary>
    [XmlElement(ElementName = "LaunchParameters")]
    [DataMember(Name = "LaunchParameters")]
    public string? LaunchParameters { get; set; }
    /// <summary>
    /// Информация о локальной базе-донор.
    /// </summary>
    [XmlElement(ElementName = "Delimiter")]
    [DataMember(Name = "Delimiter")]
    public AccountDatabaseDelimiterDto? DelimiterInfo { get; set; }
    /// <summary>
    /// Глубина битности приложения 
    /// </summary>
    [XmlElement(ElementName = "Application1CBitDepth")]
    [DataMember(Name = "Application1CBitDepth")]
    public ApplicationBitDepthEnum Application1CBitDepth { get; set; }
}
