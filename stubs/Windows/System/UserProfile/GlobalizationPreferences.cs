// Stand-in for WinRT Windows.System.UserProfile.GlobalizationPreferences: the home region is the
// current region of this process (RegionInfo.CurrentRegion).
using System.Globalization;

namespace Windows.System.UserProfile
{
    public static class GlobalizationPreferences
    {
        /// <summary>
        /// Two-letter region code, e.g. "US".
        /// </summary>
        public static string HomeGeographicRegion
        {
            get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
        }
    }
}
