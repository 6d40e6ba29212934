using System;
using Pelrovex.AppContext;

namespace Pelrovex
{
    public static class Program
    {
        /// <summary>
        /// Точка входа: создаёт приложение через контекст и запускает его
        /// </summary>
        [STAThread]
        public static int Main() => CurrentContext.CreateApp<App>().Run();
    }
}
