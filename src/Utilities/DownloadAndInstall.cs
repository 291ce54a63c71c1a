/*
 * Wraps one application's download, install, or combined download-and-install through a plugin
 * tool, and reports progress and outcome through three events. Each operation makes a new task id
 * and runs the tool call with a one-hour cancellation timeout. Progress payloads pass through
 * MonitorProgress to UpdateProgressValueEvent, and a final response is raised through
 * DownloadAndInstallResponseEvent. Changes to CurrentStatus raise DownloadAndInstallStatusEvent,
 * and the latest task id is the one CancelDownloadAndInstall cancels. The operations are async
 * void, so callers learn of completion only through the events.
 */
using Evritra.Modern.Contracts.SystemOptimization.SystemUpdate;
using Evritra.Modern.CoreTypes.Utilities;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Plugins.SystemUpdatePlugin;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Evritra.WelcomeApp.Shared.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PriroNia.Utilities
{
    public enum DownloadAndInstallStatusDesc
    {
        none = 0,
        downloading,
        downloadSuccess,
        downloadFail,
        installing,
        installSuccess,
        downloadAndInstallSuccess,
        installFail,
    }

    public struct DownloadAndInstallApp
    {
        public DownloadAndInstall downlaodAndInstallAgent;
        public string progressEventName;
    }

    public struct DownloadAndInstallProgress
    {
        public string appId;
        public string progress;
        public string status;
    }

    public class DownloadAndInstall
    {
        public delegate void DownloadAndInstallResponse(DownloadAndInstallAppComponentResponse response, DownloadAndInstallStatusDesc currentStatus);
        public delegate void DownloadAndInstallStatusChanged(DownloadAndInstallStatusDesc currentStatus, string appId);
        public delegate void UpdateProgressValue(DownloadAndInstallAppComponentResponse response, DownloadAndInstallStatusDesc currentStatus);

        public event DownloadAndInstallStatusChanged DownloadAndInstallStatusEvent;
        public event UpdateProgressValue UpdateProgressValueEvent;
        public event DownloadAndInstallResponse DownloadAndInstallResponseEvent;

        /// <summary>
        /// Replaced at the start of each operation, so cancelling targets the most recently started
        /// task.
        /// </summary>
        private Guid mTaskid;
        private readonly string mAppId;
        private DownloadAndInstallStatusDesc _currentStatus;
        public DownloadAndInstallStatusDesc CurrentStatus
        {
            get { return _currentStatus; }
            private set
            {
                try
                {
                    // Assigning the current value again raises no event, so a repeated
                    // downloadFail after a failed download is not reported twice; exceptions
                    // thrown by event handlers are swallowed here so they cannot fail the
                    // operation.
                    if (_currentStatus != value)
                    {
                        _currentStatus = value;
                        DownloadAndInstallStatusEvent?.Invoke(value, mAppId);
                    }
                }
                catch
                {
                    // ignored.
                }
            }
        }

        /// <summary>
        /// The app id is fixed for the object's life and is passed with every status event.
        /// </summary>
        public DownloadAndInstall(string appId)
        {
            this.mAppId = appId;
        }

        /// <summary>
        /// Passes CurrentStatus as it stands after the caller has set it, so listeners see the
        /// final state together with the response.
        /// </summary>
        private void NotifyDownloadAndInstallResponse(DownloadAndInstallAppComponentResponse response)
        {
            DownloadAndInstallResponseEvent?.Invoke(response, CurrentStatus);
        }

        /// <summary>
        /// Sets downloading before the tool call and then downloadSuccess or downloadFail, raising
        /// a status event for each change; an exception anywhere also ends in downloadFail.
        /// </summary>
        public async void DownLoadApp(string json = null)
        {
            try
            {
                mTaskid = TaskManager.GetInstance().GenerateGUID();
                CurrentStatus = DownloadAndInstallStatusDesc.downloading;
                DownloadAndInstallAppComponentResponse response = null;
                // The source cancels the token after 3600000 milliseconds, that is one hour; it is
                // disposed only after the awaited call returns, so the timeout covers the whole
                // download.
                using (CancellationTokenSource cts = new CancellationTokenSource(3600000))
                {
                    response = await FRETool.GetInstance().DownloadApplication(
                       mTaskid,
                       mAppId,
                       json,
                       MonitorProgress,
                       cts.Token);
                }

                if (response != null)
                {
                    // Only DownloadSuccessed counts as success; any other result status, including
                    // install statuses, maps to downloadFail.
                    if (response.ResultStatus == DoDownloadAndInstallResultStatus.DownloadSuccessed)
                    {
                        CurrentStatus = DownloadAndInstallStatusDesc.downloadSuccess;
                    }
                    else
                    {
                        CurrentStatus = DownloadAndInstallStatusDesc.downloadFail;
                    }

                    NotifyDownloadAndInstallResponse(response);
                }
                else
                {
                    // A null response is logged as error code 5 (DownloadAndInstallNoResponse) and
                    // no response event is raised.
                    MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.DownloadAndInstallNoResponse).ToString(), "No response was received from System Update plugin", false);
                    CurrentStatus = DownloadAndInstallStatusDesc.downloadFail;
                }
            }
            catch (Exception)
            {
                // ignored.
                CurrentStatus = DownloadAndInstallStatusDesc.downloadFail;
            }
        }

        public async void InstallApp(string json)
        {
            try
            {
                mTaskid = TaskManager.GetInstance().GenerateGUID();
                // Like DownLoadApp, but the status moves through installing to installSuccess or
                // installFail.
                CurrentStatus = DownloadAndInstallStatusDesc.installing;
                DownloadAndInstallAppComponentResponse response = null;
                using (CancellationTokenSource cts = new CancellationTokenSource(3600000))
                {
                    response = await FRETool.GetInstance().InstallApplication(
                               mTaskid,
                               mAppId,
                               json,
                               MonitorProgress,
                               cts.Token);
                }

                if (response != null)
                {
                    // An install counts as successful only when the result status is
                    // InstallSuccessed and the exit code is 0; for example InstallSuccessed with
                    // exit code 1 becomes installFail and stores 1 for GetLastError.
                    if (response.ResultStatus == DoDownloadAndInstallResultStatus.InstallSuccessed)
                    {
                        if (0 == response.ExitCode)
                        {
                            CurrentStatus = DownloadAndInstallStatusDesc.installSuccess;
                        }
                        else
                        {
                            CurrentStatus = DownloadAndInstallStatusDesc.installFail;
                            SetLastError(response.ExitCode);
                        }
                    }
                    else
                    {
                        CurrentStatus = DownloadAndInstallStatusDesc.installFail;
                    }

                    NotifyDownloadAndInstallResponse(response);
                }
                else
                {
                    MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.DownloadAndInstallNoResponse).ToString(), "No response was received from System Update plugin", false);
                    CurrentStatus = DownloadAndInstallStatusDesc.installFail;
                }
            }
            catch (Exception)
            {
                // ignored.
                CurrentStatus = DownloadAndInstallStatusDesc.installFail;
            }
        }

        /// <summary>
        /// Cancels through the plugin agent by the id of the latest started operation and returns
        /// the agent's boolean result.
        /// </summary>
        public async Task<bool> CancelDownloadAndInstall()
        {
            //Cancel a running task
            return await SUPluginAgent.GetInstance().CancelTask(mTaskid);
        }

        /// <summary>
        /// Unlike DownLoadApp and InstallApp, this sets CurrentStatus only when the plugin call
        /// throws (installFail); its result is reported through the response event.
        /// </summary>
        public async void DownloadAndInstallApp(string json = null)
        {
            try
            {
                //New up a task id to simulate a new task
                mTaskid = TaskManager.GetInstance().GenerateGUID();

                DownloadAndInstallAppComponentResponse response = null;
                using (CancellationTokenSource cts = new CancellationTokenSource(3600000))
                {
                    response = await FRETool.GetInstance().DownloadAndInstallApplication(
                            mTaskid,
                            mAppId,
                            json,
                            MonitorProgress,
                            cts.Token);
                }

                if (response != null)
                {
                    NotifyDownloadAndInstallResponse(response);
                }
                else
                {
                    MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.DownloadAndInstallNoResponse).ToString(), "No response was received from System Update plugin", false);
                }
            }
            catch (Exception)
            {
                // ignored.
                CurrentStatus = DownloadAndInstallStatusDesc.installFail;
            }
        }

        /// <summary>
        /// Progress callback for the tool calls: when the broker task carries response data, it is
        /// deserialized and raised with the current status, while missing data at any level or a
        /// parse error raises nothing. It returns true in every case.
        /// </summary>
        private bool MonitorProgress(BrokerResponseTask arg)
        {
            try
            {
                DownloadAndInstallAppComponentResponse res = null;

                if (!string.IsNullOrEmpty(arg?.ContractResponse?.Response?.Data))
                {
                    res = Serializer.Deserialize<DownloadAndInstallAppComponentResponse>(arg.ContractResponse.Response.Data);
                    if (res != null)
                    {
                        UpdateProgressValueEvent?.Invoke(res, CurrentStatus);
                    }
                }
            }
            catch
            {
                // ignored.
            }

            return true;
        }

        /// <summary>
        /// Holds the exit code of the last install that reported InstallSuccessed with a nonzero
        /// exit code; 0 means none is pending.
        /// </summary>
        int mErrCode = 0;
        void SetLastError(int err)
        {
            mErrCode = err;
        }

        /// <summary>
        /// Reads and clears the code, so a second call returns 0 until another failing install sets
        /// it again.
        /// </summary>
        public int GetLastError()
        {
            int err = mErrCode;
            mErrCode = 0;
            return err;
        }
    }
}
