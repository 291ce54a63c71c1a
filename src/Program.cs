/*
 * Starts the app. OnStartup sets up logging and metrics opt-in, enforces a single instance, loads
 * configuration and records the open action. It also checks the shortcut when IsNewWindows is
 * false. Main then runs MainForm until it closes and records the close action. A second instance
 * brings the running window forward and exits without showing a form.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Evritra.Modern.Utilities.Services.Logging;
using Evritra.WelcomeApp.Shared.Services;
using Evritra.WelcomeApp.Shared.Utilities;

using PriroNia.Forms;
using PriroNia.Utilities;

namespace PriroNia
{
    internal static class Program
    {
        /// <summary>
        /// A static field keeps the mutex alive for the process lifetime, so its name stays claimed
        /// until exit.
        /// </summary>
        private static Mutex mMutex;

        [STAThread]
        static void Main(string[] args)
        {
            if (OnStartup(args))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm());
                AppMetricsManager.PostCloseActionMetrics();
            }
        }

        private static bool CanStartUp()
        {
            var runningAssembly = Assembly.GetExecutingAssembly();
            var assemblyName = runningAssembly.GetName();
            // Local\ scopes the name to the current session. The doubled braces print literal
            // braces, giving Local\{guid}{name}.
            var identifier = string.Format(CultureInfo.InvariantCulture, "Local\\{{{0}}}{{{1}}}", runningAssembly.GetType().GUID, assemblyName.Name);

            bool created;
            // Because initiallyOwned is true, created comes back false when another process
            // already holds this name.
            mMutex = new Mutex(true, identifier, out created);
            if (!created)
            {
                var window = NativeAPI.FindWindow(null, Constants.AppName);
                if (window != IntPtr.Zero)
                {
                    NativeAPI.SwitchToThisWindow(window, true);
                }

                Logger.Log(Logger.LogSeverity.Info, "There is already a program running, we can't launch two identical programs.");
                Application.Exit();
                return false;
            }
            return true;
        }

        private static bool OnStartup(string[] args)
        {
            try
            {
                Logger.Setup(new Logger.Configuration()
                {
                    IsEnabled = true,
                    LogIdentifier = "PriroNia",
                });

                AppMetricsManager.InitMetricsOptinStatus();

                Logger.Log(Logger.LogSeverity.Info, "PriroNia start...");

                if (!CanStartUp())
                {
                    return false;
                }

                BootStrap.LoadConfigurationAgent();
                AppMetricsManager.PostOpenActionMetrics(args);

                if (!NewWindowsHelper.IsNewWindows)
                {
                    ShellAutomation.CheckAndCreateShortcut(Environment.CurrentDirectory, Constants.AppFileName, Constants.AppName);
                }
            }
            catch(Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, e.Message);
            }
            // Any exception above is only logged and true is still returned, so a failed
            // configuration or metrics step does not stop the app.
            return true;
        }
    }

    public static class BootStrap
    {
        public static void LoadConfigurationAgent()
        {
            try
            {
                // The result is discarded, and any exception is ignored without being logged.
                ConfigurationAgent.GetInstance();
            }
            catch (Exception)
            {
            }
        }
    }
}
