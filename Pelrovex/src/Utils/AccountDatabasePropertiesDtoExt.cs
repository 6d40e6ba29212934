using System;
using System.Collections.Generic;
using System.Windows.Media;
using Pelrovex.AppContext;
using Pelrovex.Common.Enums;
using Pelrovex.DataContracts.Data;
using Pelrovex.Models;
using Pelrovex.Models.TreeViewItemDb;
using Pelrovex.Options;
using Pelrovex.Properties;

namespace Pelrovex.Utils;

/// <summary>
///  Класс расширяющих методов для <see cref="IAccountDatabasePropertiesDTO"/> из DataContracts.Data
/// </summary>
public static class AccountDatabasePropertiesDtoExt
{
    #region Fields

    private const string PlatformTypeV83  = "8.3";
    private const string DistributionTypeStable = "Stable";

    /// <summary>
    /// Every state in this set is shown with the same "in tomb" label and color.
    /// </summary>
    private static readonly HashSet<DatabaseState> TombLabelsSet = new()
    {
            DatabaseState.CannotBeDeleted,
            DatabaseState.TransferArchiveToTomb,
            DatabaseState.AutomaticDeleteError,
            DatabaseState.TransferArchiveToTombError,
            DatabaseState.DeletedFromExternalFormError,
    };

    #endregion

    #region Public methods

    /// <summary>
    /// Получить тип используемой платформы
    /// </summary>
    /// <param name="acDbProperties"> Свойства информационной базы </param>
    /// <returns> Тип платформы </returns>
    public static PlatformType GetPlatformType(this IAccountDatabasePropertiesDTO acDbProperties) =>
        acDbProperties.ApplicationName.Contains(PlatformTypeV83) ? PlatformType.V83 : PlatformType.V82;

    /// <summary>
    /// Получить тип дистрибутива
    /// </summary>
    /// <param name="acDbPropertiesDto"> Свойства информационной базы </param>
    /// <returns> Тип дистрибутива </returns>
    public static DistributionType GetDistributionType(this IAccountDatabasePropertiesDTO acDbPropertiesDto) =>
        acDbPropertiesDto.DistributionType.Contains(DistributionTypeStable)
            ? DistributionType.Stable
            : DistributionType.Alpha;


    /// <summary>
    /// Получить тип запуска
    /// </summary>
    /// <param name="acDbProperties"> Свойства информационной базы </param>
    /// <returns> ТИп запуска </returns>
    public static LaunchType GetLaunchType(this IAccountDatabasePropertiesDTO acDbProperties) =>
        (LaunchType)acDbProperties.LaunchType;

    /// <summary>
    /// Получить расположение информационной базы
    /// </summary>
    /// <param name="acDbProperties"> Свойства информационной базы </param>
    /// <returns> Расположение информационной базы </returns>
    public static string GetRepresentationPathDb(this IAccountDatabasePropertiesDTO acDbProperties)
    {
        // File databases show their path; server databases show a "Srvr=...;Ref=..." string built
        // from the server and database names.
        return acDbProperties.IsFile ? acDbProperties.FilePath : $"Srvr={acDbProperties.ServerName};Ref={acDbProperties.DbName}";
    }

    /// <summary>
    /// Создать обект типов <see cref="ITreeViewItemDb"/>
    /// </summary>
    /// <param name="acDbProperties"></param>
    /// <param name="settings"></param>
    /// <param name="dataDto"></param>
    /// <param name="styles"></param>
    /// <returns></returns>
    public static ITreeViewItemDb CreateRemoteTreeViewItemDb(
        this IAccountDatabasePropertiesDTO acDbProperties, GlobalSettings settings,
        IAccountUserImpersonateDataDto dataDto, Styles styles)
    {
        // Enterprise app mode uses the cloud-mode item type; every other mode uses the client-mode
        // type.
        var newTreeViewItemDb = settings.AppMode != AppModes.Enterprise
            ? (ITreeViewItemDb)new RemoteClientModeTreeViewItemDb()
            : new RemoteCloudModeTreeViewItemDb();

        newTreeViewItemDb.Caption = acDbProperties.Caption;
        newTreeViewItemDb.ObjectModel = acDbProperties;

        // The two flags are always opposite: a database is either the user's own account's or one
        // shared from another account.
        newTreeViewItemDb.IsCloudDb = acDbProperties.AccountID == dataDto.AccountUserProperties.AccountId;
        newTreeViewItemDb.IsAvailableCloudDb = acDbProperties.AccountID != dataDto.AccountUserProperties.AccountId;
        
        // Unparsable or missing state strings become UnknownState, which passes through to the
        // lock check and the ownership checks.
        if (!Enum.TryParse(acDbProperties.State, out DatabaseState state))
        {
            state = DatabaseState.UnknownState;
        }
        
        
        // Checks run in a fixed priority: tomb, then processing, then locked. The first match sets
        // the label and color and returns, so the account suffix is not added.
        if (TombLabelsSet.Contains(state ))
        {
            newTreeViewItemDb.PublishText = Resources.AccountDatabasePropertiesDtoExt_CreateRemoteTreeViewItemDb_In_tomb;
            newTreeViewItemDb.PublishTextColor =
                (SolidColorBrush)(new BrushConverter().ConvertFromString(styles.DbIsInTomb));
            
            return newTreeViewItemDb;
        }
        
        if (state == DatabaseState.InProcessing)
        {
            newTreeViewItemDb.PublishText = Resources.RemoteDbTreeViewAdapter_Adapt_maintenance_work_is_underway_suffix;
            newTreeViewItemDb.PublishTextColor =
                (SolidColorBrush)(new BrushConverter().ConvertFromString(styles.DbIsInProcessingColor));

            return newTreeViewItemDb;
        }

        if (acDbProperties.IsLock )
        {
            newTreeViewItemDb.PublishText = Resources.RemoteDbTreeViewAdapter_Adapt_db_is_locked_suffix;
            newTreeViewItemDb.PublishTextColor =
                (SolidColorBrush)(new BrushConverter().ConvertFromString(styles.DbIsLockedColor));


            return newTreeViewItemDb;
        }

        // The user's own databases keep the plain caption and get no publish text or color.
        if (acDbProperties.AccountID == dataDto.AccountUserProperties.AccountId) return newTreeViewItemDb;

        // Always true at this point, because the own-account case has already returned, so the
        // else branch never runs.
        if (newTreeViewItemDb.IsAvailableCloudDb)
        {
            // Shared databases show the account caption as their title, with their own caption in
            // brackets after it.
            newTreeViewItemDb.Caption = acDbProperties.AccountCaption;
            newTreeViewItemDb.PublishText = $" ({acDbProperties.Caption})";
        }
        else
        {
            newTreeViewItemDb.PublishText = $" ({acDbProperties.AccountCaption})";
        }

        newTreeViewItemDb.PublishTextColor =
            (SolidColorBrush)(new BrushConverter().ConvertFromString(styles.DefaultPublishTextColor));

        return newTreeViewItemDb;
    }

    /// <summary>
    /// Создать обект типов <see cref="ITreeViewItemDb"/>
    /// </summary>
    /// <param name="acDbProperties"></param>
    /// <returns></returns>
    public static ITreeViewItemDb CreateLocalTreeViewItemDb(this IAccountDatabasePropertiesDTO acDbProperties) =>
    new LocalTreeViewItemDb() 
    {
        Caption = acDbProperties.Caption,
        IsLocalDb = true,
        ObjectModel = acDbProperties
    }; 

    /// <summary>
    /// Сравнение версий инф. баз
    /// </summary>
    /// <param name="acDbProperties"> Свойства информационной базы </param>
    /// <param name="item"> Список установленных версий приложения </param>
    /// <returns> Флаг эквивалентности версии данной базы и выбранной в настройках /></returns>
    public static bool IsEqualVersion(this IAccountDatabasePropertiesDTO acDbProperties, OneSVersionsModel item)
    {
        // Versions count as equal when both the distribution type and the platform type match; the
        // exact version number is not compared.
        return acDbProperties.GetDistributionType() == item.DistributionType &&
               acDbProperties.GetPlatformType() == item.PlatformType;
    }
    #endregion
}
