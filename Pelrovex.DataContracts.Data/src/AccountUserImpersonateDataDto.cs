/*
 * Bundles the data returned for acting as an account user: user and account details, the computed
 * balance, segment platform versions, the user's roles and the account databases. Each part is a
 * nested DTO that is null when absent. AccountUserRolesListDto wraps the roles so they serialize
 * as repeated Item elements.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Pelrovex.Common.Enums;

namespace Pelrovex.DataContracts.Data;

[XmlRoot(ElementName = "Result")]
[DataContract(Name = "Result")]
public class AccountUserImpersonateDataDto :
    IAccountUserImpersonateDataDto
{
    [XmlElement(ElementName = "AccountUserProperties")]
    [DataMember(Name = "AccountUserProperties")]
    public AccountUserCommonDataDto? AccountUserProperties { get; set; }

    [XmlElement(ElementName = "AccountProperties")]
    [DataMember(Name = "AccountProperties")]
    public AccountCommonDataDto? AccountProperties { get; set; }

    [XmlElement(ElementName = "AccountDatabasesBalance")]
    [DataMember(Name = "AccountDatabasesBalance")]
    public AccountBalanceDto? AccountDatabasesBalance { get; set; }

    [XmlElement(ElementName = "SegmentData")]
    [DataMember(Name = "SegmentData")]
    public CloudServicesSegmentDTO? SegmentData { get; set; }

    [XmlElement(ElementName = "AccountUserRolesList")]
    [DataMember(Name = "AccountUserRolesList")]
    public AccountUserRolesListDto? AccountUserRolesList { get; set; }

    [XmlElement(ElementName = "AccountDatabaseList")]
    [DataMember(Name = "AccountDatabaseList")]
    public AccountDatabaseListDTO? AccountDatabaseList { get; set; }
}

[XmlRoot(ElementName = "Result")]
[DataContract(Name = "Result")]
public class AccountUserRolesListDto
{
    /// <summary>
    /// XmlElement on a List makes XmlSerializer write each AccountUserGroup as a flat Item element.
    /// When Items is null, no Item elements are written.
    /// </summary>
    [XmlElement(ElementName = "Item")]
    [DataMember(Name = "Item")]
    public List<AccountUserGroup>? Items { get; set; }
}
