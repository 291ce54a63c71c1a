/*
 * Drives the Dropbox download and install when the page asks for it, and reports the outcome as
 * metrics events and log lines. One downloader belongs to each page instance, and its result and
 * progress events are wired in the constructor, so every request from this page reuses it. The
 * result handler turns the final status into a success, install-failed or download-failed event.
 * The progress handler only reports the start of the download.
 */
using System;
using System.Linq;
using Evritra.WelcomeApp.Shared.Services;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Evritra.Modern.Contracts.SystemOptimization.SystemUpdate;
using Evritra.DropboxAPI;
using Evritra.Modern.Utilities.Services.Logging;

namespace PriroNia.ViewModel
{
    public class DropBoxPage : IPageBaseClass
    {
        /// <summary>
        /// Both of its events are hooked in the constructor, before OnDownload can first call it,
        /// so no result or progress report is missed.
        /// </summary>
        DownloadAndInstall downloadAndInstallDropBox = new DownloadAndInstall();

        public DropBoxPage()
        {
            className = Constants.PAGES_NAME_DropBoxPage;
            //Install Dropbox
            downloadAndInstallDropBox.downloadAndInstallResponseEvent += new DownloadAndInstall.DownloadAndInstallResponse(DownloadAndInstallStatus_Callback);
            downloadAndInstallDropBox.updateProgressValueEvent += new DownloadAndInstall.UpdateProgressValue(DownloadProgress_Callback);
        }
        /// <summary>
        /// With no token nothing happens, not even a reply to the page. Otherwise the token is
        /// turned into a JSON string and passed with the app id from value. The downloader is
        /// called directly here, not inside Task.Run as on the apps page.
        /// </summary>
        public override void OnDownload(InteractionProtocolInUI protocol)
        {
            Logger.Log(Logger.LogSeverity.Info, "JS side started the Dropbox download task. ");
            if (!String.IsNullOrEmpty(protocol.token))
            {
                string jsonStr = FRETool.GetInstance().CreateJsonWithToken(protocol.token);
                downloadAndInstallDropBox.DownloadAndInstallApp(protocol.value, jsonStr);
            }

        }

        /// <summary>
        /// A null response is treated as the update service not answering, and gets its own metric
        /// and error log.
        /// </summary>
        void DownloadAndInstallStatus_Callback(Evritra.Modern.Contracts.SystemOptimization.SystemUpdate.DownloadAndInstallAppComponentResponse response)
        {
            if (null != response)
            {
                Logger.Log(Logger.LogSeverity.Info, "Dropbox download status: {0} in DownloadAndInstallStatus_Callback", response.ResultStatus);
                switch (response.ResultStatus)
                {
                    case DoDownloadAndInstallResultStatus.Success:
                    case DoDownloadAndInstallResultStatus.AlreadyInstall:
                        {
                            //shuold validate whether dropbox software is installed
                            DropboxAgent.DropboxInstallStatus status = DropboxAgent.Instance.GetDropboxInstallStatus();
                            // A success status from the downloader is not taken alone; the Dropbox
                            // agent is asked again. Installed or ShouldInstall count as success;
                            // any other state is posted as an install failure even though the
                            // downloader reported success.
                            if (status == DropboxAgent.DropboxInstallStatus.Installed || status == DropboxAgent.DropboxInstallStatus.ShouldInstall)
                            {
                                //post success log
                                MetricsFactory.GetInstance().PostLogErrorEvent(MetricsEventDefinition.DropboxInstallSuccess.ToString(), "Successfully installed Dropbox", false);
                            }
                            else
                            {
                                //post install failed log
                                MetricsFactory.GetInstance().PostLogErrorEvent(MetricsEventDefinition.DropboxInstallFailed.ToString(), "Failed to install Dropbox", false);
                                Logger.Log(Logger.LogSeverity.Error, "Install Dropbox error: Failed to install Dropbox");
                            }
                            break;
                        }

                    // Download and install cancels post no metric; only the status line above is
                    // logged.
                    case DoDownloadAndInstallResultStatus.DownloadCanceled:
                    case DoDownloadAndInstallResultStatus.InstallCanceled:
                        {
                            break;
                        }

                    case DoDownloadAndInstallResultStatus.DownloadFailed:
                    case DoDownloadAndInstallResultStatus.GetInstallerInfoFailed:
                    case DoDownloadAndInstallResultStatus.GetInstallerInfoInputErr:
                    case DoDownloadAndInstallResultStatus.HashFailed:
                    case DoDownloadAndInstallResultStatus.InstallerInfoEmpty:
                    case DoDownloadAndInstallResultStatus.InstallerUnknown:
                    case DoDownloadAndInstallResultStatus.NotPermitInstall:
                    // The listed failure statuses fall through to default, so any status not named
                    // above is posted as a download failure, with the status name in the error
                    // log.
                    default:
                        {
                            //post download failed log
                            MetricsFactory.GetInstance().PostLogErrorEvent(MetricsEventDefinition.DropboxDownloadFailed.ToString(), "Failed to download Dropbox", false);
                            Logger.Log(Logger.LogSeverity.Error, "Download Dropbox error: " + response.ResultStatus.ToString());
                            break;
                        }
                }
            }
            else
            {
                //if and only if System update plugin can not response
                MetricsFactory.GetInstance().PostLogErrorEvent(MetricsEventDefinition.SystemUpdatePluginFailedResponse.ToString(), "No response was received from System Update plugin", false);
                Logger.Log(Logger.LogSeverity.Error, "Download and install Dropbox error: No response was received from System Update plugin");
            }
        }

        /// <summary>
        /// Only the StartDownload step posts a metric; every other progress update is ignored.
        /// </summary>
        void DownloadProgress_Callback(Evritra.Modern.Contracts.SystemOptimization.SystemUpdate.DownloadAndInstallAppComponentResponse response)
        {
            if (response.CurrentStatus == ProgressStatus.StartDownload)
            {
                //post start to dowmload log
                MetricsFactory.GetInstance().PostLogErrorEvent(MetricsEventDefinition.DropboxStartToDownload.ToString(), "Start to download Dropbox", false);
            }
        }
    }
}
