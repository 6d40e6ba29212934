/*
 * GetDisplayName returns each member's Display name, so V83 reads as 8.3 and V82 as 8.2.
 */
using System.ComponentModel.DataAnnotations;

namespace Pelrovex.Common.Enums
{
    /// <summary>
    /// Версия платформы 1С
    /// </summary>
    public enum PlatformType
    {
        [Display(Name = "8.2")]
        V82,

        [Display(Name = "8.3")]
        V83
    }
}
