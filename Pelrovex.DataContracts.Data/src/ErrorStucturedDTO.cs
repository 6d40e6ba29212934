/*
 * Error payload with a numeric code, a description and debug text, serialized as an Error element.
 * The data contract sets an empty namespace, so the element has no namespace in
 * DataContractSerializer output.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
[XmlRoot(ElementName = "Error")]
[DataContract(Name = "Error", Namespace = "")]
public class ErrorStucturedDTO
{
    [XmlElement(ElementName = "Code")]
    [DataMember(Name = "Code")]
    public int Code { get; set; }
    [XmlElement(ElementName = "Description")]
    [DataMember(Name = "Description")]
    public string? Description { get; set; }
    /// <summary>
    /// DebugInfo starts as an empty string rather than null, though the setter still accepts null.
    /// </summary>
    private string? _debugInfo = string.Empty;
    [XmlElement(ElementName = "DebugInfo")]
    [DataMember(Name = "DebugInfo")]
    public string? DebugInfo
    {
        get { return this._debugInfo; }
        set
        {
            this._debugInfo = value;
        }
    }

    /// <summary>
    /// Builds three lines, each starting with a newline. Code 5 with Description "x" gives Code: 5,
    /// then Description: x, then DebugInfo: followed by the debug text. A null field concatenates
    /// as empty text.
    /// </summary>
    public override string ToString()
    {
        string debugResult = "\nCode: " + this.Code.ToString() + ",";
        debugResult += "\nDescription: " + Description + ",";
        debugResult += "\nDebugInfo: " + DebugInfo;
        return debugResult;
    }
}
