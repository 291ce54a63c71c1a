// Stand-in for the vendor's system update contracts: the response of a download/install task and its status enums.
namespace Evritra.Modern.Contracts.SystemOptimization.SystemUpdate
{
    /// <summary>
    /// The answer of a download/install task, and the Data of each progress report.
    /// </summary>
    public class DownloadAndInstallAppComponentResponse
    {
        public string AppID { get; set; }

        public DoDownloadAndInstallResultStatus ResultStatus { get; set; }

        /// <summary>
        /// The installer's exit code (0 until an installer has run).
        /// </summary>
        public int ExitCode { get; set; }

        /// <summary>
        /// The fraction of the current step that is done, 0..1.
        /// </summary>
        public double Progress { get; set; }

        public ProgressStatus CurrentStatus { get; set; }
    }

    /// <summary>
    /// Result of a task. Callers use two names for some results: DownloadSuccessful is
    /// DownloadSuccessed and Successful is InstallSuccessed. InstallFailed is the stand-in's own.
    /// </summary>
    public enum DoDownloadAndInstallResultStatus
    {
        Inprogress,
        Success,
        SuccessPreloaded,
        AlreadyInstall,
        DownloadSuccessed,
        DownloadSuccessful = DownloadSuccessed,
        InstallSuccessed,
        Successful = InstallSuccessed,
        Canceled,
        DownloadCanceled,
        InstallCanceled,
        DownloadFailed,
        InstallFailed,
        CantConnectServer,
        GetInstallerInfoFailed,
        GetInstallerInfoInputErr,
        HashFailed,
        InstallerInfoEmpty,
        InstallerUnknown,
        NotPermitInstall,
    }

    /// <summary>
    /// Step a progress report belongs to: the task starts (StartToDoTask), the download starts
    /// (StartDownload) and goes on (Downloading), the installer starts (StartInstall), the task
    /// has succeeded (Completed).
    /// </summary>
    public enum ProgressStatus
    {
        StartToDoTask,
        StartDownload,
        Downloading,
        StartInstall,
        Completed,
    }
}
