/*
 * Declares shared enums and plain data holders: numeric error codes, window notification kinds,
 * operation kinds, install and account states, page identifiers, and records for a
 * status-and-user-name result, an app id with token, a metric event and machine details. The types
 * carry no behavior; other code reads and sets their members directly.
 */
namespace PriroNia
{
    /// <summary>
    /// Codes are reported as their integer value turned into a string; for example
    /// DownloadAndInstallNoResponse is posted as "5", so renumbering a member changes what is
    /// reported.
    /// </summary>
    public enum ErrorCode
    {
        Success = 0,
        NetworkDisconnect = 1,
        OnlyRunOnEvritraDevice = 2,
        ResumeFREHint = 3,
        BatteryGaugeNotInstalled = 4,
        DownloadAndInstallNoResponse = 5,
        InstallDropboxSuccess = 6,
        InstallDropboxFailed = 7,
        DownloadDropboxFailed = 8,
        DownloadDropbox = 9,
        EvritraIDSuccess = 10,
        EvritraIDFailed = 11,
        EvritraIDCancel = 12,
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

    /// <summary>
    /// Only NotInstall is numbered explicitly; the rest count up from it, so Downloading is 1 and
    /// Unknown is 5.
    /// </summary>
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
        userCancel,
        internetDisconnect,
        closed
    }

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

    public class Metrics
    {
        public string Page { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public string Context { get; set; }
    }

    public class MachineInfo
    {
        public bool IsEvritra { get; set; }
        public bool IsGaming { get; set; }
        public string SerialNumber { get; set; }
        public string Region { get; set; }
        public string Language { get; set; }
        public string Mtm { get; set; }
    }
}
