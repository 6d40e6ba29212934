using System.Collections.Generic;

namespace Pelrovex.Utils
{
    /// <summary>
    /// Локальный ресурс, который пользователь может подключить к RDP-сеансу
    /// </summary>
    public class ResourceItem
    {
        /// <summary>
        /// Название ресурса для пользователя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Параметр RDP-файла, включающий ресурс (значение i:1 или i:0)
        /// </summary>
        public string RdpKey { get; set; }

        /// <summary>
        /// Отмечен ли ресурс пользователем
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Строка RDP-файла для этого ресурса
        /// </summary>
        public string ToRdpLine() => $"{RdpKey}:i:{(IsChecked ? 1 : 0)}";

        public static List<ResourceItem> GetDefaultItems() => new List<ResourceItem>
        {
            new ResourceItem { Name = "Принтеры", RdpKey = "redirectprinters", IsChecked = true },
            new ResourceItem { Name = "Буфер обмена", RdpKey = "redirectclipboard", IsChecked = true },
            new ResourceItem { Name = "Локальные диски", RdpKey = "redirectdrives" },
            new ResourceItem { Name = "Смарт-карты", RdpKey = "redirectsmartcards" },
            new ResourceItem { Name = "COM-порты", RdpKey = "redirectcomports" }
        };
    }
}
