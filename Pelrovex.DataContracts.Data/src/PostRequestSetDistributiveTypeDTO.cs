/*
 * Request pairing an account database ID with a distributive type string. The bare attributes use
 * the property names as element names.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
[XmlRoot(ElementName = "Request")]
[DataContract(Name = "Request")]
public class PostRequestSetDistributiveTypeDTO
{
    [XmlElement]
    [DataMember]
    public Guid AccountDatabaseID { get; set; }
    [XmlElement]
    [DataMember]
    public string? DistributiveType { get; set; }
}
