// Stand-in for the vendor's shell automation service: real shortcut files (Internet shortcuts,
// ".url" text files) on the Desktop and in the Start-menu Programs folder, and process start.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.WelcomeApp.Shared.Utilities
{
    public static class ShellAutomation
    {
        /// <summary>Creates the Start-menu shortcut to workingDir\exeFileName unless one exists.</summary>
        public static bool CheckAndCreateShortcut(string workingDir, string exeFileName, string appName)
        {
            string shortcut = GetStartMenuFullName(appName);
            if (File.Exists(shortcut) || File.Exists(Path.ChangeExtension(shortcut, ".lnk")))
            {
                return true;
            }
            string target = Path.Combine(workingDir ?? string.Empty, exeFileName ?? string.Empty);
            return WriteUrlFile(shortcut, new Uri(Path.GetFullPath(target)).AbsoluteUri, target);
        }

        /// <summary>Removes the Start-menu shortcut of appName (.url, or a .lnk made by an installer).</summary>
        public static bool RemoveShortcut(string appName)
        {
            bool removed = false;
            string shortcut = GetStartMenuFullName(appName);
            foreach (var file in new[] { shortcut, Path.ChangeExtension(shortcut, ".lnk") })
            {
                try
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                        removed = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(Logger.LogSeverity.Error, "RemoveShortcut: cannot delete {0}: {1}", file, ex.Message);
                }
            }
            return removed;
        }

        /// <summary>
        /// Writes name.url on the Desktop pointing at url. With resourcePath, the icon is first
        /// copied into that folder and the shortcut uses the copy.
        /// </summary>
        public static bool CreateUrlShortcutToDesktop(string name, string url, string iconPath, string resourcePath = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            string icon = LocalPath(iconPath);
            if (!string.IsNullOrEmpty(resourcePath) && File.Exists(icon))
            {
                try
                {
                    string folder = LocalPath(resourcePath);
                    Directory.CreateDirectory(folder);
                    string copy = Path.Combine(folder, Path.GetFileName(icon));
                    File.Copy(icon, copy, true);
                    icon = copy;
                }
                catch (Exception ex)
                {
                    Logger.Log(Logger.LogSeverity.Error, "CreateUrlShortcutToDesktop: cannot copy icon {0}: {1}", icon, ex.Message);
                }
            }
            return WriteUrlFile(GetFullName(name), url ?? string.Empty, icon);
        }

        /// <summary>The full path of the Desktop shortcut of appName.</summary>
        public static string GetFullName(string appName)
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            if (string.IsNullOrEmpty(desktop))
            {
                desktop = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Desktop");
            }
            return Path.Combine(desktop, FileName(appName) + ".url");
        }

        public static bool IsShortcutExists(string fullName)
        {
            return File.Exists(fullName);
        }

        /// <summary>
        /// Starts path with args. waitForExit blocks until the process ends; hidden starts it
        /// without a window. False when it cannot be started.
        /// </summary>
        public static bool StartProcess(string path, string args, bool waitForExit, bool hidden)
        {
            try
            {
                var info = new ProcessStartInfo(path, args ?? string.Empty)
                {
                    UseShellExecute = false,
                    CreateNoWindow = hidden,
                    WindowStyle = hidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal,
                    WorkingDirectory = Path.GetDirectoryName(path) ?? string.Empty,
                };
                using (Process process = Process.Start(info))
                {
                    if (waitForExit && process != null)
                    {
                        process.WaitForExit();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "StartProcess: cannot start {0}: {1}", path, ex.Message);
                return false;
            }
        }

        /// <summary>Start-menu Programs folder; where the platform has none, the Windows layout under ApplicationData.</summary>
        private static string GetStartMenuFullName(string appName)
        {
            string programs = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
            if (string.IsNullOrEmpty(programs))
            {
                programs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Microsoft", "Windows", "Start Menu", "Programs");
            }
            return Path.Combine(programs, FileName(appName) + ".url");
        }

        private static bool WriteUrlFile(string file, string url, string iconFile)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                var text = new StringBuilder();
                text.Append("[InternetShortcut]\r\n");
                text.Append("URL=").Append(url).Append("\r\n");
                if (!string.IsNullOrEmpty(iconFile))
                {
                    text.Append("IconFile=").Append(iconFile).Append("\r\n");
                    text.Append("IconIndex=0\r\n");
                }
                File.WriteAllText(file, text.ToString());
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Cannot write shortcut {0}: {1}", file, ex.Message);
                return false;
            }
        }

        /// <summary>The app builds paths with '\'; on other platforms they are read with the local separator.</summary>
        private static string LocalPath(string path)
        {
            if (string.IsNullOrEmpty(path) || Path.DirectorySeparatorChar == '\\')
            {
                return path;
            }
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>A shortcut name with the characters a file name cannot hold replaced by '_'.</summary>
        private static string FileName(string name)
        {
            var text = new StringBuilder(name ?? string.Empty);
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                text.Replace(c, '_');
            }
            return text.ToString();
        }
    }
}
