// Stand-in for the vendor's app metrics manager: the metrics opt-in (and its visibility) kept in
// the registry, app open/close/uninstall events recorded through MetricsFactory, the default
// privacy choice from Windows' diagnostic-data setting and the companion (Vantage) version from
// the Uninstall keys.
using System.Collections.Generic;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Evritra.WelcomeApp.Shared.Services.SSO;

namespace Evritra.WelcomeApp.Shared.Utilities
{
    public static class AppMetricsManager
    {
        private const string OptInValue = "MetricsOptIn";
        private const string OptInVisibilityValue = "MetricsOptInVisibility";
        private const string TelemetryPolicyKey = @"SOFTWARE\Policies\Microsoft\Windows\DataCollection";
        private const string TelemetryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\DataCollection";
        private const string CompanionName = "Evritra Vantage";

        /// <summary>Reads the saved opt-in and turns MetricsFactory on or off to match.</summary>
        public static void InitMetricsOptinStatus()
        {
            MetricsFactory.GetInstance().SetMetricsEnabled(GetMetricsOptinStatus());
        }

        public static void SaveMetricsOptinStatus(bool optIn)
        {
            RegistryFacts.SetBool(Registry.HCUR, RegistryFacts.AppKey, OptInValue, optIn);
        }

        /// <summary>The user's saved choice; false until the user opts in.</summary>
        public static bool GetMetricsOptinStatus()
        {
            return RegistryFacts.GetBool(Registry.HCUR, RegistryFacts.AppKey, OptInValue) ?? false;
        }

        /// <summary>Whether the opt-in is offered: the user's key, else the machine's key, else shown.</summary>
        public static bool GetMetricsOptinVisibility()
        {
            return RegistryFacts.GetBool(Registry.HCUR, RegistryFacts.AppKey, OptInVisibilityValue)
                ?? RegistryFacts.GetBool(Registry.HKLM, RegistryFacts.AppKey, OptInVisibilityValue)
                ?? true;
        }

        /// <summary>
        /// True when Windows' diagnostic data level (AllowTelemetry: the group policy value if set,
        /// else the one Windows saves from the privacy settings) is 3, optional/full.
        /// </summary>
        public static bool IsDefaultPrivacyEnabled()
        {
            object level = Registry.HKLM.Get(TelemetryPolicyKey, "AllowTelemetry")
                ?? Registry.HKLM.Get(TelemetryKey, "AllowTelemetry");
            int number;
            return level != null && int.TryParse(level.ToString(), out number) && number >= 3;
        }

        /// <summary>DisplayVersion of the installed Vantage ("Evritra Vantage..." entry); "" when absent.</summary>
        public static string GetCompanionVersion()
        {
            return RegistryFacts.FindUninstallValue(CompanionName, "DisplayVersion", true, true, true) ?? string.Empty;
        }

        public static void PostOpenActionMetrics(string[] args)
        {
            MetricsFactory.GetInstance().Post("AppOpen", new Dictionary<string, object>
            {
                { "args", args ?? new string[0] }
            });
        }

        public static void PostCloseActionMetrics()
        {
            MetricsFactory.GetInstance().Post("AppClose", new Dictionary<string, object>());
        }

        public static void PostUninstallMetrics()
        {
            MetricsFactory.GetInstance().Post("AppUninstall", new Dictionary<string, object>());
        }
    }
}
