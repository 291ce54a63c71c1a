/*
 * Gathers the operations the welcome window can request into one static class. These cover opening
 * links and apps, reading machine, warranty, network, policy and sign-in state, posting metrics,
 * writing desktop shortcuts and registry settings, and moving or closing the window. Most members
 * hand off to shared managers and singletons, and several async lookups are made synchronous by
 * reading Task.Result. App downloads share one concurrent dictionary keyed by app id:
 * AddDownloadAndInstall fills it and wires the agent events, the event handlers turn agent output
 * into metrics or UI notifications, and GetAppInstallState reads the same entries back. UI work
 * goes onto the first open form through BeginInvoke.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Evritra.WelcomeApp.Shared.Utilities;
using Evritra.WelcomeApp.Shared.Services;
using System.Threading.Tasks;
using Evritra.Modern.Communication.MITCP;
using Evritra.Modern.Contracts.SystemOptimization;
using Evritra.Modern.Contracts.SystemOptimization.SystemUpdate;
using Windows.System;
using System.Text;
using Microsoft.Win32;
using Evritra.DropboxAPI;
using System.Threading;
using Evritra.Modern.Utilities.Services.Wrappers.Network;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Evritra.WelcomeApp.Shared.Model.Subscription;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Windows.Networking.Connectivity;
using AppLogger = Evritra.Modern.Utilities.Services.Logging.Logger;
using Windows.Web.Http;
using Evritra.WelcomeApp.Shared.Help;
using System.Reflection;
using Evritra.WelcomeApp.Shared.Filters;

namespace PriroNia.Utilities
{
    public static class Core
    {
        /// <summary>
        /// Lowest release IsMcAfeeSupported accepts; a parsed release of 16.0.27 or later passes,
        /// and 16.0.26 does not.
        /// </summary>
        private static readonly Version mcAfeeVersion = new Version(16, 0, 27);

        /// <summary>
        /// Supplies the localized shortcut titles, which are always looked up with the current UI
        /// culture.
        /// </summary>
        private static System.Resources.ResourceManager resource =
            new System.Resources.ResourceManager("PriroNia.Properties.Resource", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Holds one DownloadAndInstallApp per app id. AddDownloadAndInstall adds entries, while
        /// the progress callback and GetAppInstallState read them. No code in this class removes an
        /// entry, so an id queued once stays tracked.
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<string, DownloadAndInstallApp> downloadAndInstallApps =
            new System.Collections.Concurrent.ConcurrentDictionary<string, DownloadAndInstallApp>();

        /// <summary>
        /// A single filter instance that every LaunchWelcomerFilter call reuses.
        /// </summary>
        private static ILaunchFilter welcomeLaunchFilter = new WelcomeLaunchFilter();

        /// <summary>
        /// Treats the first open form as the main window; the as-cast yields null when that form is
        /// of another type, and callers check for null before use.
        /// </summary>
        private static MainForm MainForm
        {
            get
            {
                return Application.OpenForms[0] as MainForm;
            }
        }

        /// <summary>
        /// Opens a resource by category; an empty category or data, or an unknown category, does
        /// nothing. HTML data goes to explorer as a quoted path. URI data is parsed with Uri first.
        /// The app category starts a process for only one app id.
        /// </summary>
        public static void Open(string category, string data)
        {
            if (string.IsNullOrEmpty(category) || string.IsNullOrEmpty(data))
            {
                return;
            }
            if (category == Constants.NAVIGATE_RESOURCE_TYPE_NAME_HTML)
            {
                // The quotes keep a path that contains spaces as a single explorer argument.
                ProcessStartInfo processInfo = new ProcessStartInfo("explorer", "\"" + data + "\"");
                Process.Start(processInfo);
            }
            else if (category == Constants.NAVIGATE_RESOURCE_TYPE_NAME_URI)
            {
                try
                {
                    // The Uri constructor throws on malformed text, and the empty catch below
                    // swallows it, so a bad link just does nothing.
                    Uri url = new Uri(data);
                    ProcessStartInfo processInfo = new ProcessStartInfo("explorer", "\"" + url.ToString() + "\"");
                    Process.Start(processInfo);
                }
                catch
                { }

            } else if (category == Constants.NAVIGATE_RESOURCE_TYPE_NAME_APP)
            {
                //request to launch application
                string amazonmusicLaunchPath ="";
                // Only this id gets a launch path; any other id leaves the path empty, File.Exists
                // returns false for an empty path, and nothing is started.
                if (data == "C1A14FFF-3E7E-4613-941B-0DA8C00C5EEF")
                {
                    amazonmusicLaunchPath = AppManager.GetAmazonMusicLaunchPath();
                }
                if (System.IO.File.Exists(amazonmusicLaunchPath))
                {
                    ShellAutomation.StartProcess(amazonmusicLaunchPath, "", false, false);
                }
            }
        }


        /// <summary>
        /// Gets the machine info.
        /// </summary>
        /// <returns>the machine info.</returns>
        public static MachineInfo GetMachineInfo()
        {
            // Blocks on the async lookup; the null-conditional reads leave SerialNumber and Mtm
            // null when the lookup gives no object.
            var machineInformation = GetMachineInformationAsync().Result;
            return new MachineInfo()
            {
                IsEvritra = AppManager.CheckIsEvritraMachine(),
                IsGaming = ExternalSettingRegistryHelper.IsGamingTagExisted,
                SerialNumber = machineInformation?.SerialNumber,
                Region = AppManager.CurrentRegion,
                Language = LanguageAndRegion.GetCurrentLangName(null),
                Mtm = machineInformation?.MTM,
            };
        }

        /// <summary>
        /// Gets the warranty availabe.
        /// </summary>
        /// <returns>true if the warranty is valid, false if the warranty is invalid.</returns>
        public static bool GetWarrantyAvailabe()
        {
            // Synchronous wrapper that blocks the caller until the warranty request finishes or
            // fails.
            return WarrantyAvailabeAsync().Result;
        }

        /// <summary>
        /// Checks whether the warranty is available.
        /// </summary>
        /// <returns>true if the warranty is found, otherwise false.</returns>
        public static async Task<bool> WarrantyAvailabeAsync()
        {
            // Builds the warranty query from machine info, which is fetched synchronously here
            // before any await. Serial and MTM are lowercased. A null region becomes "us" and a
            // null language becomes "en"; otherwise the language is cut to its first two letters,
            // so "en-US" becomes "en".
            MachineInfo info = GetMachineInfo();
            var serialNumber = info.SerialNumber?.ToLowerInvariant();
            var mtm = info.Mtm?.ToLowerInvariant();
            string area = info.Region != null ? info.Region.ToLowerInvariant() : "us";
            string lang = info.Language != null ? info.Language.ToLowerInvariant().Substring(0, 2) : "en";
            string url = $"https://pcsupport.example/api/v4/upsellAggregation/vantage/warrantySummaryInfo?sn={serialNumber}&mtm={mtm}&geo={area}&language={lang}&clientId=vantage";
            Uri uri = new Uri(url);
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var result = await client.GetStringAsync(uri);
                    if (result != null)
                    {
                        JObject jsontable = (JObject)JsonConvert.DeserializeObject(result);
                        var code = jsontable["code"]?.ToString();
                        // A success needs code "0" and msg.desc "success", compared lowercased.
                        // After that, any warrantyStatus other than "warranty not found", also
                        // lowercased, counts as available.
                        if (code == "0")
                        {
                            var desc = jsontable["msg"]["desc"]?.ToString().ToLower();
                            if (desc == "success")
                            {
                                var warrantyStatus = jsontable["data"]["warrantyStatus"].ToString().ToLower();
                                return warrantyStatus != "warranty not found";
                            }
                        }
                        // Any other response shape is logged with the whole JSON object and
                        // treated as no warranty.
                        AppLogger.Log(AppLogger.LogSeverity.Info, 
                            string.Format("Fetch warranty no success response: {0}", jsontable));
                        return false;
                    }
                    else
                    {
                        AppLogger.Log(AppLogger.LogSeverity.Info, "Fetch warranty no result");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the request or from reading JSON fields that are absent end
                    // here and give false.
                    AppLogger.Log(ex, "Fetch warranty error");
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks whether the specified app package is installed.
        /// </summary>
        /// <param name="packagename">the package family name.</param>
        /// <returns>true if the app is reported as installed, otherwise false.</returns>
        public static bool CheckAppInstall(string packagename)
        {
            // Blocks the caller until the launcher query completes.
            return CheckAppInstallAsync(packagename).Result;
        }

        /// <summary>
        /// Checks whether the specified app package is installed.
        /// </summary>
        /// <param name="packagename">the package family name.</param>
        /// <returns>true if the app is reported as installed, otherwise false.</returns>
        private static async Task<bool> CheckAppInstallAsync(string packagename)
        {
            try
            {
                // Asks whether the package named by packagename can handle an https URI, which
                // serves here as a probe of the package. The statuses Available and NotSupported
                // both count as installed; AppNotInstalled, AppUnavailable and Unknown give false.
                var status = await Windows.System.Launcher.QueryUriSupportAsync(new Uri("https:", UriKind.RelativeOrAbsolute),
                LaunchQuerySupportType.Uri, packagename);
                return status == LaunchQuerySupportStatus.Available ||
                    status == LaunchQuerySupportStatus.NotSupported;
            }
            catch (Exception ex)
            {
                // Any exception from the query is logged and reported as not installed.
                AppLogger.Log(ex, "CheckAppInstallAsync: packagename: {} produce error.", packagename);
                return false;
            }
        }

        /// <summary>
        /// Sends the metrics.
        /// </summary>
        /// <param name="metrics">the metrics object.</param>
        public static void SendMetrics(Metrics metrics)
        {
            // Routes by metrics.Type. Page views are posted with the time since OOBE. Item
            // selections are posted with page, name and value. Log errors post Value as the code
            // and Name as the message. Any other type is dropped without posting.
            if (metrics.Type == MetricsName.AppPageViewed.ToString())
            {
                string timeSinceOOBE = Evritra.WelcomeApp.Shared.Services.GetOOBEDateTime.GetTimeSinceOOBE();
                MetricsFactory.GetInstance().PostAppPageViewEventEx(metrics.Type, metrics.Name, timeSinceOOBE, metrics.Context);
            }
            else if (metrics.Type == Evritra.WelcomeApp.Shared.Metric_Collection.MetricsName.AppItemValueSelected.ToString())
            {
                // Pressing next on the welcome page also posts the metrics opt event, before the
                // item selection itself is posted.
                if (metrics.Name == "Features.WelcomePage.next")
                {
                    MetricsFactory.GetInstance().PostMetricsOptEventEx();
                }
                MetricsFactory.GetInstance().PostAppItemValueEventEx(metrics.Type, metrics.Page, metrics.Name, metrics.Value);
            }
            else if (metrics.Type == Evritra.WelcomeApp.Shared.Metric_Collection.MetricsName.AppLogError.ToString())
            {
                MetricsFactory.GetInstance().PostLogErrorEvent(metrics.Value, metrics.Name);
            }

        }

        /// <summary>
        /// Determines whether [is network connected].
        /// </summary>
        /// <returns>true if network is connected; otherwise; returns false</returns>
        public static bool IsNetworkConnected()
        {
            // Reports connected when either the network agent or the Windows internet connection
            // profile sees internet access. The profile is only consulted when the agent check
            // fails, and a missing profile counts as disconnected.
            bool isNetworkConnected = false;
            INetworkAgent networkAgent = new NetworkAgent();
            if (networkAgent.GetNetworkConnectivity() == NetworkConnectivity.InternetAccess)
            {
                isNetworkConnected = true;
            }
            else
            {
                ConnectionProfile connect = NetworkInformation.GetInternetConnectionProfile();
                if (connect != null && connect.GetNetworkConnectivityLevel() == NetworkConnectivityLevel.InternetAccess)
                {
                    isNetworkConnected = true;
                }
            }
            return isNetworkConnected;
        }

        /// <summary>
        /// Downloads and install apps.
        /// </summary>
        /// <param name="apps">the app info list.</param>
        public static void DownloadAndInstallApps(List<AppInfo> apps)
        {
            // A null list does nothing. Each entry is queued with a null progress event name, so
            // any UI progress for these apps reaches NotifUI with a null event name.
            if (apps == null)
            {
                return;
            }
            foreach (var item in apps)
            {
                AddDownloadAndInstall(item.guid,null,item.token);
            }
        }

        /// <summary>
        /// Downloads and install.
        /// </summary>
        /// <param name="app">the app info.</param>
        /// <param name="eventName">the event name.</param>
        public static void DownloadAndInstall(AppInfo app,string eventName)
        {
            // Unlike the batch path, this stores the given event name, so UI progress for this app
            // is sent under that name.
            AddDownloadAndInstall(app.guid, eventName, app.token);
        }

        /// <summary>
        /// Determines whether [is shortcut link exists] [the specified application identifier].
        /// </summary>
        /// <param name="appId">the application identifier.</param>
        /// <returns></returns>
        public static bool IsShortcutLinkExists(string appId)
        {
            // False when the id has no known web link; otherwise it depends on whether the desktop
            // shortcut exists.
            return IsAppsShortcutExists(appId);
        }

        /// <summary>
        /// Creates the web link.
        /// </summary>
        /// <param name="apps">the application.</param>
        public static void CreateWebLink(List<AppInfo> apps)
        {
            // A null list does nothing; each id gets a desktop URL shortcut only when its web link
            // is known and complete.
            if (apps == null)
            {
                return;
            }
            foreach (var item in apps)
            {
                CreateAppsForYouShortCut(item.guid);
            }
        }

        /// <summary>
        /// Gets the control key for dropbox.
        /// </summary>
        /// <param name="value">the value.</param>
        /// <returns>the key and secret.</returns>
        public static string GetDropboxControlKey(string value)
        {
            return DropboxAuthManager.Instance.GetAppKeyAndSecret(value);
        }

        /// <summary>
        /// Gets the state of the applciation install.
        /// </summary>
        /// <param name="appId">the application identifier.</param>
        /// <returns>the app status.</returns>
        public static string GetAppInstallState(string appId)
        {
            // Reports the install state as an enum name: the DropboxAgent status name for the
            // first id, an AppInstallStatus name for the second, and "Unknown" for every other id.
            if (appId == "9420CBCD-9907-4B97-B2C7-65F688C060B3")
            {
                return DropboxAgent.Instance.GetDropboxInstallStatus().ToString();
            }
            else if (appId == "C1A14FFF-3E7E-4613-941B-0DA8C00C5EEF")
            {
                AppInstallStatus status = AppInstallStatus.NotInstall;
                bool installStatus = AppManager.IsAppInstalled("Amazon Music");
                // For a download queued through this class, an installed app reads Installed. An
                // agent still at none reads Downloading, because the job is queued but has not
                // reported yet. Other agent states go through MapDownloadAndInstallStatus, so an
                // agent at downloading gives Downloading. Untracked apps read Running, Installed
                // or NotInstall from the app manager alone.
                if (!string.IsNullOrEmpty(appId) && downloadAndInstallApps.ContainsKey(appId))
                {
                    DownloadAndInstallStatusDesc downloadStatus = downloadAndInstallApps[appId].downlaodAndInstallAgent.CurrentStatus;

                    if (downloadStatus == DownloadAndInstallStatusDesc.none && installStatus == false)
                    {
                        status = AppInstallStatus.Downloading;
                    }
                    else if (installStatus == true)
                    {
                        status = AppInstallStatus.Installed;
                    }
                    else
                    {
                        status = MapDownloadAndInstallStatus(downloadStatus);
                    }
                }
                else
                {
                    if (installStatus == true)
                    {
                        if(AppManager.IsAppRunning("Amazon Music"))
                        {
                            status = AppInstallStatus.Running;
                        }
                        else
                            status = AppInstallStatus.Installed;
                    }
                    else
                        status = AppInstallStatus.NotInstall;
                }

                return status.ToString();
            }
            return AppInstallStatus.Unknown.ToString();
        }

        /// <summary>
        /// Determines whether [is warranty checkbox show].
        /// </summary>
        /// <returns>returns the result show warranty checkbox or not</returns>
        public static bool IsWarrantyCheckboxShow()
        {
            return AppManager.GetShowOrHideWarrantyCheckbox();
        }

        /// <summary>
        /// Creates the warranty shortcut.
        /// </summary>
        public static void CreateWarrantyShortcut()
        {
            // The warranty and support shortcuts are created only while the warranty checkbox is
            // shown.
            if (AppManager.GetShowOrHideWarrantyCheckbox())
            {
                CreateWarrantyShortcuts();
            }
        }

        /// <summary>
        /// Creates the legion game shop shortcut.
        /// </summary>
        /// <param name="url">the specified url.</param>
        public static void CreateLegionGameShopShortcut(string url)
        {
            CreateGameShopShortcut(url);
        }

        /// <summary>
        /// Determines whether [is support pin battery gauge package].
        /// </summary>
        /// <returns>returns the result supported pinbatterygauge package or not</returns>
        public static bool IsSupportPinBatteryGaugePackage()
        {
            return BatteryHelper.IsSupportBattery();
        }

        /// <summary>
        /// Determines whether [is new windows].
        /// </summary>
        /// <returns>returns the result windows is new or not</returns>
        public static bool IsNewWindows()
        {
            return NewWindowsHelper.IsNewWindows;
        }

        /// <summary>
        /// when application updates set uninstall flag. 
        /// </summary>
        public static void SetRunOnce()
        {
            SettingsInRegistryHelper.SetRunOnce();
        }

        /// <summary>
        /// Saves the has shown microsoft edge.
        /// </summary>
        /// <param name="hasShownEdge">if set to <c>true</c> [has shown edge].</param>
        public static void SaveHasShownMicrosoftEdge(bool hasShownEdge)
        {
            PriroNiaUserSettings.GetInstance().SetHasShownMicrosoftEdge(hasShownEdge);
        }

        /// <summary>
        /// Gets the option.
        /// </summary>
        /// <param name="optionName">the option name.</param>
        /// <returns>returns the result option or not</returns>
        public static bool GetOption(string optionName)
        {
            // Maps UI control ids to stored settings. The agree-term and migration-shortcut ids
            // both read the default privacy flag, the warranty id is always true, and an unknown
            // name gives false.
            if (optionName == Constants.CONTROL_ID_METRICOPT)
            {
                return AppMetricsManager.GetMetricsOptinStatus();
            }
            else if (optionName == Constants.CONTROL_ID_METRICSHOW)
            {
                return AppMetricsManager.GetMetricsOptinVisibility();
            }
            else if (optionName == Constants.CONTROL_ID_DROPBOXAGREETERM
                    || optionName == Constants.CONTROL_ID_MIGRATIONSHORTCUT)
            {
                return AppMetricsManager.IsDefaultPrivacyEnabled();
            }
            else if (optionName == Constants.CONTROL_ID_VANTAGE_TOOLBAR)
            {
                return PriroNiaUserSettings.GetInstance().GetVantageToolbar();
            }
            else if (optionName == Constants.CONTROL_ID_WARRANTY)
            {
                return true;
            }
            else if (optionName == Constants.CONTROL_ID_MICROSOFTEDGE_SHOWN)
            {
                return PriroNiaUserSettings.GetInstance().GetHasShownMicrosoftEdge();
            }
            return false;
        }

        /// <summary>
        /// Sets the metrics.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public static void SetMetrics(bool enable)
        {
            // Saves the opt-in choice and then switches collection in the metrics factory, so the
            // stored setting and the running state agree.
            AppMetricsManager.SaveMetricsOptinStatus(enable);
            MetricsFactory.GetInstance().SetMetricsEnabled(enable);
        }
        /// <summary>
        /// Creates or removes toolbar.
        /// </summary>
        /// <param name="create">if set to <c>false</c> [create].</param>
        public static void CreateOrRemoveToolbar(bool create)
        {
            // When the battery gauge package is missing, the UI is told and the stored preference
            // is left unchanged. Otherwise the preference is saved first and then the matching
            // show or hide shortcut is run.
            if (!AppManager.CheckIfIntalledBG())
            {
                SendNotifyToUI(Constants.BATTERY_GAUGE_NOT_INSTALL_EVENT, null);
                return;
            }
            PriroNiaUserSettings.GetInstance().SetVantageToolbar(create);
            AddVantageToolbar(create);
        }

        /// <summary>
        /// Operates the window.
        /// </summary>
        /// <param name="action">the action.</param>
        public static void OperateWindow(string action)
        {
            // Returns at once when there is no main window. The action itself runs later on the UI
            // thread through BeginInvoke, and an unknown action name does nothing.
            if (MainForm == null)
            {
                return;
            }
            MainForm.BeginInvoke(new MethodInvoker(() =>
            {
                // Checked again inside the callback because the form can go away between queuing
                // and running.
                if (MainForm == null)
                {
                    return;
                }
                if (action == "Close")
                {
                    // Closing from the welcome page first posts the opt event with true.
                    if (GetCurrentPage() == PageName.WelcomePage.ToString())
                    {
                        MetricsFactory.GetInstance().PostMetricsOptEventEx(true);
                    }
                    MainForm.ReadyToClose = true;
                    MainForm.Close();
                }
                else if (action == "Minimize")
                {
                    MainForm.WindowState = FormWindowState.Minimized;
                }
                else if (action == "Maximize")
                {
                    MainForm.WindowState = FormWindowState.Maximized;
                    MainForm.BringToFront();
                }
                else if (action == "Normal")
                {
                    // Restoring from another state shrinks the window to three quarters and places
                    // it at an eighth of the new size. For 1600x1000 this gives 1200x750 with Left
                    // 150 and Top 93. A window that is already normal is only brought to the
                    // front.
                    if (MainForm.WindowState != FormWindowState.Normal)
                    {
                        MainForm.Width = MainForm.Width * 3 / 4;
                        MainForm.Height = MainForm.Height * 3 / 4;
                        MainForm.Top = MainForm.Height / 8;
                        MainForm.Left = MainForm.Width / 8;
                        MainForm.WindowState = FormWindowState.Normal;
                    }
                    MainForm.BringToFront();
                }
            }));
        }

        /// <summary>
        /// Gets the subscription information.
        /// </summary>
        /// <returns>the subscription info.</returns>
        public static List<Tuple<string, string>> GetSubscriptionInfo()
        {
            // Returns null, not an empty list, when no subscription could be read; otherwise
            // returns one key/value tuple per AppSettingList entry, in list order.
            var subscriptionFile = GetSubscriptionFileContent();
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            if (subscriptionFile == null)
            {
                return null;
            }
            foreach (var item in subscriptionFile.AppSettingList)
            {
                result.Add(new Tuple<string, string>(item.Key, item.Value));
            }
            return result;
        }

        /// <summary>
        /// Determines whether modern preload is supported.
        /// </summary>
        /// <returns>returns the result</returns>
        public static bool IsModernPreloadSupported()
        {
            // Outside debug it blocks on the entitlement check; in debug it returns the fixed
            // IsEntitledOnDebug value instead.
            if (!ConfigurationAgent.OnDebug)
            {
                return ModernPreloadAgent.GetInstance().IsEntitledAsync().Result;
            }
            return ModernPreloadAgent.GetInstance().IsEntitledOnDebug;
        }

        /// <summary>
        /// Removes the app shortcut from the start menu.
        /// </summary>
        public static void RemoveFreFromStartMenu()
        {
            // The start menu shortcut is removed only when IsNewWindows is false.
            if (!NewWindowsHelper.IsNewWindows)
            {
                ShellAutomation.RemoveShortcut(Constants.AppName);
            }
        }

        /// <summary>
        /// Gets the ad policy state.
        /// </summary>
        /// <returns>the page names with their policy values.</returns>
        public static List<Tuple<string, string>> GetAdPolicyState()
        {
            return GetADPolicyValues();
        }

        /// <summary>
        /// Gets the current page.
        /// </summary>
        /// <returns>the current page name.</returns>
        public static string GetCurrentPage()
        {
            return PriroNiaUserSettings.GetInstance().GetCurrentPage();
        }

        /// <summary>
        /// Sets the current page.
        /// </summary>
        /// <param name="pageName">the page name.</param>
        public static void SetCurrentPage(string pageName)
        {
            PriroNiaUserSettings.GetInstance().SetCurrentPage(pageName);
        }

        #region private methods

        /// <summary>
        /// Adds the download and install.
        /// </summary>
        /// <param name="appId">the application identifier.</param>
        /// <param name="eventName">the event name.</param>
        /// <param name="json">the json string.</param>
        private static void AddDownloadAndInstall(string appId, string eventName = null, string json = null)
        {
            // Empty ids are ignored, and an id already in the dictionary is not queued again. The
            // entry is added before Task.Run so the background lambda can index it. The three
            // handlers are attached before the agent starts, so events raised at the start still
            // reach them.
            if (string.IsNullOrEmpty(appId))
            {
                return;
            }
            if (!downloadAndInstallApps.ContainsKey(appId))
            {
                DownloadAndInstallApp downloadApp = new DownloadAndInstallApp();
                downloadApp.progressEventName = eventName;
                downloadApp.downlaodAndInstallAgent = new DownloadAndInstall(appId);
                downloadAndInstallApps.TryAdd(appId, downloadApp);
                Task.Run(() =>
                {
                    downloadAndInstallApps[appId].downlaodAndInstallAgent.DownloadAndInstallResponseEvent += DownlaodAndInstallAgent_downloadAndInstallResponseEvent;
                    downloadAndInstallApps[appId].downlaodAndInstallAgent.DownloadAndInstallStatusEvent += DownlaodAndInstallAgent_downloadAndInstallStatusEvent;
                    downloadAndInstallApps[appId].downlaodAndInstallAgent.UpdateProgressValueEvent += DownlaodAndInstallAgent_updateProgressValueEvent;
                    // There are three start modes. The first id passes a token JSON built by
                    // FRETool, but only when json is non-empty. The second id only downloads.
                    // Every other id, including the first one without json, downloads and
                    // installs.
                    if (appId == "9420CBCD-9907-4B97-B2C7-65F688C060B3" && !string.IsNullOrEmpty(json))
                    {
                        downloadAndInstallApps[appId].downlaodAndInstallAgent.DownloadAndInstallApp(Evritra.WelcomeApp.Shared.Services.FRETool.GetInstance().CreateJsonWithToken(json));
                    }
                    else if (appId == "FCF9F618-10F4-4230-99DD-F9B1CCB316AF")
                    {
                        downloadAndInstallApps[appId].downlaodAndInstallAgent.DownLoadApp();
                    }
                    else
                    {
                        downloadAndInstallApps[appId].downlaodAndInstallAgent.DownloadAndInstallApp();
                    }
                });
            }
        }
        /// <summary>
        /// Routes progress by app id: one id only posts a start metric, two ids forward progress to
        /// the UI, and other ids and null responses are ignored.
        /// </summary>
        private static void DownlaodAndInstallAgent_updateProgressValueEvent(DownloadAndInstallAppComponentResponse response, DownloadAndInstallStatusDesc currentStatus)
        {
            if (response == null)
            {
                return;
            }
            if (response.AppID == "9420CBCD-9907-4B97-B2C7-65F688C060B3")
            {
                DropboxProgress_Callback(response);
            }
            else if (response.AppID == "FCF9F618-10F4-4230-99DD-F9B1CCB316AF" || response.AppID == "C1A14FFF-3E7E-4613-941B-0DA8C00C5EEF")
            {
                DownlaodAndInstallProgress_Callback(response, currentStatus);
            }
        }

        private static void DownlaodAndInstallAgent_downloadAndInstallStatusEvent(DownloadAndInstallStatusDesc currentStatus, string appId)
        {
        }

        /// <summary>
        /// Only responses for this id are examined; null responses and other ids are dropped.
        /// </summary>
        private static void DownlaodAndInstallAgent_downloadAndInstallResponseEvent(DownloadAndInstallAppComponentResponse response, DownloadAndInstallStatusDesc currentStatus)
        {
            if (response == null)
            {
                return;
            }
            if (response.AppID == "9420CBCD-9907-4B97-B2C7-65F688C060B3")
            {
                DropboxDownloadAndInstallResponse_Callback(response);
            }
        }

        /// <summary>
        /// Dropboxes the download and install response callback.
        /// </summary>
        /// <param name="response">the response.</param>
        private static void DropboxDownloadAndInstallResponse_Callback(DownloadAndInstallAppComponentResponse response)
        {
            // Posts a metric per outcome. On Success or SuccessPreloaded the install is confirmed
            // by asking DropboxAgent again, which posts success for a machine or user install and
            // failure otherwise. CantConnectServer and Inprogress post nothing. Any other status
            // posts a download failure and logs the status.
            if (response == null)
            {
                MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.DownloadAndInstallNoResponse).ToString(),
                    "No response was received from System Update plugin");
                AppLogger.Log(AppLogger.LogSeverity.Error, "Download and install Dropbox error: No response was received from System Update plugin");
                return;
            }

            AppLogger.Log(AppLogger.LogSeverity.Info, "Dropbox download status: {0} in DownloadAndInstallStatus_Callback",response.ResultStatus);
            
            if (response.ResultStatus == DoDownloadAndInstallResultStatus.Success || response.ResultStatus == DoDownloadAndInstallResultStatus.SuccessPreloaded)
            {
                var installStatus = DropboxAgent.Instance.GetDropboxInstallStatus();
                if (installStatus == DropboxAgent.DropboxInstallStatus.MachineInstalled || installStatus == DropboxAgent.DropboxInstallStatus.UserInstalled)
                {
                    MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.InstallDropboxSuccess).ToString(),
                    "Successfully installed Dropbox");
                }
                else
                {
                    MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.InstallDropboxFailed).ToString(),
                        "Failed to install Dropbox");
                    AppLogger.Log(AppLogger.LogSeverity.Error, "Install Dropbox error: Failed to install Dropbox");
                }
                
            }
            else if (response.ResultStatus != DoDownloadAndInstallResultStatus.CantConnectServer 
                && response.ResultStatus != DoDownloadAndInstallResultStatus.Inprogress)
            {
                MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.DownloadDropboxFailed).ToString(),
                    "Failed to download Dropbox");
                AppLogger.Log(AppLogger.LogSeverity.Error, "Download Dropbox error: " + response.ResultStatus);
            }
        }

        private static void DropboxProgress_Callback(DownloadAndInstallAppComponentResponse response)
        {
            // Only the StartToDoTask stage posts a metric; every other stage is ignored here.
            if (response.CurrentStatus == ProgressStatus.StartToDoTask)
            {
                MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.DownloadDropbox).ToString(),
                    "Start to download Dropbox");
            }
        }

        /// <summary>
        /// Sends the notify to user interface.
        /// </summary>
        /// <param name="eventName">the event name.</param>
        /// <param name="data">the data.</param>
        private static void SendNotifyToUI(string eventName, dynamic data)
        {
            // Does nothing without a main window; otherwise the notification is queued on the UI
            // thread, and the form is checked again when it runs.
            MainForm?.BeginInvoke(new MethodInvoker(() =>
            {
                if (MainForm != null)
                {
                    MainForm.NotifUI(eventName, data);
                }
            }));
        }

        /// <summary>
        /// Downlaods the and install progress callback.
        /// </summary>
        /// <param name="response">the response.</param>
        /// <param name="status">the status.</param>
        private static void DownlaodAndInstallProgress_Callback(DownloadAndInstallAppComponentResponse response, DownloadAndInstallStatusDesc status)
        {
            // Progress below 0.01 is not reported, and apps not queued through this class have no
            // stored event name, so they are skipped. The payload carries progress and status as
            // strings.
            if (response.Progress < 0.01)
            {
                return;
            }
            if (!downloadAndInstallApps.ContainsKey(response.AppID))
            {
                return;
            }
            DownloadAndInstallProgress progress = new DownloadAndInstallProgress();
            progress.progress = response.Progress.ToString();
            progress.status = status.ToString();
            progress.appId = response.AppID;
            if (downloadAndInstallApps.ContainsKey(response.AppID))
            {
                SendNotifyToUI(downloadAndInstallApps[response.AppID].progressEventName, progress);
            }
        }

        /// <summary>
        /// Determines whether the desktop shortcut of the specified app exists.
        /// </summary>
        /// <param name="appId">the application identifier.</param>
        /// <returns>
        ///   <c>true</c> if the shortcut exists; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsAppsShortcutExists(string appId)
        {
            // False when the id has no web link; otherwise checks for the desktop shortcut under
            // the full name built from the link's app name.
            var link = GetWebLink(appId);
            if (link == null)
            {
                return false;
            }
            return ShellAutomation.IsShortcutExists(ShellAutomation.GetFullName(link.strAppName));
        }

        /// <summary>
        /// Gets the web link.
        /// </summary>
        /// <param name="appid">the appid.</param>
        /// <returns>returns the web link</returns>
        private static WebLink GetWebLink(string appid)
        {
            // Returns null for an empty id or for an id WebLinkApps does not know, logging only
            // the second case.
            if (string.IsNullOrEmpty(appid))
            {
                return null;
            }
            WebLinkApps weblinkApps = new WebLinkApps();
            var item = weblinkApps.GetWebLink(appid);
            if (item == null)
            {
                AppLogger.Log(AppLogger.LogSeverity.Info, "can not create shortcut, wrong appid: {0}", appid);
                return null;
            }
            return item;
        }

        /// <summary>
        /// Creates the application apps ForYou shortcut.
        /// </summary>
        /// <param name="appid">The application identifier.</param>
        private static void CreateAppsForYouShortCut(string appid)
        {
            // The shortcut is created only when name, link and icon are all non-empty; otherwise
            // the three values are logged.
            var item = GetWebLink(appid);
            if (item == null)
            {
                return;
            }
            var link = item.GetLink();
            var icon = item.GetIconPath();
            if (!string.IsNullOrEmpty(item.strAppName) && !string.IsNullOrEmpty(link) && !string.IsNullOrEmpty(icon))
            {
                ShellAutomation.CreateUrlShortcutToDesktop(item.strAppName, link, icon);
            }
            else
            {
                AppLogger.Log(AppLogger.LogSeverity.Info, "can not create shortcut, some para is empty, appname:" + item.strAppName + ", link:" + link + ", icon:" + icon);
            }
        }

        /// <summary>
        /// Creates the warranty shortcut.
        /// </summary>
        private static void CreateWarrantyShortcuts()
        {
            // create warranty shortcut
            string warrantyShortcutName = resource.GetString("WARRANTY_SHORTCUT_TEXT", System.Globalization.CultureInfo.CurrentUICulture);
            // Icons are taken from the shortcut folder under Environment.CurrentDirectory, so the
            // icon path depends on the process working directory. The warranty link is empty when
            // no serial number is available, and the shortcut is still created with it.
            string warrantyLink = GenerateWarrantyLink();
            string iconPath = @"Assets\html\assets\images\shortcut\";
            string warrantyIconLocation = Environment.CurrentDirectory + "\\" + iconPath + "Warranty.ico";
            ShellAutomation.CreateUrlShortcutToDesktop(warrantyShortcutName, warrantyLink, warrantyIconLocation);

            // create support shortcut
            string supportShortcutName = resource.GetString("SUPPORT_SHORTCUT_TEXT", System.Globalization.CultureInfo.CurrentUICulture);
            string supportLink = "https://support.example";
            string supportIconLocation = Environment.CurrentDirectory + "\\" + iconPath + "Support.ico";
            ShellAutomation.CreateUrlShortcutToDesktop(supportShortcutName, supportLink, supportIconLocation);
        }

        /// <summary>
        /// Creates the legion game shop shortcut.
        /// </summary>
        /// <param name="url">the specified url.</param>
        private static void CreateGameShopShortcut(string url)
        {
            // Uses the same icon-folder rule as the warranty shortcuts and passes url through
            // unchanged.
            string gameShopShortcutName = resource.GetString("GAMESHOP_SHORTCUT_TEXT", System.Globalization.CultureInfo.CurrentUICulture);
            string iconPath = @"Assets\html\assets\images\shortcut\";
            string iconLocation = Environment.CurrentDirectory + "\\" + iconPath + "legion_game_shop.ico";
            ShellAutomation.CreateUrlShortcutToDesktop(gameShopShortcutName, url, iconLocation);
        }

        /// <summary>
        /// Generates the warranty link.
        /// </summary>
        /// <returns>returns the url</returns>
        private static string GenerateWarrantyLink()
        {
            // Blocks on the serial-number task through Result. A null or empty serial gives an
            // empty link; otherwise the serial fills the sn query parameter.
            var serialNumberFetchTask = ModernPreloadAgent.GetInstance().GetSerialNumberAsync();
            Task.Run(async () => { return await serialNumberFetchTask; });
            
            string url = "";
            string serialNumber = serialNumberFetchTask.Result;
            if (!string.IsNullOrEmpty(serialNumber))
            {
                url = string.Format("https://pcsupport.example/warrantylookup?sn={0}&upgrade&cid=all:apps:bbvxcy&utm_source=PriroNia&utm_medium=Text_Link&utm_campaign=Warranty",
                    serialNumber);
            }
            return url;

        }

        /// <summary>
        /// Adds the vantage toolbar.
        /// </summary>
        /// <param name="add">if set to <c>true</c> [add].</param>
        private static string AddVantageToolbar(bool add)
        {
            string vantagePath;
            // Picks the package folder for the OS bitness and runs ShowBatteryGauge.lnk or
            // HideBatteryGauge.lnk when that file exists; a missing file does nothing. The file
            // name is appended directly, so the expanded path must end with a separator. The
            // returned string is always empty.
            if (Environment.Is64BitOperatingSystem)
            {
                vantagePath = Environment.ExpandEnvironmentVariables(Evritra.WelcomeApp.Shared.Constants.EvritraBatteryGaugePackagePath64);
            }
            else
            {
                vantagePath = Environment.ExpandEnvironmentVariables(Evritra.WelcomeApp.Shared.Constants.EvritraBatteryGaugePackagePath32);
            }
            if (add)
            {
                if (File.Exists(vantagePath + "ShowBatteryGauge.lnk"))
                {
                    Process.Start(vantagePath + "ShowBatteryGauge.lnk");
                }
            }
            else
            {
                if (File.Exists(vantagePath + "HideBatteryGauge.lnk"))
                {
                    Process.Start(vantagePath + "HideBatteryGauge.lnk");
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the subscription file content.
        /// </summary>
        /// <returns>returns the subscription file content</returns>
        private static PriroNiaSubscription GetSubscriptionFileContent()
        {
            // Runs the subscription fetch on the thread pool and blocks on it. The token cancels
            // after 60000 ms, and the result may be null.
            PriroNiaSubscription result = null;
            using (CancellationTokenSource networkTimeoutSource = new CancellationTokenSource(60000))
            {
                NetworkAgent networkAgent = new NetworkAgent();
                var subscriptionAgent = Evritra.WelcomeApp.Shared.Services.SubscriptionManager.GetInstance(networkAgent);
                result = Task.Run(async () => { return await subscriptionAgent.GetSubscriptionAsync(networkTimeoutSource.Token); }).Result;
            }
            return result;
        }
        /// <summary>
        /// get ad policy value from script file
        /// </summary>
        /// <returns>return result from script</returns>
        private static List<Tuple<string, string>> GetADPolicyValues()
        {
            // Produces one tuple per PageName value, in enum order, with both the page name and
            // its policy status lowercased.
            List<Tuple<string, string>> adPolicyList = new List<Tuple<string, string>>();

            foreach (PageName pageName in System.Enum.GetValues(typeof(PageName)))
            {
                ADPolicyStatus result = PriroNiaHelp.GetPageEnableValueFromADPolicy(pageName.ToString());

                adPolicyList.Add(new Tuple<string,string>(pageName.ToString().ToLowerInvariant(), result.ToString().ToLowerInvariant()));
            }

            return adPolicyList;
        }
        
        /// <summary>
        /// this function is used to do open microsoft edge action
        /// </summary>
        /// <returns>return true or false</returns>
        public static bool OpenMicrosoftEdgeInFre()
        {
            bool ret = false;
            try
            {
                // Registry.GetValue gives null for a missing key and the "" default for a missing
                // value. Only a value whose text is "1" yields true, and read errors are logged
                // and give false.
                var edgeValue = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Evritra\\EvritraFirstRunExperience", Constants.OPEN_MICROSOFTEDGE_REG, "")?.ToString();
                if (edgeValue == "1")
                {
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                AppLogger.Log(AppLogger.LogSeverity.Error, "OpenMiscroSoftEdge: Cannot get registry value. {0}", ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// when launch welcome 
        /// </summary>
        /// <returns>returns the result</returns>
        public static BlockReason LaunchWelcomerFilter()
        {
            // Blocks on the shared launch filter and returns its BlockReason.
            return welcomeLaunchFilter.ExecuteAsync().Result;
        }

        /// <summary>
        /// Maps the download and install status to application install status.
        /// </summary>
        /// <param name="status">the status.</param>
        /// <returns>returns the result</returns>
        private static AppInstallStatus MapDownloadAndInstallStatus(DownloadAndInstallStatusDesc status)
        {
            // The installing state also maps to Downloading, so the UI shows one in-progress state
            // until success. Failures, none and any unlisted value leave NotInstall.
            AppInstallStatus installstatus = AppInstallStatus.NotInstall;
            switch (status)
            {
                case DownloadAndInstallStatusDesc.downloading:
                case DownloadAndInstallStatusDesc.downloadSuccess:
                    installstatus = AppInstallStatus.Downloading;
                    break;
                case DownloadAndInstallStatusDesc.installing:
                    installstatus = AppInstallStatus.Downloading;
                    break;
                case DownloadAndInstallStatusDesc.installSuccess:
                case DownloadAndInstallStatusDesc.downloadAndInstallSuccess:
                    installstatus = AppInstallStatus.Installed;
                    break;
                case DownloadAndInstallStatusDesc.downloadFail:
                case DownloadAndInstallStatusDesc.installFail:
                case DownloadAndInstallStatusDesc.none:
                    installstatus = AppInstallStatus.NotInstall;
                    break;
                default:
                    break;
            }
            return installstatus;
        }

        /// <summary>
        /// Gets the machine information asynchronous.
        /// </summary>
        /// <returns>machine information.</returns>
        private static async Task<Evritra.Modern.CoreTypes.Contracts.SystemInformation.MachineInformation> GetMachineInformationAsync()
        {
            // The token cancels the lookup after 60 seconds; the using block disposes it only
            // after the awaited call has returned.
            using (CancellationTokenSource networkTimeoutSource = new CancellationTokenSource(60000))
            {
                return await MachineInformationManager.GetInstance().GetMachineInformationAsync(networkTimeoutSource.Token);
            }
        }

        #endregion

        /// <summary>
        /// Gets the evritra id currrent state.
        /// </summary>
        /// <returns>returns the result</returns>
        public static EvritraIDResult GetEvritraIdState()
        {
            // When signed in, returns status alreadySignedIn with user name, first and last name;
            // otherwise returns status none with the names left unset.
            EvritraIDResult result = new EvritraIDResult();

            if (Evritra.WelcomeApp.Shared.Services.SSO.EvritraIDSSOEx.GetInstance().HasSignedIn())
            {
                result.status = EvritraIDStatus.alreadySignedIn.ToString();
                result.userName = Evritra.WelcomeApp.Shared.Services.SSO.EvritraIDSSOEx.GetInstance().GetUserName();
                result.firstName = Evritra.WelcomeApp.Shared.Services.SSO.EvritraIDSSOEx.GetInstance().GetFirstName();
                result.lastName = Evritra.WelcomeApp.Shared.Services.SSO.EvritraIDSSOEx.GetInstance().GetLastName();
            }
            else
            {
                result.status = EvritraIDStatus.none.ToString();
            }

            return result;
        }

        /// <summary>
        /// Shows the evritra identifier dialog.
        /// </summary>
        public static void ShowEvritraIdDialog()
        {
            // Does nothing without a main window. Otherwise it shows the sign-in dialog modally on
            // the UI thread, posts a metric for the outcome, and sends the result through
            // EVRITRA_ID_STATUS_EVENT.
            if (MainForm == null)
            {
                return;
            }
            MainForm.BeginInvoke(new MethodInvoker(() =>
            {
                EvritraIDStatus evritraIDStatus = EvritraIDStatus.none;
                string error = String.Empty;

                using (LIDSignInForm loginDialog = new LIDSignInForm())
                {
                    loginDialog.ShowDialog();
                    evritraIDStatus = loginDialog.evritraIDStatus;
                    error = loginDialog.error;
                }

                EvritraIDResult result = new EvritraIDResult();
                result.status = evritraIDStatus.ToString();
                if (evritraIDStatus == EvritraIDStatus.success)
                {
                    MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.EvritraIDSuccess).ToString(), "Evritra ID login success");
                    result.userName = Evritra.WelcomeApp.Shared.Services.SSO.EvritraIDSSOEx.GetInstance().GetUserName();
                    result.firstName = Evritra.WelcomeApp.Shared.Services.SSO.EvritraIDSSOEx.GetInstance().GetFirstName();
                    result.lastName = Evritra.WelcomeApp.Shared.Services.SSO.EvritraIDSSOEx.GetInstance().GetLastName();
                }
                else if (evritraIDStatus == EvritraIDStatus.failed)
                {
                    MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.EvritraIDFailed).ToString(), "Evritra ID login failed");
                    // The dialog's own error text is used first; when it is empty, the SSO last
                    // error is used. The internetDisconnect case posts the failed code but sets no
                    // error text.
                    result.error = error != string.Empty ? error : Evritra.WelcomeApp.Shared.Services.SSO.EvritraIDSSOEx.GetInstance().GetSSOLastError();
                }
                else if (evritraIDStatus == EvritraIDStatus.internetDisconnect)
                {
                    MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.EvritraIDFailed).ToString(), "Evritra ID login failed");
                }
                else if (evritraIDStatus == EvritraIDStatus.userCancel)
                {
                    MetricsFactory.GetInstance().PostLogErrorEvent(((int)ErrorCode.EvritraIDCancel).ToString(), "Evritra ID login cancel");
                }
                if (MainForm != null)
                {
                    MainForm.NotifUI(Constants.EVRITRA_ID_STATUS_EVENT, result);
                }
            }));
        }

        /// <summary>
        /// Uninstalls the fre.
        /// </summary>
        public static void UninstallFre()
        {
            PriroNiaHelp.StartUninstallTask();
        }

        /// <summary>
        /// Determines whether [is mc afee registered].
        /// </summary>
        /// <returns>returns the result</returns>
        public static bool IsMcAfeeRegistered()
        {
            bool registered = false;
            try
            {
                // Registered means a non-empty Email value. A missing key gives null and a missing
                // value gives "", and both count as not registered. A value that is not a string
                // makes the cast throw, which is logged and reported as false.
                string mcAfeeRegistrationEmail = (string)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\PartnerShared\\EVRITRA\\registration", "Email", "");
                if (mcAfeeRegistrationEmail != null && !mcAfeeRegistrationEmail.Equals(""))
                {
                    registered = true;
                }
            }
            catch (Exception ex)
            {
                AppLogger.Log(AppLogger.LogSeverity.Error, "IsMcAfeeRegistered: Cannot get registry value. {0}", ex.Message);
            }
            return registered;
        }

        /// <summary>
        /// Determines whether [is mc afee supported].
        /// </summary>
        /// <returns>returns the result</returns>
        public static bool IsMcAfeeSupported()
        {
            bool supported = false;
            try
            {
                string releaseName = null;
                // On a 64-bit OS the 64-bit registry view is read first, then Registry.GetValue is
                // tried when that is empty. A release such as "wss16.0.27" loses its prefix,
                // splits into 16, 0 and 27, and is compared with mcAfeeVersion. Fewer than three
                // parts gives false, and non-numeric parts throw, are logged, and give false.
                if (Environment.Is64BitOperatingSystem)
                {
                    releaseName = Evritra.WelcomeApp.Shared.Services.SSO.Registry.HKLM.X64.GetStr("Software\\Mcafee\\MSC", "ReleaseName");
                }
                if (string.IsNullOrEmpty(releaseName))
                {
                    releaseName = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Mcafee\\MSC", "ReleaseName", "");
                }
                if (!string.IsNullOrEmpty(releaseName) && releaseName.StartsWith("wss"))
                {
                    var versions = releaseName.Substring(3).Split('.');
                    if (versions.Length >= 3)
                    {
                        supported = new Version(int.Parse(versions[0]), int.Parse(versions[1]), int.Parse(versions[2])) >= mcAfeeVersion;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.Log(AppLogger.LogSeverity.Error, "IsMcAfeeSupported: Cannot get registry value. {0}", ex.Message);
            }
            return supported;
        }

        /// <summary>
        /// Determines whether [is skip mc afee].
        /// </summary>
        /// <returns>returns the result</returns>
        public static bool IsSkipMcAfee()
        {
            IntPtr ptr = IntPtr.Zero;
            NativeAPI.Wow64DisableWow64FsRedirection(ref ptr);
            bool skipMcAfee = !File.Exists(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "OOBE", "Info"), "userchoices.xml"));
            NativeAPI.Wow64RevertWow64FsRedirection(ptr);

            return skipMcAfee;
        }
        /// <summary>
        /// Registers the mc afee.
        /// </summary>
        /// <param name="email">The email.</param>
        public static void RegisterMcAfee(string email)
        {
            // set mcafeeregistration reg
            try
            {
                // Stores the email as a string and a DWORD flag of 1 under the registration key. A
                // failure is logged, and the event-log step below still runs.
                Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\PartnerShared\\EVRITRA\\registration", "Email", email, RegistryValueKind.String);
                Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\PartnerShared\\EVRITRA\\registration", "PriroNia", 1, RegistryValueKind.DWord);
            }
            catch (Exception ex)
            {
                AppLogger.Log(AppLogger.LogSeverity.Error, "RegisterMcAfee: Cannot set registry value. {0}", ex.Message);
            }

            try
            {
                // Writes an UpdateUserChoicesXML information entry only when the event source is
                // registered; otherwise it logs an error.
                if (EventLog.SourceExists(Evritra.WelcomeApp.Shared.Constants.EventSourceName))
                {
                    using (EventLog eventLog = new EventLog(Evritra.WelcomeApp.Shared.Constants.EventLogName, ".", Evritra.WelcomeApp.Shared.Constants.EventSourceName))
                    {
                        eventLog.WriteEntry("UpdateUserChoicesXML", EventLogEntryType.Information, 0);
                    }
                }
                else
                {
                    AppLogger.Log(AppLogger.LogSeverity.Error, "RegisterMcAfee: Event source not exist.");
                }
            }
            catch (Exception ex)
            {
                AppLogger.Log(AppLogger.LogSeverity.Error, "RegisterMcAfee: Cannot launch scheduled task PriroNiaTask. {0}", ex.Message);
            }
        }

        /// <summary>
        /// Sets the segment.
        /// </summary>
        /// <param name="segment">The segment.</param>
        public static void SetSegment(string segment)
        {
            // Stored as a string value through the 32-bit current-user registry view.
            Evritra.WelcomeApp.Shared.Services.SSO.Registry.HCUR.X86.Set(Constants.VANTAGE_SERVICE_REG, Constants.SEGMENT_REG, segment, RegistryValueKind.String);
        }

        /// <summary>
        /// Gets the segment.
        /// </summary>
        /// <returns></returns>
        public static string GetSegment()
        {
            // A missing value gives an empty string rather than null.
            var segment = Evritra.WelcomeApp.Shared.Services.SSO.Registry.HCUR.X86.Get(Constants.VANTAGE_SERVICE_REG, Constants.SEGMENT_REG);
            if (segment == null)
            {
                return string.Empty;
            }
            return segment.ToString();
        }

        /// <summary>
        /// Sets the auto launch.
        /// </summary>
        /// <param name="isAutoLaunch">The bool value.</param>
        public static void SetLaunchAfterUpdate(bool isAutoLaunch)
        {
            SettingsInRegistryHelper.LaunchAfterUpdated = isAutoLaunch;
        }

        /// <summary>
        /// Gets the version of Vantage
        /// </summary>
        /// <returns>the companion version</returns>
        public static string GetVantageVersion()
        {
            return AppMetricsManager.GetCompanionVersion();
        }
    }
}
