/*
 * Result holding a segment ID and three 1C platform version strings: stable 8.2, alpha 8.3 and
 * stable 8.3.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;

/// <summary>
/// Cloud services segment with its 1C platform versions
/// </summary>
[XmlRoot(ElementName = "Result")]
[DataContract(Name = "Result")]
public class CloudServicesSegmentDTO
{
    /// <summary>
    /// Bare XmlElement and DataMember take the property names as element names, so renaming a
    /// property here changes the wire format.
    /// </summary>
    [XmlElement]
    [DataMember]
    public Guid ID { get; set; }

    [XmlElement]
    [DataMember]
    public string? Stable82Version { get; set; }

    [XmlElement]
    [DataMember]
    public string? Alpha83Version { get; set; }

    [XmlElement]
    [DataMember]
    public string? Stable83Version { get; set; }
}
