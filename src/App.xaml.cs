/*
 * Starts the app as a single instance, or runs uninstall cleanup when launched with /uninstall.
 * OnStartup sets up logging and metrics first, then either takes the uninstall path or checks a
 * named mutex through canStartUp. Only a first instance reaches base.OnStartup, configuration
 * loading, open metrics and shortcut creation. A second instance brings the window titled PriroNia
 * to the front and shuts down. The uninstall path and the duplicate path both set
 * bExistAnotherProgram, which MainWindow_Closing reads so it can skip its close prompt and
 * metrics.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.WelcomeApp.Shared.Utilities;
using Microsoft.Win32;

namespace PriroNia
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Held in a static field so the mutex stays referenced, and owned by the first instance,
        /// for as long as the process runs.
        /// </summary>
        private static Mutex mMutex;
        /// <summary>
        /// Set by both early-exit paths; MainWindow_Closing returns at once when it is true.
        /// </summary>
        public static bool bExistAnotherProgram;

        [DllImport("user32", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string cls, string win);
        [DllImport("user32.dll", SetLastError = true)]
        static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        private bool canStartUp()
        {
            //Init mutex for app avoid multiple lunch with LIG.
            var assembly = Assembly.GetExecutingAssembly();
            var assemblyName = assembly.GetName();
            // The doubled braces are escapes, so the name is Local\ followed by the GUID and the
            // assembly name, each in braces, e.g. Local\{G}{N}. The Local\ prefix limits the mutex
            // to the current session.
            var mutexName = string.Format(CultureInfo.InvariantCulture, "Local\\" + "{{{0}}}{{{1}}}", assembly.GetType().GUID, assemblyName.Name);
            bool createdNew;
            // initiallyOwned is true, so when createdNew comes back true this process owns the
            // mutex. False means another process in the session created it first.
            mMutex = new Mutex(true, mutexName, out createdNew);
            if (!createdNew)
            {
                // The lookup uses the window title only. If no such window exists yet, the
                // duplicate still shuts down without switching.
                IntPtr mainWnd = FindWindow(null, "PriroNia");
                if (mainWnd != IntPtr.Zero)
                {
                    SwitchToThisWindow(mainWnd, true);
                }

                bExistAnotherProgram = true;
                Logger.Log(Logger.LogSeverity.Info, "There is already a program running, we can't launch two identical programs.");
                Application.Current.Shutdown();
                return false;
            }
            return true;
        }

        private void PostUninstallRequestToImc()
        {
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);

            try
            {
                const string keyName = @"SOFTWARE\Policies\Evritra\ImController\Plugins\EvritraFirstRunExperiencePackage";
                // The key is opened writable so SetValue can succeed, and a missing key is
                // created. Errors such as lacking rights go to the catch and are only logged.
                RegistryKey imcKey = localKey.OpenSubKey(keyName, true);
                if (imcKey == null)
                {
                    imcKey = localKey.CreateSubKey(keyName);
                }

                imcKey?.SetValue("Imc-Block", 1);
                imcKey?.Close();
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Cannot create imc uninstall key:{0}", ex.Message);
            }
            finally
            {
                localKey.Close();
            }
        }

        private bool IsUnInstallTask(StartupEventArgs args)
        {
            // Matches the exact, case-sensitive argument /uninstall anywhere in the list; null
            // args give false.
            return (args?.Args != null && args.Args.Contains(@"/uninstall"));
        }

        public void RunUninstallProcess()
        {
            Logger.Log(Logger.LogSeverity.Info, "PriroNia Uninstall...");
            AppMetricsManager.PostUninstallMetrics();
            ShellAutomation.RemoveShortcut(Constants.AppName);
            PostUninstallRequestToImc();
            Application.Current.Shutdown();
            bExistAnotherProgram = true;
        }

        protected override async void OnStartup(StartupEventArgs args)
        {
            try
            {
                Logger.Setup(new Logger.Configuration() { IsEnabled = true, LogIdentifier = "PriroNia" });
                AppMetricsManager.InitMetricsOptinStatus();
                // Checked before the mutex, so an uninstall run neither needs nor takes the
                // single-instance lock.
                if (IsUnInstallTask(args))
                {
                    RunUninstallProcess();
                    return;
                }
                Logger.Log(Logger.LogSeverity.Info, "PriroNia start...");
                //check duplicate process, the only one process
                if (false == canStartUp())
                {
                    return;
                }
                // Reached only by the first instance; both early returns skip the Startup event
                // that base.OnStartup raises.
                base.OnStartup(args);
                BootStrap.LoadConfigurationAgent();
                AppMetricsManager.PostOpenActionMetrics(args.Args);          
                ShellAutomation.CheckAndCreateShortcut(Environment.CurrentDirectory, Constants.AppFileName, Constants.AppName);               
            }
            catch (Exception ex)
            {
                // Any failure during startup is logged by its message only and is not rethrown.
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }
    }
}
