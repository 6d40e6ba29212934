namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Список информационных баз.
/// </summary>
public interface IAccountDatabaseListDTO
{
    List<AccountDatabasePropertiesDTO> AccountDatabaseList { get; set; }
}
