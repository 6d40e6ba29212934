/*
 * Request pairing an account database ID with an application name.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
[DataContract(Name = "Request")]
[XmlRoot(ElementName = "Request")]
public class PostRequestAppNameDTO
{
    public PostRequestAppNameDTO() { }

    [DataMember(Name = "AccountDatabaseID")]
    [XmlElement(ElementName = "AccountDatabaseID")]
    public Guid AccountDatabaseID { get; set; }

    [DataMember(Name = "ApplicationName")]
    [XmlElement(ElementName = "ApplicationName")]
    public string? ApplicationName { get; set; }
    /// <summary>
    /// IsValid has no initializer and is never assigned, so it is always false. It is neither a
    /// DataMember nor writable, so neither serializer writes it.
    /// </summary>
    public bool IsValid { get; }
}
