// Stand-in for the vendor's registry wrapper: HKLM/HCUR hive objects (and their X64/X86 views)
// reading and writing values through Microsoft.Win32.RegistryKey.
using System;
using Microsoft.Win32;

namespace Evritra.WelcomeApp.Shared.Services.SSO
{
    public static class Registry
    {
        public static readonly RegistryInterface HKLM = new RegistryInterface(RegistryHive.LocalMachine, RegistryView.Default);
        public static readonly RegistryInterface HCUR = new RegistryInterface(RegistryHive.CurrentUser, RegistryView.Default);
    }

    /// <summary>
    /// One registry hive seen through one view. Get gives null and Set/Delete give false when the
    /// key or value cannot be reached.
    /// </summary>
    public class RegistryInterface
    {
        private readonly RegistryHive hive;
        private readonly RegistryView view;

        internal RegistryInterface(RegistryHive hive, RegistryView view)
        {
            this.hive = hive;
            this.view = view;
        }

        public RegistryInterface X64
        {
            get { return new RegistryInterface(hive, RegistryView.Registry64); }
        }

        public RegistryInterface X86
        {
            get { return new RegistryInterface(hive, RegistryView.Registry32); }
        }

        public object Get(string path, string valueName)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey key = baseKey.OpenSubKey(path))
                {
                    return key?.GetValue(valueName);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string GetStr(string path, string valueName)
        {
            return Get(path, valueName)?.ToString();
        }

        public bool Set(string path, string valueName, object value, RegistryValueKind kind = RegistryValueKind.String)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey key = baseKey.CreateSubKey(path))
                {
                    if (key == null)
                    {
                        return false;
                    }
                    key.SetValue(valueName, value, kind);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Delete(string path, string valueName)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey key = baseKey.OpenSubKey(path, true))
                {
                    // A value that is already absent counts as deleted.
                    key?.DeleteValue(valueName, false);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The names of the subkeys under path (empty when the key is missing).</summary>
        internal string[] GetSubKeyNames(string path)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey key = baseKey.OpenSubKey(path))
                {
                    return key?.GetSubKeyNames() ?? new string[0];
                }
            }
            catch (Exception)
            {
                return new string[0];
            }
        }
    }
}
