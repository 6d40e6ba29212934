using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Pelrovex.Utils
{
    /// <summary>
    /// Настройки пользователя, сохраняемые в XML-файле в локальной папке приложения
    /// </summary>
    [XmlRoot("Link42Settings")]
    public class Link42XmlSettings
    {
        private static readonly string DefaultFileName = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PELROVEX", "Link42Settings.xml");

        /// <summary>
        /// Файл настроек
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; } = DefaultFileName;

        /// <summary>
        /// Настройки RDP-подключения
        /// </summary>
        public RdpSettings RdpSettings { get; set; } = new RdpSettings();

        /// <summary>
        /// Платформы 1С, добавленные пользователем вручную
        /// </summary>
        public List<InstalledProduct> ManuallyAddedPlatforms { get; set; } = new List<InstalledProduct>();

        /// <summary>
        /// Читает настройки из файла; без файла - настройки по умолчанию
        /// </summary>
        public static Link42XmlSettings Load(string fileName = null)
        {
            fileName ??= DefaultFileName;
            if (!File.Exists(fileName))
                return new Link42XmlSettings { FileName = fileName, RdpSettings = { ResourceItems = ResourceItem.GetDefaultItems() } };

            using var stream = File.OpenRead(fileName);
            var settings = (Link42XmlSettings)new XmlSerializer(typeof(Link42XmlSettings)).Deserialize(stream);
            settings.FileName = fileName;
            return settings;
        }

        /// <summary>
        /// Записывает настройки в файл
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FileName)!);
            using var stream = File.Create(FileName);
            new XmlSerializer(typeof(Link42XmlSettings)).Serialize(stream, this);
        }
    }

    /// <summary>
    /// Настройки RDP-подключения
    /// </summary>
    public class RdpSettings
    {
        /// <summary>
        /// Локальные ресурсы, которые пользователь подключает к удалённому сеансу
        /// </summary>
        public List<ResourceItem> ResourceItems { get; set; } = new List<ResourceItem>();
    }
}
