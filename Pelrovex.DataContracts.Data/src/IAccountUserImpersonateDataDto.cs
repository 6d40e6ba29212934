namespace Pelrovex.DataContracts.Data;
/// <summary>
/// Данные пользователя облака, его аккаунта, ролей и сегмента.
/// </summary>
public interface IAccountUserImpersonateDataDto
{
    AccountUserCommonDataDto? AccountUserProperties { get; set; }
    AccountCommonDataDto? AccountProperties { get; set; }
    CloudServicesSegmentDTO? SegmentData { get; set; }
    AccountUserRolesListDto? AccountUserRolesList { get; set; }
}
