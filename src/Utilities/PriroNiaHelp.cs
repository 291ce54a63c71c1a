/*
 * Reads page-enable switches from the configuration service and from a machine policy registry
 * key, and runs the uninstall steps. The configuration readers treat only the exact string "false"
 * as off, and the policy reader maps a registry value to a three-state status. A private helper
 * starts a program elevated.
 */
using Evritra.Modern.CoreTypes;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.WelcomeApp.Shared;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Evritra.WelcomeApp.Shared.Services;
using Evritra.WelcomeApp.Shared.Services.SSO;
using Evritra.WelcomeApp.Shared.Services.WCA;
using Evritra.WelcomeApp.Shared.Utilities;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PriroNia.Utilities
{
    public enum ADPolicyStatus
    {
        NotConfig = 0,
        Enabled = 1,
        Disabled = 2
    }

    public class PriroNiaHelp
    {
        /// <summary>
        /// The comparison is exact and case-sensitive, so "False", "" or any other text yields
        /// true.
        /// </summary>
        public static async Task<bool> GetPageEnableValue(string keyName)
        {
            bool bEnable = true;
            string strValue = await ConfigurationAgent.GetInstance().GetStringSettingAsync(keyName);
            if (strValue.Equals("false"))
            {
                bEnable = false;
            }

            return bEnable;
        }

        /// <summary>
        /// Three-way version: "false" gives false, an empty string gives null, and anything else
        /// gives true.
        /// </summary>
        public static async Task<bool?> GetPageEnableNullableValue(string keyName)
        {
            bool? bEnable = true;
            string strValue = await ConfigurationAgent.GetInstance().GetStringSettingAsync(keyName);
            if (strValue.Equals("false"))
            {
                bEnable = false;
            }
            else if (strValue.Equals(""))
            {
                bEnable = null;
            }
            return bEnable;
        }

        /// <summary>
        /// A value above 0 gives Enabled and 0 or below gives Disabled; a missing value, or one
        /// that cannot be converted such as "abc", gives NotConfig because the exception is
        /// swallowed.
        /// </summary>
        public static ADPolicyStatus GetPageEnableValueFromADPolicy(string keyName)
        {
            ADPolicyStatus enable = ADPolicyStatus.NotConfig;

            try
            {
                object valueObj = Registry.HKLM.Get("SOFTWARE\\Policies\\Evritra\\EvritraFirstRunExperience", keyName);
                if (null != valueObj)
                {
                    int regValue = Convert.ToInt32(valueObj);
                    enable = (regValue > 0) ? ADPolicyStatus.Enabled : ADPolicyStatus.Disabled;
                }
            }
            catch
            {
            }

            return enable;
        }

        /// <summary>
        /// The runas verb with shell execute asks Windows to start the program elevated; a refused
        /// prompt or a missing file throws, which is logged and turned into false.
        /// </summary>
        private static bool ExecuteAsAdmin(string exePath, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = exePath;
            info.UseShellExecute = true;
            info.Verb = "runas";
            info.Arguments = args;

            try
            {
                Process process = new Process();
                process.StartInfo = info;
                return process.Start();
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Exception, "An error occur when startting prironia with uninstall task: {0}", ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Steps run in order: post uninstall metrics, remove the app shortcut, write an
        /// UninstallFRE entry to the event log when its source is registered, then exit the
        /// application.
        /// </summary>
        public static void StartUninstallTask()
        {
            Logger.Log(Logger.LogSeverity.Exception, "PriroNia Uninstall...");
            //post Metrics Events
            AppMetricsManager.PostUninstallMetrics();

            ShellAutomation.RemoveShortcut(Constants.AppName);
            try
            {
                // Event-log errors are only logged, so they never prevent Application.Exit from
                // running.
                if (EventLog.SourceExists(Evritra.WelcomeApp.Shared.Constants.EventSourceName))
                {
                    using (EventLog appLog = new EventLog(Evritra.WelcomeApp.Shared.Constants.EventLogName, ".", Evritra.WelcomeApp.Shared.Constants.EventSourceName))
                    {
                        appLog.WriteEntry("UninstallFRE", EventLogEntryType.Information, 0);
                    }
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Warning, "StartUninstallTask: Event source not exist.");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Warning, "StartUninstallTask: Cannot launch scheduled task PriroNiaTask. {0}", ex.Message);
            }

            Application.Exit();
        }
    }
}
