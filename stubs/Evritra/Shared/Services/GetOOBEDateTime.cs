// Stand-in for the vendor's OOBE clock: the time since Windows was set up, from the install time
// (seconds since 1970, UTC) Windows keeps in HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\InstallDate.
using System;
using Evritra.WelcomeApp.Shared.Services.SSO;

namespace Evritra.WelcomeApp.Shared.Services
{
    public static class GetOOBEDateTime
    {
        /// <summary>The elapsed time as d.hh:mm:ss; "" when the install date is missing or unreadable.</summary>
        public static string GetTimeSinceOOBE()
        {
            object value = Registry.HKLM.Get(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "InstallDate");
            long seconds;
            if (value == null || !long.TryParse(value.ToString(), out seconds) || seconds <= 0)
            {
                return string.Empty;
            }
            DateTime installed = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
            TimeSpan elapsed = DateTime.UtcNow - installed;
            if (elapsed < TimeSpan.Zero)
            {
                elapsed = TimeSpan.Zero;
            }
            return TimeSpan.FromSeconds(Math.Floor(elapsed.TotalSeconds)).ToString("c");
        }
    }
}
