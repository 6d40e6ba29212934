/*
 * Scans the Program Files folders for directories matching 1cv8*, then looks in each of their
 * subfolders for bin\1cv8.exe. Every subfolder that has the executable is returned with the
 * product version read from that file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Pelrovex.Utils
{
    /// <summary>
    /// Установленная платформа 1С: папка версии (с подпапкой bin) и её версия
    /// </summary>
    public class InstalledProduct
    {
        public string Path { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Находит платформы 1С, установленные в Program Files (папки 1cv8*\версия\bin\1cv8*.exe)
        /// </summary>
        public static List<InstalledProduct> Find1CPlatforms()
        {
            // In a 32-bit process both special folders can resolve to the same path. Distinct
            // keeps that folder from being scanned twice, and empty or missing paths are dropped
            // first.
            var roots = new[] { Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 }
                .Select(Environment.GetFolderPath)
                .Where(root => !string.IsNullOrEmpty(root) && Directory.Exists(root))
                .Distinct();

            // Version comes from the executable's version resource, not from the folder name.
            // Subfolders without bin\1cv8.exe are skipped.
            return roots
                .SelectMany(root => Directory.GetDirectories(root, "1cv8*"))
                .SelectMany(Directory.GetDirectories)
                .Select(versionDir => (versionDir, exe: System.IO.Path.Combine(versionDir, "bin", "1cv8.exe")))
                .Where(x => File.Exists(x.exe))
                .Select(x => new InstalledProduct { Path = x.versionDir, Version = FileVersionInfo.GetVersionInfo(x.exe).ProductVersion })
                .ToList();
        }
    }
}
