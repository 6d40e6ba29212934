using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Посылаем, когда клиент закрыт
/// </summary>
[XmlRoot(ElementName = "Request")]
[DataContract(Name = "Request")]
public class CloudTerminalServerPostRequestCloseDTO
{
    /// <summary>
    /// Терминальный сервер id
    /// </summary>
    [XmlElement(ElementName = "TerminalServerID")]
    [DataMember(Name = "TerminalServerID")]
    public Guid TerminalServerID { get; set; }
    /// <summary>
    /// Сессия клиента id 
    /// </summary>
    [XmlElement(ElementName = "UserRdpSessionID")]
    [DataMember(Name = "UserRdpSessionID")]
    public int UserRdpSessionID { get; set; }
    /// <summary>
    /// Session id zero counts as valid; only negative ids and an empty server id are rejected.
    /// </summary>
    public bool IsValid => TerminalServerID != Guid.Empty && UserRdpSessionID >= 0;
}
