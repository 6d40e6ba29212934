using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Представляет объект "Данные учетной записи пользователя аккаунта" (account user).
/// </summary>
[XmlRoot(ElementName = "Result")]
[DataContract(Name = "Result")]
public class AccountUserCommonDataDto
{
    /// <summary>
    /// Идентификатор.
    /// </summary>
    [XmlElement(ElementName = "ID")]
    [DataMember(Name = "ID")]
    public Guid Id { get; set; }

    /// <summary>
    /// Идентификатор аккаунта.
    /// </summary>
    [XmlElement(ElementName = "AccountID")]
    [DataMember(Name = "AccountID")]
    public Guid AccountId { get; set; }

    /// <summary>
    /// Имя для входа на сайт.
    /// </summary>
    [XmlElement(ElementName = "Login")]
    [DataMember(Name = "Login")]
    public string? Login { get; set; }

    /// <summary>
    /// E-mail.
    /// </summary>
    [XmlElement(ElementName = "Email")]
    [DataMember(Name = "Email")]
    public string? Email { get; set; }

    /// <summary>
    /// Полный номер телефона.
    /// </summary>
    [XmlElement(ElementName = "FullPhoneNumber")]
    [DataMember(Name = "FullPhoneNumber")]
    public string? FullPhoneNumber { get; set; }

    /// <summary>
    /// Имя.
    /// </summary>
    [XmlElement(ElementName = "FirstName")]
    [DataMember(Name = "FirstName")]
    public string? FirstName { get; set; }

    /// <summary>
    /// Фамилия.
    /// </summary>
    [XmlElement(ElementName = "LastName")]
    [DataMember(Name = "LastName")]
    public string? LastName { get; set; }

    /// <summary>
    /// Отчество.
    /// </summary>
    [XmlElement(ElementName = "MiddleName")]
    [DataMember(Name = "MiddleName")]
    public string? MiddleName { get; set; }

    /// <summary>
    /// Идентификатор корпоративной учётной записи пользователя.
    /// </summary>
    [XmlElement(ElementName = "CorpUserID")]
    [DataMember(Name = "CorpUserID")]
    public Guid? CorpUserId { get; set; }

    /// <summary>
    /// Статус синхронизации корпоративной учётной записи пользователя.
    /// </summary>
    [XmlElement(ElementName = "CorpUserSyncStatus")]
    [DataMember(Name = "CorpUserSyncStatus")]
    public string? CorpUserSyncStatus { get; set; }

    /// <summary>
    /// Пометка на удаление.
    /// </summary>
    [XmlElement(ElementName = "Removed")]
    [DataMember(Name = "Removed")]
    public bool Removed { get; set; }

    /// <summary>
    /// Дата создания пользователя
    /// </summary>
    [XmlElement(ElementName = "CreationDate")]
    [DataMember(Name = "CreationDate")]
    public DateTime? CreationDate { get; set; }
}
