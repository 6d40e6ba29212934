namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Данные пользователя облака в аккаунте.
/// </summary>
public interface IAccountUserPropertiesDTO
{
}
