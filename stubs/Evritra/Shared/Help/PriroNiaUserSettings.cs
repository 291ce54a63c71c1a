// Stand-in for the vendor's user settings store: the current page, the Vantage toolbar choice,
// whether Microsoft Edge was shown and the migration shortcut choice, kept as values of the app's
// key HKCU\SOFTWARE\Evritra\EvritraFirstRunExperience so they survive restarts.
using Evritra.WelcomeApp.Shared.Services.SSO;

namespace Evritra.WelcomeApp.Shared.Help
{
    public class PriroNiaUserSettings
    {
        private const string KeyPath = @"SOFTWARE\Evritra\EvritraFirstRunExperience";
        private static readonly PriroNiaUserSettings instance = new PriroNiaUserSettings();

        public static PriroNiaUserSettings GetInstance()
        {
            return instance;
        }

        public string GetCurrentPage()
        {
            return Registry.HCUR.GetStr(KeyPath, "CurrentPage") ?? string.Empty;
        }

        public void SetCurrentPage(string page)
        {
            Registry.HCUR.Set(KeyPath, "CurrentPage", page ?? string.Empty);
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
            object value = Registry.HCUR.Get(KeyPath, valueName);
            int number;
            return value != null && int.TryParse(value.ToString(), out number) && number != 0;
        }

        private static void SetFlag(string valueName, bool value)
        {
            Registry.HCUR.Set(KeyPath, valueName, value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
        }
    }
}
