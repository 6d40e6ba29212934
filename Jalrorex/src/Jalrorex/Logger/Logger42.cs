/*
 * Caches an ILogger42 resolved by Init in a static field; GetLogger returns null until Init runs.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Jalrorex.Logger
{
    public static class Logger42
    {
        private static ILogger42? _logger;

        public static void Init(IServiceProvider serviceProvider) => _logger = serviceProvider.GetRequiredService<ILogger42>();

        public static ILogger42 GetLogger()
            => _logger;
    }
}
