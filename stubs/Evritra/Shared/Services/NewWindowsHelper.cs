// Stand-in for the vendor's Windows version check: Windows 11 or later (build 22000 and up), from
// the build number Windows keeps in HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\CurrentBuildNumber.
using Evritra.WelcomeApp.Shared.Services.SSO;

namespace Evritra.WelcomeApp.Shared.Services
{
    public static class NewWindowsHelper
    {
        /// <summary>False when the build number is missing or unreadable.</summary>
        public static bool IsNewWindows
        {
            get
            {
                string build = Registry.HKLM.GetStr(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber");
                int number;
                return int.TryParse(build, out number) && number >= 22000;
            }
        }
    }
}
