/*
 * Runs the download and install of a migration app that the HTML page requests, and reports each
 * stage back to the page as updateProgressBar messages. MigrationPage owns one DownloadAndInstall
 * and subscribes to its status and progress events in its constructor. OnDownload starts a
 * download. When the status callback sees downloadSuccess it requests an install of a fixed app
 * ID, and on installSuccess it launches migration through AppManager. DownloadAndInstall shares
 * the latest task GUID, the current status and the last install exit code across its methods, so
 * each new start replaces the task that cancellation targets. OnClicked also records the user's
 * shortcut choice in the registry and in user settings.
 */
using System;
using System.Linq;
using System.Threading;
using Evritra.WelcomeApp.Shared;
using Evritra.WelcomeApp.Shared.Data.Model;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Contracts;
using Evritra.Modern.Contracts.SystemOptimization.SystemUpdate;
using Evritra.WelcomeApp.Shared.Services;
using Evritra.WelcomeApp.Shared.Services.SSO;
using Evritra.WelcomeApp.Shared.Help;
using Evritra.WelcomeApp.Shared.Entity;
using Evritra.WelcomeApp.Shared.Host;
using Evritra.WelcomeApp.Shared.Utilities;
using System.Runtime.InteropServices;

using Evritra.Modern.ImController.ImClient.Models;
using PriroNia.Utilities;
using Newtonsoft.Json;

namespace PriroNia.ViewModel
{
    public class MigrationPage : IPageBaseClass
    {
        /// <summary>
        /// The page uses this one helper for its whole life, so every task it starts sends its
        /// status changes and progress ticks to the two handlers wired in the constructor.
        /// </summary>
        DownloadAndInstall downloadAndInstallDM = new DownloadAndInstall();

        public MigrationPage()
        {
            className = Constants.PAGES_NAME_MigrationPage;
            downloadAndInstallDM.downloadAndInstallStatusEvent += DownloadAndInstallStatusChanged_Callback;
            downloadAndInstallDM.updateProgressValueEvent += UpdateProgressValueEvent_Callback;
        }

        /// <summary>
        /// Runs synchronously on whatever thread sets currentStatus, inside the continuation of
        /// DownLoadApp or InstallApp. The downloading and installing statuses have no case here and
        /// are only logged.
        /// </summary>
        private void DownloadAndInstallStatusChanged_Callback(DownloadAndInstallStatusDesc currentStatus)
        {
            Logger.Log(Logger.LogSeverity.Info, "DM download status:" + currentStatus.ToString() + " in DownloadAndInstallStatusChanged_Callback");
            // This message is shared by the fail and installSuccess cases; the downloadSuccess
            // case builds its own.
            var protocol = new InteractionProtocolInUI();
            protocol.page = className;
            protocol.callback = "updateProgressBar";
            switch (currentStatus)
            {
                case DownloadAndInstallStatusDesc.downloadFail:
                    protocol.status = "fail";
                    protocol.value = "download";
                    SendNotifyUIToJS(protocol);
                    // The metric code is the enum member's integer value, turned into a string.
                    Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.GetInstance().PostLogErrorEvent(((int)Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.LFREError.FailedToDownloadLMA).ToString(), "Failed to download Evritra Migration Assistant");
                break;

                case DownloadAndInstallStatusDesc.installFail:
                    protocol.status = "fail";
                    protocol.value = "install";
                    SendNotifyUIToJS(protocol);
                    // GetLastError resets the stored code to 0 as it reads it, so it is read once
                    // here. It holds the exit code that InstallApp stored when the plugin reported
                    // Successful with a nonzero exit code.
                    int lastError = downloadAndInstallDM.GetLastError();
                    Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.GetInstance().PostLogErrorEvent(((int)Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.LFREError.FailedToInstallLMA).ToString(),
                        "Failed to install Evritra Migration Assistant" + string.Format(" ExitCode:{0}", lastError));
                        break;

                case DownloadAndInstallStatusDesc.downloadSuccess:
                    var downloadSuccessProtocol = new InteractionProtocolInUI();
                    downloadSuccessProtocol.page = className;
                    downloadSuccessProtocol.callback = "updateProgressBar";
                    downloadSuccessProtocol.status = "downloadSuccess";
                    // The page hears that the download finished before the install is requested.
                    // InstallApp runs synchronously up to its first await, so the status becomes
                    // installing, and this callback is re-entered with installing, before this
                    // case breaks. The install's later installSuccess or installFail also come
                    // back through this callback.
                    SendNotifyUIToJS(downloadSuccessProtocol);

                    //Request to install VLMA app anyway
                    downloadAndInstallDM.InstallApp("FCF9F618-10F4-4230-99DD-F9B1CCB316AF", string.Empty);
                    break;

                case DownloadAndInstallStatusDesc.installSuccess:
                    // The migration app is launched before the page is told of success and before
                    // the metric is posted.
                    AppManager.LaunchDataMigration();
                    protocol.status = "success";
                    protocol.value = "100";
                    SendNotifyUIToJS(protocol);
                    Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.GetInstance().PostLogErrorEvent(((int)Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.LFREError.SuccessInstallLMA).ToString(), "Successfully installed Evritra Migration Assistant");
                    break;
            }
        }

        #region * callback event from html
        // VLMA download
        public override void OnDownload(InteractionProtocolInUI protocol)
        {
            Logger.Log(Logger.LogSeverity.Info, "JS side started the DM download task. ");
            // protocol.value is passed as the app ID, with an empty json argument. DownLoadApp is
            // async void and returns at its first pending await, so the result reaches the page
            // only through the status and progress events.
            downloadAndInstallDM.DownLoadApp(protocol.value, string.Empty);
        }

        private void UpdateProgressValueEvent_Callback(Evritra.Modern.Contracts.SystemOptimization.SystemUpdate.DownloadAndInstallAppComponentResponse response)
        {
            // Ticks below 0.01 are dropped, so 0 or 0.005 never reach the page, while 0.01 does.
            // The status sent is the enum member name of the current status, such as downloading
            // or installing, not the fail or success strings that the status callback uses.
            if (response.Progress >= 0.01)
            {
                var protocol = new InteractionProtocolInUI();
                protocol.page = className;
                protocol.callback = "updateProgressBar";
                protocol.status = downloadAndInstallDM.currentStatus.ToString();
                protocol.value = response.Progress.ToString();
                SendNotifyUIToJS(protocol);
            }
        }

        public override void OnClicked(InteractionProtocolInUI protocol)
        {
            if (protocol.id == Constants.CONTROL_ID_MIGRATIONSHORTCUT)
            {
                Logger.Log(Logger.LogSeverity.Info, "class name:" + className + ", function:OnClicked, operation:" + Constants.CONTROL_ID_MIGRATIONSHORTCUT + ",bCreateDMShortcut:" + protocol.value);
                if (string.IsNullOrEmpty(protocol.value)) { return; }
                // Only the exact string "true" means create. For example, "True" or "1" counts as
                // false and writes the don't-create flag.
                bool bCreateDMShortcut = (protocol.value == "true") ? true : false;

                if (bCreateDMShortcut)
                {
                    // Creating the shortcut deletes the DontCreateLMAShortcut value, and declining
                    // writes it as "1". Registry failures are only logged, so the user setting
                    // below is stored either way.
                    RegClearDontCreateLMAShortcut();
                }
                else
                {
                    RegSetDontCreateLMAShortcut();
                }
                PriroNiaUserSettings.GetInstance().SetMigrationShortcut(bCreateDMShortcut);
            }
        }
        #endregion

        #region * public overriding method
        public override void OnCancel(InteractionProtocolInUI protocol)
        {
            Logger.Log(Logger.LogSeverity.Info, "JS side canceled the DM download task. ");
            // The task returned by CancelDownloadAndInstall is not awaited. It cancels the task
            // whose GUID was generated last, which after a successful download is the install
            // task.
            downloadAndInstallDM.CancelDownloadAndInstall();
        }

        #endregion

        #region * private method
        /// <summary>
        /// Returns true whenever the value exists, whatever it holds. Returns false when the value
        /// is missing or the read throws.
        /// </summary>
        public bool RegGetDontCreateLMAShortcut()
        {
            try
            {
                string regPath = "SOFTWARE\\Evritra\\EvritraFirstRunExperience";
                var value = Registry.HCUR.Get(regPath, "DontCreateLMAShortcut");
                if (value == null)
                {
                    Logger.Log(Logger.LogSeverity.Info, "can not get the value of 'DontCreateLMAShortcut'.");
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Cannot get registry value 'DontCreateLMAShortcut'." + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// A false return or an exception from Registry.HCUR.Set is logged and swallowed, so
        /// callers cannot tell whether the write took effect.
        /// </summary>
        public void RegSetDontCreateLMAShortcut()
        {
            try
            {
                string regPath = "SOFTWARE\\Evritra\\EvritraFirstRunExperience";
                if (!Registry.HCUR.Set(regPath, "DontCreateLMAShortcut", "1"))
                {
                    Logger.Log(Logger.LogSeverity.Info, "the value of 'DontCreateLMAShortcut' setting failed.");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Cannot set registry value 'DontCreateLMAShortcut'." + ex.Message);
            }
        }

        /// <summary>
        /// As with the setter, a failed or throwing delete is only logged.
        /// </summary>
        private void RegClearDontCreateLMAShortcut()
        {
            try
            {
                string regPath = "SOFTWARE\\Evritra\\EvritraFirstRunExperience";
                if (!Registry.HCUR.Delete(regPath, "DontCreateLMAShortcut"))
                {
                    Logger.Log(Logger.LogSeverity.Info, "the item 'DontCreateLMAShortcut' deletion failed.");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Cannot clear registry value 'DontCreateLMAShortcut'." + ex.Message);
            }
        }
        #endregion
    }

    /// <summary>
    /// Runs plugin download and install tasks through FRETool and turns their responses into
    /// DownloadAndInstallStatusDesc changes, progress events and raw response events.
    /// </summary>
    public class DownloadAndInstall
    {
        public delegate void DownloadAndInstallResponse(Evritra.Modern.Contracts.SystemOptimization.SystemUpdate.DownloadAndInstallAppComponentResponse response);
        public delegate void DownloadAndInstallStatusChanged(DownloadAndInstallStatusDesc currentStatus);
        public delegate void UpdateProgressValue(Evritra.Modern.Contracts.SystemOptimization.SystemUpdate.DownloadAndInstallAppComponentResponse response);
        /// <summary>
        /// Each start method overwrites this GUID, and CancelDownloadAndInstall cancels only the
        /// task it holds.
        /// </summary>
        Guid mTaskid;
        DownloadAndInstallStatusDesc _currentStatus;
        /// <summary>
        /// Exit code kept from the last install that reported Successful with a nonzero code;
        /// GetLastError clears it.
        /// </summary>
        int mErrCode = 0;

        public event DownloadAndInstallStatusChanged downloadAndInstallStatusEvent;
        public event UpdateProgressValue updateProgressValueEvent;
        public event DownloadAndInstallResponse downloadAndInstallResponseEvent;

        public DownloadAndInstallStatusDesc currentStatus
        {
            get
            {
                return _currentStatus;
            }
            private set
            {
                try
                {
                    // The event fires only on a real change. Setting downloadFail twice in a row
                    // notifies nothing the second time. The field is assigned before subscribers
                    // run, and any exception a subscriber throws is swallowed here, so it never
                    // reaches the start methods.
                    if (_currentStatus != value)
                    {
                        _currentStatus = value;
                        downloadAndInstallStatusEvent?.Invoke(value);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public DownloadAndInstall()
        {
            
        }

        private void NotifyDownloadAndInstallResponse(Evritra.Modern.Contracts.SystemOptimization.SystemUpdate.DownloadAndInstallAppComponentResponse response)
        {
            downloadAndInstallResponseEvent?.Invoke(response);
        }

        /// <summary>
        /// Status goes to downloading before the plugin call. Only DownloadSuccessful then yields
        /// downloadSuccess; any other result, a null response or an exception yields downloadFail.
        /// </summary>
        public async void DownLoadApp(string appID, string json)
        {
            try
            {
                mTaskid = Evritra.Modern.Plugins.SystemUpdatePlugin.TaskManager.GetInstance().GenerateGUID();

                currentStatus = DownloadAndInstallStatusDesc.downloading;
                DownloadAndInstallAppComponentResponse response = null;
                // The token source cancels after 60 * 60 * 1000 ms, that is one hour.
                using (var cts = new System.Threading.CancellationTokenSource(60 * 60 * 1000))
                {
                    response = await FRETool.GetInstance().DownloadApplication(mTaskid, appID, json, MonitorProgress, cts.Token);
                }

                if (response != null)
                {
                    switch (response.ResultStatus)
                    {
                        case DoDownloadAndInstallResultStatus.DownloadSuccessful:
                            currentStatus = DownloadAndInstallStatusDesc.downloadSuccess;
                            break;
                        default:
                            currentStatus = DownloadAndInstallStatusDesc.downloadFail;
                            break;
                    }

                    // This runs after currentStatus is set, so status subscribers, including the
                    // chained install request, act before response subscribers see the result.
                    NotifyDownloadAndInstallResponse(response);
                }
                else
                {
                    Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.GetInstance().PostLogErrorEvent(((int)Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.LFREError.FailedToReceiveDMResponse).ToString(), "No response was received from System Update plugin");
                    currentStatus = DownloadAndInstallStatusDesc.downloadFail;
                }
            }
            catch (Exception)
            {
                currentStatus = DownloadAndInstallStatusDesc.downloadFail;
            }
        }

        /// <summary>
        /// Success needs both the Successful result and exit code 0. Successful with exit code 5
        /// stores 5 and reports installFail. Any other result, a null response or an exception also
        /// gives installFail.
        /// </summary>
        public async void InstallApp(string appID, string json)
        {
            try
            {
                mTaskid = Evritra.Modern.Plugins.SystemUpdatePlugin.TaskManager.GetInstance().GenerateGUID();

                currentStatus = DownloadAndInstallStatusDesc.installing;
                DownloadAndInstallAppComponentResponse response = null;
                using (var cts = new System.Threading.CancellationTokenSource(60 * 60 * 1000))
                {
                    response = await FRETool.GetInstance().InstallApplication(mTaskid, appID, json, MonitorProgress, cts.Token);
                }

                if (response != null)
                {
                    switch (response.ResultStatus)
                    {
                        case DoDownloadAndInstallResultStatus.Successful:
                            if(response.ExitCode == 0)
                            {
                                currentStatus = DownloadAndInstallStatusDesc.installSuccess;
                            }
                            else
                            { 
                                // The code is stored before the status changes because the
                                // installFail subscriber reads it with GetLastError during that
                                // change.
                                SetLastError(response.ExitCode);
                                currentStatus = DownloadAndInstallStatusDesc.installFail;
                            }
                            break;
                        default:
                            currentStatus = DownloadAndInstallStatusDesc.installFail;
                            break;
                    }

                    NotifyDownloadAndInstallResponse(response);
                }
                else
                {
                    Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.GetInstance().PostLogErrorEvent(((int)Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.LFREError.FailedToReceiveDMResponse).ToString(), "No response was received from System Update plugin");
                    currentStatus = DownloadAndInstallStatusDesc.installFail;
                }
            }
            catch (Exception)
            {
                currentStatus = DownloadAndInstallStatusDesc.installFail;
            }
        }

        /// <summary>
        /// Asks the plugin agent to cancel the task in mTaskid; the boolean result comes from the
        /// agent.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> CancelDownloadAndInstall()
        {
            return await Evritra.Modern.Plugins.SystemUpdatePlugin.SUPluginAgent.GetInstance().CancelTask(mTaskid);
        }

        /// <summary>
        /// Unlike DownLoadApp and InstallApp, this method changes currentStatus only when the
        /// plugin call throws (installFail). Its result is reported through
        /// downloadAndInstallResponseEvent.
        /// </summary>
        public async void DownloadAndInstallApp(string appID, string json)
        {
            try
            {
                mTaskid = Evritra.Modern.Plugins.SystemUpdatePlugin.TaskManager.GetInstance().GenerateGUID();
                DownloadAndInstallAppComponentResponse response = null;
                using (var cts = new System.Threading.CancellationTokenSource(60 * 60 * 1000))
                {
                    response = await FRETool.GetInstance().DownloadAndInstallApplication(mTaskid, appID, json, MonitorProgress, cts.Token);
                }

                if (response != null)
                {
                    switch (response.ResultStatus)
                    {
                        case DoDownloadAndInstallResultStatus.Successful:
                        case DoDownloadAndInstallResultStatus.Canceled:
                            break;

                        default:
                            break;
                    }

                    // Every non-null response goes to response subscribers, whatever its
                    // ResultStatus.
                    NotifyDownloadAndInstallResponse(response);
                }
                else
                {
                    // A null response posts this metric but sets no status and raises no event.
                    Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.GetInstance().PostLogErrorEvent(((int)Evritra.WelcomeApp.Shared.Metric_Collection.MetricsFactory.LFREError.FailedToReceiveDMResponse).ToString(), "No response was received from System Update plugin");
                }
            }
            catch (Exception)
            {
                currentStatus = DownloadAndInstallStatusDesc.installFail;
            }
        }

        /// <summary>
        /// 1) Callback for IMController event, called in IMControllerNLPub thread
        /// 2) Parse the progress info and notify JS to display the download and install progress
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool MonitorProgress(BrokerResponseTask arg)
        {
            try
            {
                DownloadAndInstallAppComponentResponse response = null;

                // If the argument, contract response, response or data is null or empty, the tick
                // is skipped quietly.
                if (!String.IsNullOrEmpty(arg?.ContractResponse?.Response?.Data))
                {
                    response = Evritra.Modern.CoreTypes.Utilities.Serializer.Deserialize<Evritra.Modern.Contracts.SystemOptimization.SystemUpdate.DownloadAndInstallAppComponentResponse>(arg.ContractResponse.Response.Data);
                    if (response != null)
                    {
                        updateProgressValueEvent?.Invoke(response);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Returns true on every call, including calls with no data and failed deserialization.
            return true;
        }

        private void SetLastError(int err)
        {
            mErrCode = err;
        }

        /// <summary>
        /// Reading clears the value. After 5 is stored, the first call returns 5 and the next
        /// returns 0.
        /// </summary>
        public int GetLastError()
        {
            int tmp = mErrCode;
            mErrCode = 0;
            return tmp;
        }
    }
}
