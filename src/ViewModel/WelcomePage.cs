/*
 * Handles the welcome page's UI click messages. It records the metrics opt-in choice, puts a
 * warranty link shortcut on the desktop, and shows or hides the battery gauge toolbar. The
 * constructor sets the page name and the icon folder under roaming AppData, and registers the
 * metrics button. OnClicked then routes each message by protocol.id through separate checks. The
 * warranty branch parses a JSON value and builds a lookup link from the machine serial number,
 * which it blocks to fetch.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Evritra.Modern.ImController.InteractionProtocol;
using Evritra.Modern.Utilities.Services.Logging;
using PriroNia.Model;
using Evritra.WelcomeApp.Shared.Help;
using Evritra.WelcomeApp.Shared.Utilities;
using System.Diagnostics;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Evritra.WelcomeApp.Shared.Services;
using Newtonsoft.Json.Linq;
using Logger = Evritra.Modern.Utilities.Services.Logging.Logger;

namespace PriroNia.ViewModel
{
    public class WelcomePage : IPageBaseClass
    {
        /// <summary>
        /// Icon folder under roaming AppData, passed as the last argument to
        /// CreateUrlShortcutToDesktop.
        /// </summary>
        private string ResourcePath
        {
            get;
            set;
        }

        public WelcomePage()
        {
            className = Constants.PAGES_NAME_WELCOMEPAGE;
            ResourcePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Evritra\\PriroNia\\icons");

            lRegisterList.Add(Constants.CONTROLS_NAME_METRICSBUTTON);
        }

        /// <summary>
        /// The checks are separate ifs rather than else-ifs. An empty value returns from the whole
        /// method, so no later check runs for that message.
        /// </summary>
        public override void OnClicked(InteractionProtocolInUI protocol)
        {
            if(protocol.id == Constants.CONTROL_ID_METRICOPT)
            {
                if (string.IsNullOrEmpty(protocol.value))
                {
                    return;
                }
                else
                {
                    // Only the exact string "true" enables metrics; "True" or "1" disables them.
                    bool bEnableMetrics = (protocol.value == "true") ? true : false;
                    // The choice is saved first, then applied to the metrics instance already
                    // running.
                    AppMetricsManager.SaveMetricsOptinStatus(bEnableMetrics);
                    MetricsFactory.GetInstance().SetMetricsEnabled(bEnableMetrics);
                    Logger.Log(Logger.LogSeverity.Info, $"class name:{className}, function:OnClicked, operation:{Constants.CONTROL_ID_METRICOPT},bEnableMetrics:{bEnableMetrics}");
                }
            }

            if (protocol.id == Constants.CONTROL_ID_WELCOME_VANTAGEWARRANTY)
            {
                if (string.IsNullOrEmpty(protocol.value))
                {
                    return;
                }
                else
                {
                    // JObject.Parse throws on text that is not a JSON object, and nothing here
                    // catches it.
                    var messageValue = JObject.Parse(protocol.value);
                    // A JSON boolean true becomes "True" through ToString, so {"check":true}
                    // passes, while the string "true" or a missing key does not.
                    bool isChecked = messageValue?.GetValue("check")?.ToString() == "True";
                    if (AppManager.GetShowOrHideWarrantyCheckbox() && isChecked)
                    {
                        string warrantyShortcutText = messageValue?.GetValue("warranty")?.ToString();
                        string supportShortcutText = messageValue?.GetValue("support")?.ToString();
                        CreateWarrantyShortcuts(warrantyShortcutText, supportShortcutText);
                    }
                }
            }

            // Only for the toolbar click: without the battery gauge it sends the not-installed
            // event back on the same protocol object and skips the toolbar step.
            if (protocol.id == Constants.CONTROL_ID_WELCOME_VANTAGETOOLBAR && !AppManager.CheckIfIntalledBG())
            {
                protocol.callback = GenerateSpecialEvent.callbackName;
                // The value carries the enum's integer and evt carries its name.
                protocol.value = ((int)GenerateSpecialEvent.SpecialEventName.BatteryGaugeNotInstalled).ToString();
                protocol.evt = GenerateSpecialEvent.SpecialEventName.BatteryGaugeNotInstalled.ToString();
                SendNotifyUIToJS(protocol);
                return;
            }
            
            if (protocol.id == Constants.CONTROL_ID_WELCOME_VANTAGETOOLBAR)
            {
                if (string.IsNullOrEmpty(protocol.value))
                {
                    return;
                }
                else
                {
                    // The setting is stored before the toolbar is changed, using the same
                    // exact-"true" rule as the metrics choice.
                    bool value = protocol.value == "true" ? true : false;
                    PriroNiaUserSettings.GetInstance().SetVantageToolbar(value);
                    AddVantageToolbar(value);
                }
            }


        }

        /// <summary>
        /// Picks the battery gauge folder by OS bitness and launches its Show or Hide shortcut
        /// through the shell. If the shortcut is missing, nothing happens. It always returns an
        /// empty string.
        /// </summary>
        private string AddVantageToolbar(bool add)
        {
            string lbgDir;

            if (Environment.Is64BitOperatingSystem)
            {
                lbgDir = Environment.ExpandEnvironmentVariables(Evritra.WelcomeApp.Shared.Constants.EvritraBatteryGaugePackagePath64);
            }
            else
            {
                lbgDir = Environment.ExpandEnvironmentVariables(Evritra.WelcomeApp.Shared.Constants.EvritraBatteryGaugePackagePath32);
            }

            if (add)
            {
                // Plain concatenation, so the expanded folder path must end with a separator.
                if (File.Exists(lbgDir + "ShowBatteryGauge.lnk"))
                {
                    Process.Start(lbgDir + "ShowBatteryGauge.lnk");
                }
            }
            else
            {
                if (File.Exists(lbgDir + "HideBatteryGauge.lnk"))
                {
                    Process.Start(lbgDir + "HideBatteryGauge.lnk");
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string when no serial number comes back, and the caller still uses that
        /// value.
        /// </summary>
        private string GenerateWarrantyLink()
        {
            var getsNTask = ModernPreloadAgent.GetInstance().GetSerialNumberAsync();
            Task.Run(async () =>
            {
                return await getsNTask;
            });
            string warrantyUrl = "";
            // Result blocks this thread until the serial number task finishes, and a faulted task
            // throws AggregateException here.
            string strSN = getsNTask.Result;
            if (!string.IsNullOrEmpty(strSN))
            {
                // The serial number goes in as the sn query parameter.
                warrantyUrl = string.Format("https://pcsupport.example/warrantylookup?sn={0}&upgrade&cid=all:apps:bbvxcy&utm_source=PriroNia&utm_medium=Text_Link&utm_campaign=Warranty", strSN);
            }

            return warrantyUrl;
        }

        private void CreateWarrantyShortcuts(string warrantyShortcutText, string supportShortcutText)
        {
            // Falls back to "My Warranty" when the UI sends no label.
            string warrantyShortcutInnerText = !string.IsNullOrEmpty(warrantyShortcutText) ? warrantyShortcutText : "My Warranty";
            string warrantyUrl = GenerateWarrantyLink();
            string relativeIconPath = @"Assets\html\assets\img\";
            // Built from the process working directory; for C:\App this gives
            // C:\App\Assets\html\assets\img\Warranty.ico.
            string warrantyIconPath = System.Environment.CurrentDirectory + "\\" + relativeIconPath + "Warranty" + ".ico";
            ShellAutomation.CreateUrlShortcutToDesktop(warrantyShortcutInnerText,
                                                       warrantyUrl,
                                                       warrantyIconPath,
                                                       ResourcePath);

        }
    }
}
