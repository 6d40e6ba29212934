/*
 * Result wrapper carrying a single string of remote parameters for an account database.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
[XmlRoot(ElementName = "Result")]
[DataContract(Name = "Result")]
public class AccountDatabaseRemoteparamsDTO
{
    [XmlElement(ElementName = "AccountDatabaseRemoteParams")]
    [DataMember(Name = "AccountDatabaseRemoteParams")]
    public string? AccountDatabaseRemoteParams { get; set; }

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to deserialize this type.
    /// </summary>
    public AccountDatabaseRemoteparamsDTO() { }

    public AccountDatabaseRemoteparamsDTO(string value)
    {
        this.AccountDatabaseRemoteParams = value;
    }
}
