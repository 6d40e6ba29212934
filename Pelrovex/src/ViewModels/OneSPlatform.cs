/*
 * Holds one platform installation chosen by folder, as a path and a product version, both raising
 * change notifications. The browse command opens a folder picker that starts at the current path
 * or Program Files and searches the chosen folder's "bin" subfolder for executables matching the
 * pattern. The folder is accepted only if at least one match is found and all matches report the
 * same ProductVersion; otherwise an error box is shown and both properties stay unchanged.
 */
using Pelrovex.AppContext;
using Pelrovex.Properties;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Pelrovex.ViewModels
{
    public class OneSPlatform : BindableBase
    {
        private string _pathToPlatform;
        private string _versionString;

        private const string Message = "Исполняемый файл не найден в выбранной папке";

        /// <summary>
        /// Matches "1Cv8.exe" or "1Cv8c.exe" in any case; IsMatch searches the full path without
        /// anchors, so any path containing such a name matches.
        /// </summary>
        private readonly Regex _constOneSExeName = new Regex("1Cv8[c]?\\.exe", RegexOptions.IgnoreCase);

        public OneSPlatform()
        {
            FileBrowseCmd = new DelegateCommand(FileBrowseAction);
        }

        public string PathToPlatform
        {
            get => _pathToPlatform;
            set
            {
                _pathToPlatform = value;
                RaisePropertyChanged(nameof(PathToPlatform));
            }
        }

        public string VersionString
        {
            get => _versionString;
            set
            {
                _versionString = value;
                RaisePropertyChanged(nameof(VersionString));
            }
        }

        public DelegateCommand FileBrowseCmd { get; }

        public override string ToString()
        {
            // Gives the path where the object is shown as text; null until a folder has been
            // accepted.
            return _pathToPlatform;
        }

        private void FileBrowseAction()
        {
            using var fileDialog = new FolderBrowserDialog();

            var defaultExePath = string.IsNullOrEmpty(PathToPlatform)
                ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
                : PathToPlatform;

            fileDialog.SelectedPath = defaultExePath;

            if (fileDialog.ShowDialog() != DialogResult.OK)
                return;

            var binDir = Path.Combine(fileDialog.SelectedPath, "bin");
            var executables = new List<string>();

            if (Directory.Exists(binDir))
            {
                // The selected folder, not its bin subfolder, becomes the stored path.
                defaultExePath = fileDialog.SelectedPath;
                executables = Directory
                    .GetFiles(binDir, "*.exe")
                    .Where(x => _constOneSExeName.IsMatch(x)).ToList();
            }

            // Covers both a missing bin folder and a bin folder with no matching executable.
            if (!executables.Any())
            {
                MessageBox.Show(Message, CurrentContext.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            var versions = executables
                .Select(executable => FileVersionInfo.GetVersionInfo(executable).ProductVersion)
                .ToList();

            // With versions "8.3.1" and "8.3.2" the error lists both files and both versions; with
            // two equal versions the folder is accepted.
            if (versions.Count > 1)
            {
                var checkVersion = versions.First();

                if (versions.Any(x => x != checkVersion))
                {
                    MessageBox.Show(
                        string.Format(
                            Resources
                                .OneSPlatform_FileBrowseAction_Found_several_1C_executables__0__with_different_versions__1_,
                            string.Join(", ", executables), string.Join(", ", versions)),
                        CurrentContext.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }
            }

            PathToPlatform = defaultExePath;
            // The first version stands for all of them, since the check above rejected any
            // mismatch.
            VersionString = versions.First();
        }
    }
}
