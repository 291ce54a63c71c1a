// Stand-in for the vendor's registry settings: the RunOnce entry that runs the app once with
// /uninstall at the next sign-in after an update, and the launch-after-update flag.
using System;
using System.IO;
using Evritra.WelcomeApp.Shared.Services.SSO;

namespace Evritra.WelcomeApp.Shared.Utilities
{
    public static class SettingsInRegistryHelper
    {
        private const string RunOnceKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";
        private const string RunOnceName = "PriroNia";
        // The app's own uninstall argument (PriroNia.Constants.UninstallParam).
        private const string UninstallParam = "/uninstall";
        // The app's own file name (PriroNia.Constants.AppFileName), in the program folder.
        private const string AppFileName = "PriroNia.exe";

        /// <summary>HKCU\...\RunOnce\PriroNia = "<this program>" /uninstall.</summary>
        public static void SetRunOnce()
        {
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppFileName);
            Registry.HCUR.Set(RunOnceKey, RunOnceName, "\"" + program + "\" " + UninstallParam);
        }

        /// <summary>HKCU\SOFTWARE\Evritra\EvritraFirstRunExperience\LaunchAfterUpdated (DWORD 1/0).</summary>
        public static bool LaunchAfterUpdated
        {
            set { RegistryFacts.SetBool(Registry.HCUR, RegistryFacts.AppKey, "LaunchAfterUpdated", value); }
        }
    }
}
