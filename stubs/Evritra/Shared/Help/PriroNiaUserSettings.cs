// Stand-in for the vendor's user settings store: the current page, the Vantage toolbar choice,
// whether Microsoft Edge was shown and the migration shortcut choice, kept as values of the app's
// key HKCU\SOFTWARE\Evritra\EvritraFirstRunExperience so they survive restarts.
using Evritra.WelcomeApp.Shared.Services.SSO;
using Evritra.WelcomeApp.Shared.Utilities;

namespace Evritra.WelcomeApp.Shared.Help
{
    public class PriroNiaUserSettings
    {
        private static readonly PriroNiaUserSettings instance = new PriroNiaUserSettings();

        public static PriroNiaUserSettings GetInstance()
        {
            return instance;
        }

        public string GetCurrentPage()
        {
            return Registry.HCUR.GetStr(RegistryFacts.AppKey, "CurrentPage") ?? string.Empty;
        }

        public void SetCurrentPage(string page)
        {
            Registry.HCUR.Set(RegistryFacts.AppKey, "CurrentPage", page ?? string.Empty);
        }

        public bool GetVantageToolbar()
        {
            return GetFlag("VantageToolbar");
        }

        public void SetVantageToolbar(bool value)
        {
            SetFlag("VantageToolbar", value);
        }

        public bool GetHasShownMicrosoftEdge()
        {
            return GetFlag("HasShownMicrosoftEdge");
        }

        public void SetHasShownMicrosoftEdge(bool value)
        {
            SetFlag("HasShownMicrosoftEdge", value);
        }

        public void SetMigrationShortcut(bool value)
        {
            SetFlag("MigrationShortcut", value);
        }

        /// <summary>A missing or unreadable value reads as false.</summary>
        private static bool GetFlag(string valueName)
        {
            return RegistryFacts.GetBool(Registry.HCUR, RegistryFacts.AppKey, valueName) ?? false;
        }

        private static void SetFlag(string valueName, bool value)
        {
            RegistryFacts.SetBool(Registry.HCUR, RegistryFacts.AppKey, valueName, value);
        }
    }
}
