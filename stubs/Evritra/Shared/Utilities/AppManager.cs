// Stand-in for the vendor's app/machine facts: the user's region, the BIOS manufacturer, installed
// apps from the Windows Uninstall keys, running apps from the process list, the battery-gauge
// package, and starting the migration assistant.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Evritra.WelcomeApp.Shared.Services;
using Evritra.WelcomeApp.Shared.Services.SSO;

namespace Evritra.WelcomeApp.Shared.Utilities
{
    public static class AppManager
    {
        private const string MigrationAssistantName = "Evritra Migration Assistant";
        private const string AmazonMusicName = "Amazon Music";

        /// <summary>
        /// The user's two-letter region: the one Windows keeps in HKCU\Control Panel\International\Geo
        /// (Name), else the region of the current culture.
        /// </summary>
        public static string CurrentRegion
        {
            get
            {
                string name = Registry.HCUR.GetStr(@"Control Panel\International\Geo", "Name");
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
                try
                {
                    // The invariant culture's region ("IV") is no region.
                    string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                    return region == "IV" ? string.Empty : region;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>True when the BIOS manufacturer (HKLM\HARDWARE\DESCRIPTION\System\BIOS, SystemManufacturer) is Evritra.</summary>
        public static bool CheckIsEvritraMachine()
        {
            string manufacturer = Registry.HKLM.GetStr(MachineInformationManager.BiosKey, "SystemManufacturer");
            return manufacturer != null && manufacturer.IndexOf("Evritra", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>The warranty checkbox is offered on an Evritra machine whose serial number is known.</summary>
        public static bool GetShowOrHideWarrantyCheckbox()
        {
            return CheckIsEvritraMachine() && !string.IsNullOrEmpty(MachineInformationManager.GetSerialNumber());
        }

        /// <summary>True when the battery-gauge package's ShowBatteryGauge.lnk exists (the folder follows the OS bitness).</summary>
        public static bool CheckIfIntalledBG()
        {
            string folder = Environment.ExpandEnvironmentVariables(Environment.Is64BitOperatingSystem
                ? Constants.EvritraBatteryGaugePackagePath64
                : Constants.EvritraBatteryGaugePackagePath32);
            return File.Exists(folder + "ShowBatteryGauge.lnk");
        }

        /// <summary>The Amazon Music program (InstallLocation of its Uninstall entry); "" when not installed.</summary>
        public static string GetAmazonMusicLaunchPath()
        {
            return GetProgramPath(AmazonMusicName) ?? string.Empty;
        }

        /// <summary>True when an Uninstall entry (HKLM or HKCU, 64- or 32-bit view) has this DisplayName.</summary>
        public static bool IsAppInstalled(string displayName)
        {
            return RegistryFacts.FindUninstallValue(displayName, "DisplayName", true, true) != null;
        }

        /// <summary>True when a running process has this name (ignoring case and spaces).</summary>
        public static bool IsAppRunning(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                return false;
            }
            string wanted = displayName.Replace(" ", string.Empty);
            foreach (var process in Process.GetProcesses())
            {
                try
                {
                    if (string.Equals(process.ProcessName.Replace(" ", string.Empty), wanted, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    process.Dispose();
                }
            }
            return false;
        }

        /// <summary>Starts the installed Evritra Migration Assistant (found through its Uninstall entry).</summary>
        public static void LaunchDataMigration()
        {
            string program = GetProgramPath(MigrationAssistantName);
            if (string.IsNullOrEmpty(program))
            {
                Evritra.Modern.Utilities.Services.Logging.Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error,
                    "LaunchDataMigration: {0} is not installed.", MigrationAssistantName);
                return;
            }
            ShellAutomation.StartProcess(program, string.Empty, false, false);
        }

        /// <summary>"/region/language/" for the warranty site, e.g. "/us/en/".</summary>
        public static string GetWarrantyCountryLangCode()
        {
            string region = CurrentRegion.ToLowerInvariant();
            string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
            // Without a region or language (invariant culture: "iv"), the app's own defaults, us/en.
            if (region.Length != 2)
            {
                region = "us";
            }
            if (language.Length != 2 || language == "iv")
            {
                language = "en";
            }
            return "/" + region + "/" + language + "/";
        }

        /// <summary>
        /// The program of an installed app: InstallLocation\displayName.exe, else its DisplayIcon when
        /// that names an .exe; null when the app is not installed.
        /// </summary>
        private static string GetProgramPath(string displayName)
        {
            string location = RegistryFacts.FindUninstallValue(displayName, "InstallLocation", true, true);
            if (!string.IsNullOrEmpty(location))
            {
                return Path.Combine(location.Trim().Trim('"'), displayName + ".exe");
            }
            string icon = RegistryFacts.FindUninstallValue(displayName, "DisplayIcon", true, true);
            if (!string.IsNullOrEmpty(icon))
            {
                // DisplayIcon may carry an icon index: "C:\Program Files\App\App.exe,0".
                int comma = icon.LastIndexOf(',');
                if (comma > 0 && icon.IndexOf('\\', comma) < 0 && icon.IndexOf('/', comma) < 0)
                {
                    icon = icon.Substring(0, comma);
                }
                icon = icon.Trim().Trim('"');
                if (icon.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    return icon;
                }
            }
            return null;
        }
    }
}
