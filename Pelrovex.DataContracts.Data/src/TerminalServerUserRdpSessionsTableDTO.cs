using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
/// <summary>
/// RDP-сессии пользователей аккаунта на терминальных серверах.
/// </summary>
[XmlRoot(ElementName = "Result")]
[DataContract(Name = "Result")]
public class TerminalServerUserRdpSessionsTableDTO
{
    [XmlElement(ElementName = "TerminalServerUserRdpSessionsTable")]
    [DataMember(Name = "TerminalServerUserRdpSessionsTable")]
    public UserRdpSessionsTableDTO TerminalServerUserRdpSessionsTable { get; set; } = new();
}

/// <summary>
/// Таблица сессий; каждая сессия - повторяющийся элемент "Row".
/// </summary>
public class UserRdpSessionsTableDTO
{
    [XmlElement(ElementName = "Row")]
    [DataMember(Name = "Row")]
    public List<UserRdpSessionsDTO> Rows { get; set; } = new();
}
