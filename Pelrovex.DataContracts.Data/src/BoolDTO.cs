using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Custom data structure querying any function that returns boolean type
/// </summary>
[XmlRoot(ElementName = "Result")]
[DataContract(Name = "Result")]
public class BoolDTO
{
    /// <summary>
    /// The inner element shares the name "Result" with the root, so the XML reads Result inside
    /// Result.
    /// </summary>
    [XmlElement(ElementName = "Result")]
    [DataMember(Name = "Result")]
    public bool Result { get; set; } 
    public BoolDTO() { }
    public BoolDTO(bool result)
    {
        this.Result = result;
    }
}
