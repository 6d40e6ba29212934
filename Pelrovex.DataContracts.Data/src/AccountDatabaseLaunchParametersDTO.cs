/*
 * Request body naming one account database by ID together with a launch parameter string for it.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
[XmlRoot(ElementName = "Request")]
[DataContract(Name = "Request")]
public class AccountDatabaseLaunchParametersDTO
{
    [XmlElement(ElementName = "LaunchParameter")]
    [DataMember(Name = "LaunchParameter")]
    public string? LaunchParameter { get; set; }

    [XmlElement(ElementName = "AccountDatabaseID")]
    [DataMember(Name = "AccountDatabaseID")]
    public Guid AccountDatabaseID { get; set; }

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to deserialize this type.
    /// </summary>
    public AccountDatabaseLaunchParametersDTO() { }

    public AccountDatabaseLaunchParametersDTO(string LaunchParameter, Guid AccountDatabaseID)
    {
        // The parameters have the same names as the properties, so the this prefix is what makes
        // these lines assign the properties.
        this.LaunchParameter = LaunchParameter;
        this.AccountDatabaseID = AccountDatabaseID;
    }
}
