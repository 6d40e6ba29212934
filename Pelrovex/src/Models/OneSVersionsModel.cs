using Pelrovex.Common.Enums;
using Pelrovex.Common.Extensions;

namespace Pelrovex.Models
{
    /// <summary>
    /// Версия платформы 1С сегмента облака, доступная для запуска базы
    /// </summary>
    public class OneSVersionsModel
    {
        public PlatformType PlatformType { get; set; }

        public DistributionType DistributionType { get; set; }

        /// <summary>
        /// Номер версии платформы
        /// </summary>
        public string Version { get; set; }

        public override string ToString() => $"{PlatformType.GetDisplayName()} {DistributionType} ({Version})";
    }
}
