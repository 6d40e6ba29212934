using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Посчитанные балансы
/// </summary>
[XmlRoot(ElementName = "Result")]
[DataContract(Name = "Result")]
public class AccountBalanceDto
{
    /// <summary>
    /// Баланс аккаунта (с учетом всех баз).
    /// </summary>
    [XmlElement(ElementName = "AccountBalance")]
    [DataMember(Name = "AccountBalance")]
    public decimal AccountBalance { get; set; }
}
