// Helpers for the stand-ins (not a vendor type): the app's own registry key and the lookups in
// the Windows Uninstall keys that several stand-ins share.
using System;
using Evritra.WelcomeApp.Shared.Services.SSO;

namespace Evritra.WelcomeApp.Shared.Utilities
{
    internal static class RegistryFacts
    {
        /// <summary>The app's key (under HKCU for the user's state, under HKLM for the machine's).</summary>
        internal const string AppKey = @"SOFTWARE\Evritra\EvritraFirstRunExperience";

        internal const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        internal static bool? GetBool(RegistryInterface hive, string path, string valueName)
        {
            object value = hive.Get(path, valueName);
            if (value == null)
            {
                return null;
            }
            try
            {
                return Convert.ToInt32(value) != 0;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static void SetBool(RegistryInterface hive, string path, string valueName, bool value)
        {
            hive.Set(path, valueName, value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
        }

        /// <summary>
        /// Finds the Uninstall entry whose DisplayName is displayName (ignoring case; with
        /// prefix, starting with it) in HKLM and/or HKCU, 64-bit view then 32-bit view, and gives
        /// its value valueName: null when no entry matches, "" when the entry lacks the value.
        /// </summary>
        internal static string FindUninstallValue(string displayName, string valueName, bool machine, bool user, bool prefix = false)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                return null;
            }
            var hives = new System.Collections.Generic.List<RegistryInterface>();
            if (machine)
            {
                hives.Add(Registry.HKLM.X64);
                hives.Add(Registry.HKLM.X86);
            }
            if (user)
            {
                hives.Add(Registry.HCUR.X64);
                hives.Add(Registry.HCUR.X86);
            }
            foreach (var hive in hives)
            {
                foreach (var name in hive.GetSubKeyNames(UninstallKey))
                {
                    string path = UninstallKey + "\\" + name;
                    string entryName = hive.GetStr(path, "DisplayName");
                    if (entryName == null)
                    {
                        continue;
                    }
                    bool match = prefix
                        ? entryName.StartsWith(displayName, StringComparison.OrdinalIgnoreCase)
                        : string.Equals(entryName, displayName, StringComparison.OrdinalIgnoreCase);
                    if (match)
                    {
                        return hive.GetStr(path, valueName) ?? string.Empty;
                    }
                }
            }
            return null;
        }
    }
}
