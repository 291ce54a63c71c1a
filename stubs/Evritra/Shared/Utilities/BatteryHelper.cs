// Stand-in for the vendor's battery check: whether the machine has a battery, from the power
// status Windows reports (on platforms where that is not implemented, the power supplies the
// system lists under /sys/class/power_supply).
using System;
using System.IO;
using System.Windows.Forms;

namespace Evritra.WelcomeApp.Shared.Utilities
{
    public static class BatteryHelper
    {
        public static bool IsSupportBattery()
        {
            try
            {
                BatteryChargeStatus status = SystemInformation.PowerStatus.BatteryChargeStatus;
                return (status & BatteryChargeStatus.NoSystemBattery) == 0 && status != BatteryChargeStatus.Unknown;
            }
            catch (Exception)
            {
                return HasListedBattery();
            }
        }

        private static bool HasListedBattery()
        {
            try
            {
                const string supplies = "/sys/class/power_supply";
                if (!Directory.Exists(supplies))
                {
                    return false;
                }
                foreach (var supply in Directory.GetDirectories(supplies))
                {
                    string type = Path.Combine(supply, "type");
                    if (File.Exists(type) && File.ReadAllText(type).Trim() == "Battery")
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
