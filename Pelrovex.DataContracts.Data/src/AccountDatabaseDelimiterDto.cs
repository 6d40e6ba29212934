/*
 * Describes the donor database behind an account database: its zone, source name, demo flag,
 * platform version and a web-service flag. It is nested in AccountDatabasePropertiesDTO under the
 * Delimiter element.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
[Serializable]
[XmlRoot(ElementName = "Delimiter")]
[DataContract(Name = "Delimiter")]
public class AccountDatabaseDelimiterDto
{
    [XmlElement(ElementName = "Zone")]
    [DataMember(Name = "Zone")]
    public int? Zone { get; set; }
    [XmlElement(ElementName = "SourceDatabaseName")]
    [DataMember(Name = "SourceDatabaseName")]
    public string? SourceDatabaseName { get; set; }
    [XmlElement(ElementName = "IsDemo")]
    [DataMember(Name = "IsDemo")]
    public bool IsDemo { get; set; }
    [XmlElement(ElementName = "PlatformVersion")]
    [DataMember(Name = "PlatformVersion")]
    public string? PlatformVersion { get; set; }
    [XmlElement(ElementName = "DelimiterDatabaseMustUseWebService")]
    [DataMember(Name = "DelimiterDatabaseMustUseWebService")]
    public bool DelimiterDatabaseMustUseWebService { get; set; }
}
