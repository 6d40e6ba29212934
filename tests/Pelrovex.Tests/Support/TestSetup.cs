using System.Runtime.CompilerServices;
using Jalrorex.Logger;
using Jalrorex.Logger.Serilog;
using Microsoft.Extensions.DependencyInjection;

namespace Pelrovex.Tests.Support;

internal static class TestSetup
{
    /// <summary>
    /// The program's classes take their logger when first used, as the program does after start-up.
    /// </summary>
    [ModuleInitializer]
    internal static void InitLogger() =>
        Logger42.Init(new ServiceCollection().AddSingleton<ILogger42, SerilogLogger42>().BuildServiceProvider());
}
