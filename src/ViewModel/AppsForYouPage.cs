/*
 * Handles the apps page's download, cancel and create requests. Each request carries one app id,
 * or several ids joined by semicolons, in protocol.value. Downloads start on pool threads. Each
 * id's downloader is kept in a map so a later cancel can reach it and a repeated download reuses
 * it. Desktop shortcuts are built from the web-link table, with icons under an icons folder in the
 * user's roaming application data.
 */
using System;
using System.Collections.Generic;
using Evritra.WelcomeApp.Shared.Services;
using Newtonsoft.Json; //Json.net Library
using Evritra.WelcomeApp.Shared.Help;
using System.Threading.Tasks;
using System.IO;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Evritra.WelcomeApp.Shared.Utilities;
using Evritra.Modern.Utilities.Services.Logging;

namespace PriroNia.ViewModel
{
    public class AppsForYouPage : IPageBaseClass
    {
        private WebLinkApps webApps = new WebLinkApps();
        /// <summary>
        /// Keyed by app id. An entry is added on the first download request for that id and removed
        /// only when that id is cancelled.
        /// </summary>
        private Dictionary<String, DownloadAndInstall> downloadAndInstallApps = new Dictionary<String, DownloadAndInstall>();
        private string ResourcePath { get; set; }

        public AppsForYouPage()
        {
            className = Constants.PAGES_NAME_APPSFORYOUPAGE;
            //get icon resources path
            ResourcePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Evritra\PriroNia\icons");
        }

        /// <summary>
        /// A known id reuses its stored downloader and calls DownloadAndInstallApp on it again. A
        /// new id gets a fresh downloader, which is stored before its task starts. Either way the
        /// method returns at once, the download runs on a pool thread, and no JSON argument is
        /// passed.
        /// </summary>
        private void AddDownload(string appID)
        {
            if (downloadAndInstallApps.ContainsKey(appID))
            {
                //continue download the apps, because the apps downloaded breakoff
                DownloadAndInstall download = downloadAndInstallApps[appID];
                Task.Run(() => { download.DownloadAndInstallApp(appID, null); });
            }
            else
            {
                DownloadAndInstall download = new DownloadAndInstall();
                //start to download the App
                downloadAndInstallApps.Add(appID, download);
                Task.Run(() => { download.DownloadAndInstallApp(appID, null); });
            }
        }
        /// <summary>
        /// An unknown id is only logged. A known id has its download cancelled and its entry
        /// dropped, so a later download for the same id starts with a new downloader.
        /// </summary>
        private void CancelDownload(string appID)
        {
            if (downloadAndInstallApps.ContainsKey(appID))
            {
                downloadAndInstallApps[appID].CancelDownloadAndInstall();
                downloadAndInstallApps.Remove(appID);
                Logger.Log(Logger.LogSeverity.Info, "AppsforYou Page has canceled the apps download. Appid:" + appID);
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Info, "can not find the app in AppsForYou. Appid:" + appID);
            }
        }
        /// <summary>
        /// Splitting with RemoveEmptyEntries skips empty pieces, so the value "a;;b;" starts
        /// exactly two downloads, for a and b. A value without a semicolon is used whole as one id.
        /// Any exception is logged with the page name and not rethrown.
        /// </summary>
        public override void OnDownload(InteractionProtocolInUI protocol)
        {
            //jsfunction app_install( id )
            try
            {
                //check if should download apps
                if (!string.IsNullOrEmpty(protocol.value))
                {
                    Logger.Log(Logger.LogSeverity.Info, "start download the apps. Appid:" + protocol.value);
                    //download the apps
                    if (protocol.value.IndexOf(";") != -1)
                    {
                        string[] apps = protocol.value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string app in apps)
                        {
                            AddDownload(app);
                        }
                    }
                    else
                    {
                        AddDownload(protocol.value);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "OnDownload method throws an exception, error:" + ex.Message + ", page:" + this.className);
            }
        }

        /// <summary>
        /// Ids are parsed the same way as in OnDownload, but there is no try/catch here, so an
        /// exception thrown while creating a shortcut leaves this method.
        /// </summary>
        public override void OnCreate(InteractionProtocolInUI protocol)
        {
            //Create the icon(s) on the desktop
            if (!string.IsNullOrEmpty(protocol.value))
            {
                Logger.Log(Logger.LogSeverity.Info, "start create the app shortcut on desktop. Appid:" + protocol.value);
                if (protocol.value.IndexOf(";") != -1)
                {
                    string[] apps = protocol.value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string app in apps)
                    {
                        CreateShortCut(app);
                    }
                }
                else
                {
                    CreateShortCut(protocol.value);
                }
            }


        }
        /// <summary>
        /// An unknown id, or a link lacking a name, URL or icon path, is logged and produces no
        /// shortcut. Otherwise the name, URL, icon and the icons folder are handed to
        /// ShellAutomation.
        /// </summary>
        private void CreateShortCut(string appid)
        {
            WebLink link = webApps.GetWebLink(appid);
            if (link == null)
            {
                Logger.Log(Logger.LogSeverity.Info, "can not create shortcut, wrong appid: {0}", appid);
                return;
            }
            string url = link.GetLink();
            string icon = link.GetIconPath();
            if (!string.IsNullOrEmpty(link.strAppName) && !string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(icon))
            {
                ShellAutomation.CreateUrlShortcutToDesktop(link.strAppName, url, icon, ResourcePath);
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Info, "can not create shortcut, some para is empty, appname:" + link.strAppName + ", link:" + url + ", icon:" + icon);
            }
        }
        /// <summary>
        /// The path is built from the process's current directory, so it depends on where the
        /// process was started. Example: current directory C:\App and "x.png" give
        /// C:\App\Assets\html\assets\img\x.png.
        /// </summary>
        private string getIconFullPath(string iconName)
        {
            string path = @"Assets\html\assets\img\";
            return Environment.CurrentDirectory + @"\" + path + iconName;
        }

        /// <summary>
        /// The request is logged before the empty check, so even an empty cancel leaves a log line.
        /// Ids are split the same way as in OnDownload.
        /// </summary>
        public override void OnCancel(InteractionProtocolInUI protocol)
        {
            try
            {
                Logger.Log(Logger.LogSeverity.Info, "JS side canceled the Apps download task. Appid:" + protocol.value);
                if (!string.IsNullOrEmpty(protocol.value))
                {
                    //cancel the apps download
                    if (protocol.value.IndexOf(";") != -1)
                    {
                        string[] apps = protocol.value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string app in apps)
                        {
                            CancelDownload(app);
                        }
                    }
                    else
                    {
                        CancelDownload(protocol.value);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "OnCancel method throws an exception, error:" + ex.Message + ", page:" + this.className);
            }
        }
    }
}
