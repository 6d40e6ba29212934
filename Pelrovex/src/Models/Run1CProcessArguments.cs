using Pelrovex.Common.Enums;
using static Pelrovex.DatabaseLauncher.Launch1CParamsFactory;
using System;

namespace Pelrovex.Models;

/// <summary>
/// Holds what is needed to start one information base: platform version, launch type, target base,
/// link action and prepared launch parameters.
/// </summary>
public sealed class Run1CProcessArguments
{
    /// <summary>
    /// Версия платформы
    /// </summary>
    public string PlatformVersion1C { get; set; }

    /// <summary>
    /// Тип запуска информационной базы
    /// </summary>
    public LaunchType LaunchType { get; set; }

    /// <summary>
    /// ID информационной базы.
    /// </summary>
    public Guid AccountDatabaseId { get; set; }

    /// <summary>
    /// Тип ссылки перехода.
    /// </summary>
    public LinkActionType Action { get; set; }

    /// <summary>
    /// Параметры запуска.
    /// </summary>
    public Params ProcessArguments { get; set; }
}
