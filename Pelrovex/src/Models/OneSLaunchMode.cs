using System.ComponentModel;

namespace Pelrovex.Models
{
    /// <summary>
    /// Типы запуска 1С
    /// </summary>
    public enum OneSLaunchMode
    {
        /// <summary>
        /// Запуск 1С в режиме предприятия
        /// </summary>
        [Description("ENTERPRISE")]
        Enterprise,

        /// <summary>
        /// Запуск 1С в режиме конфигуратора
        /// </summary>
        [Description("DESIGNER")]
        Designer
    }
}
