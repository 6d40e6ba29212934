using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovex.AppContext;
using Pelrovex.DataContracts.Data;
using Pelrovex.Models;
using Pelrovex.Models.TreeViewItemDb;
using Pelrovex.Options;

namespace Pelrovex.Utils;

/// <summary>
/// Расширяющий AccountDatabaseListDto метод
/// </summary>
public static class AccountDatabaseListDtoExt
{
    /// <summary>
    /// Преобразовать список свойств информационных баз <see cref="AccountDatabasePropertiesDTO"/> в элементы дерева
    /// </summary>
    /// <param name="databasesList"></param>
    /// <param name="typeOfTreeViewItemDb"></param>
    /// <param name="settings"></param>
    /// <param name="styles"></param>
    /// <returns></returns>
    public static IEnumerable<ITreeViewItemDb> ToTreeViewItemDbList(this List<AccountDatabasePropertiesDTO> databasesList,
        Type typeOfTreeViewItemDb, GlobalSettings settings,
        Styles styles)
    {
        // Each item is upcast to the interface so that both list types share a single conversion
        // path.
        return (databasesList ?? new()).Cast<IAccountDatabasePropertiesDTO>().ToList().ToTreeViewItemDbList(typeOfTreeViewItemDb,
            settings, styles);
    }

    /// <summary>
    /// Преобразовать список свойств информационных баз <see cref="IAccountDatabasePropertiesDTO"/> в элементы дерева
    /// </summary>
    /// <param name="databasesList"></param>
    /// <param name="typeOfTreeViewItemDb"></param>
    /// <param name="settings"></param>
    /// <param name="styles"></param>
    /// <returns></returns>
    public static IEnumerable<ITreeViewItemDb> ToTreeViewItemDbList(this List<IAccountDatabasePropertiesDTO> databasesList,
        Type typeOfTreeViewItemDb, GlobalSettings settings,
        Styles styles)
    {
        var accountDatabasesListTree = new List<ITreeViewItemDb>();
        // A null source gives an empty list rather than null, so callers can enumerate the result
        // directly.
        if (databasesList == null)
        {
            return accountDatabasesListTree;
        }

        // Any type other than LocalTreeViewItemDb produces remote items, which also depend on the
        // current impersonation data.
        accountDatabasesListTree.AddRange(databasesList.Select(accountDatabasePropertiesDto =>
            typeOfTreeViewItemDb == typeof(LocalTreeViewItemDb)
                ? accountDatabasePropertiesDto.CreateLocalTreeViewItemDb()
                : accountDatabasePropertiesDto.CreateRemoteTreeViewItemDb(settings,
                    CurrentContext.Application.ImpersonationData, styles)));
        return accountDatabasesListTree;
    }
}
