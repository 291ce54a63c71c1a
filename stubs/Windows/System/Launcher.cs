// Stand-in for WinRT Windows.System.Launcher: answers from the package families registered for
// the current user in the registry (AppModel\Repository\Families).
using System;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Windows.System
{
    public enum LaunchQuerySupportType
    {
        Uri = 0,
        UriForResults = 1
    }

    public enum LaunchQuerySupportStatus
    {
        Available = 0,
        AppNotInstalled = 1,
        AppUnavailable = 2,
        NotSupported = 3,
        Unknown = 4
    }

    public static class Launcher
    {
        private const string FamiliesKey =
            @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Families";

        /// <summary>
        /// Available when the package family is registered for the current user, otherwise
        /// AppNotInstalled.
        /// </summary>
        public static Task<LaunchQuerySupportStatus> QueryUriSupportAsync(Uri uri, LaunchQuerySupportType launchQuerySupportType, string packageFamilyName)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            var status = LaunchQuerySupportStatus.AppNotInstalled;
            if (!string.IsNullOrEmpty(packageFamilyName) && packageFamilyName.IndexOf('\\') < 0)
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(FamiliesKey + @"\" + packageFamilyName))
                {
                    if (key != null)
                    {
                        status = LaunchQuerySupportStatus.Available;
                    }
                }
            }
            return Task.FromResult(status);
        }
    }
}
