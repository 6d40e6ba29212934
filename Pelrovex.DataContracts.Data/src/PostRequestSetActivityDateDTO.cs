/*
 * Request naming an account database by ID and optionally carrying a LinkLaunchActionInfoDTO as
 * the log data for a user's launch action.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
[XmlRoot(ElementName = "Request")]
[DataContract(Name = "Request")]
public class PostRequestSetActivityDateDTO
{
    /// <summary>
    /// Идентификатор информационной базы
    /// </summary>
    [XmlElement(ElementName = "AccountDatabaseID")]
    [DataMember(Name = "AccountDatabaseID")]
    public Guid AccountDatabaseID { get; set; }

    /// <summary>
    /// Данные лога
    /// </summary>
    [XmlElement(ElementName = "LinkLaunchActionInfo")]
    [DataMember(Name = "LinkLaunchActionInfo")]
    public LinkLaunchActionInfoDTO? LinkLaunchActionInfo { get; set; }
}
