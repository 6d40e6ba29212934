/*
 * Request wrapping a list of AccountDatabasePropertiesDTO items.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
[XmlRoot(ElementName = "Request")]
[DataContract(Name = "Request")]
public class AccountDatabaseListDTO : IAccountDatabaseListDTO
{
    /// <summary>
    /// With XmlElement on a List, XmlSerializer writes each item as its own AccountDatabaseList
    /// element with no wrapping element.
    /// </summary>
    [XmlElement(ElementName = "AccountDatabaseList")]
    [DataMember(Name = "AccountDatabaseList")]
    public List<AccountDatabasePropertiesDTO> AccountDatabaseList { get; set; }

    public AccountDatabaseListDTO()
    {
        // Starts with an empty list so callers can add items without a null check.
        AccountDatabaseList = new List<AccountDatabasePropertiesDTO>();
    }

    public AccountDatabaseListDTO(List<AccountDatabasePropertiesDTO> list)
    {
        // Keeps the caller's list reference without copying it, so later changes to that list show
        // up here.
        AccountDatabaseList = list;
    }
}
