using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Представляет объект "Данные аккаунта" (account).
/// </summary>
[DataContract]
public class AccountCommonDataDto
{
    /// <summary>
    /// Наименование.
    /// </summary>
    [XmlElement(ElementName = "AccountCaption")]
    [DataMember(Name = "AccountCaption")]
    public string? AccountCaption { get; set; }

    /// <summary>
    /// Идентификатор учетной записи приглашающего участника партнерки.
    /// </summary>
    [XmlElement(ElementName = "ReferralAccountID")]
    [DataMember(Name = "ReferralAccountID")]
    public Guid? ReferralAccountId { get; set; }

    /// <summary>
    /// Дата регистрации.
    /// </summary>
    [XmlElement(ElementName = "RegistrationDate")]
    [DataMember(Name = "RegistrationDate")]
    public DateTime? RegistrationDate { get; set; }

    /// <summary>
    /// Номер.
    /// </summary>
    [XmlElement(ElementName = "IndexNumber")]
    [DataMember(Name = "IndexNumber")]
    public int IndexNumber { get; set; }

    /// <summary>
    /// Пометка на удаление.
    /// </summary>
    [XmlElement(ElementName = "Removed")]
    [DataMember(Name = "Removed")]
    public bool Removed { get; set; }

    /// <summary>
    /// Описание.
    /// </summary>
    [XmlElement(ElementName = "Description")]
    [DataMember(Name = "Description")]
    public string? Description { get; set; }

    /// <summary>
    /// Валюта.
    /// </summary>
    [XmlElement(ElementName = "Currency")]
    [DataMember(Name = "Currency")]
    public string? Currency { get; set; }

    /// <summary>
    /// ИНН.
    /// </summary>
    [XmlElement(ElementName = "INN")]
    [DataMember(Name = "INN")]
    public string? Inn { get; set; }

    /// <summary>
    /// Идентификатор локали.
    /// </summary>
    [XmlElement(ElementName = "LocaleId")]
    [DataMember(Name = "LocaleId")]
    public Guid? LocaleId { get; set; }
}
