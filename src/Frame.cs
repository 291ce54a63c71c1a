namespace PriroNia
{
    /// <summary>
    /// Numeric values may be passed to the page script, so do not renumber them.
    /// </summary>
    public enum ErrorCode
    {
        Success = 0,
        NetworkDisconnect = 1,
        OnlyRunOnEvritraDevice = 2,
        ResumeFREHint = 3,
        BatteryGaugeNotInstalled = 4,
    }

    public enum OwnWindowsNotify
    {
        None = 0,
        NotifyRegister = 1,
        Clicked = 2,
        Download = 3,
        Cancel = 4,
        Create = 5,
    }

    public enum OperationMap
    {
        Get = 0,
        Set = 1,
        Send = 2,
        Download = 3
    }

    public enum AppInstallStatus
    {
        NotInstall = 0,
        Downloading,
        Installing,
        Installed,
        Running,
        Unknown
    }

    public enum EvritraIDStatus
    {
        none = 0,
        success,
        failed,
        alreadySignedIn,
        userCancel
    }

    /// <summary>
    /// The order follows the onboarding page sequence, from WelcomePage to AllDonePage.
    /// </summary>
    public enum PageName
    {
        WelcomePage = 0,
        EvritraIDPage,
        PremiumCarePage,
        AppsForYouPage,
        AmazonOfferPage,
        DropBoxPage,
        McafeeOfferPage,
        LegionEdgePage,
        LegionGameShopPage,
        GoogleStadiaPage,
        AllDonePage
    }
}

namespace PriroNia.Utilities
{
    public struct EvritraIDResult
    {
        public string status;
        public string userName;
        public string firstName;
        public string lastName;
        public string error;
    }

    public struct AppInfo
    {
        public string guid;
        public string token;
    }
}
