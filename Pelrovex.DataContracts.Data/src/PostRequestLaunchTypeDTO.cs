/*
 * Request carrying an account database ID, a numeric launch type and an account user ID, with a
 * range check on the launch type.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
[XmlRoot(ElementName = "Request")]
[DataContract(Name = "Request")]
public class PostRequestLaunchTypeDTO
{
    [XmlElement(ElementName = "AccountDatabaseID")]
    [DataMember(Name = "AccountDatabaseID")]
    public Guid AccountDatabaseID { get; set; }

    [XmlElement(ElementName = "LaunchType")]
    [DataMember(Name = "LaunchType")]
    public int LaunchType { get; set; }

    [XmlElement(ElementName = "AccountUserId")]
    [DataMember(Name = "AccountUserId")]
    public Guid AccountUserId { get; set; }

    /// <summary>
    /// Returns true only for LaunchType values 0 through 6: 6 gives true, while 7 or -1 give false.
    /// It is read-only and has no DataMember, so neither serializer writes it.
    /// </summary>
    public bool IsValid => LaunchType switch
    {
        0 => true,
        1 => true,
        2 => true,
        3 => true,
        4 => true,
        5 => true,
        6 => true,
        _ => false
    };
}
