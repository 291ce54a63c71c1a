/*
 * Tests of the CoreWrapper handlers: each test writes registry values, settings, files or
 * environment variables, calls a handler directly, and checks its answer or the state it leaves
 * behind. Handlers get their arguments as a name-to-value dictionary built by A, and boolean
 * answers are read through B and Opt. Tests that need page events or a process exit drive a
 * PageHarness instead. The constructor and Dispose clear the same state, so each test starts and
 * ends without the keys, files and log entries these tests create.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Evritra.WelcomeApp.Shared.Filters;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Newtonsoft.Json.Linq;
using PriroNia.Utilities;
using Xunit;
using static Microsoft.Win32.Registry;

namespace PriroNia.Tests
{
    /// <summary>The device, settings and McAfee handlers the page calls through CoreWrapper.</summary>
    public class DeviceSettingsTests : IDisposable
    {
        /// <summary>
        /// Registry constants hold full key names with the hive prefix, the form Registry.SetValue
        /// and GetValue take; Drop uses the prefix to pick LocalMachine or CurrentUser.
        /// </summary>
        private const string LM = @"HKEY_LOCAL_MACHINE\", CU = @"HKEY_CURRENT_USER\", App = @"SOFTWARE\Evritra\EvritraFirstRunExperience";
        private const string Bios = LM + @"HARDWARE\DESCRIPTION\System\BIOS", Policy = LM + @"SOFTWARE\Policies\Evritra\EvritraFirstRunExperience";
        private const string WinNT = LM + @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", Geo = CU + @"Control Panel\International\Geo";
        private const string Telemetry = LM + @"SOFTWARE\Policies\Microsoft\Windows\DataCollection", Segment = CU + @"SOFTWARE\Evritra\VantageService";
        private const string TelemetrySetting = LM + @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\DataCollection";
        private const string RunOnce = CU + @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", McAfee = CU + @"Software\PartnerShared";
        private const string Vantage = LM + @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EvritraVantage", Msc = LM + @"Software\Mcafee\MSC";
        /// <summary>
        /// The trailing backslash lets a package family name be appended; Drop trims it before
        /// deleting.
        /// </summary>
        private const string Families = CU + @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Families\";
        /// <summary>
        /// The toolbar test points ProgramFiles(x86) at this temp folder, and Dispose deletes the
        /// folder.
        /// </summary>
        private static readonly string Gauge = Path.Combine(Path.GetTempPath(), "DeviceSettingsTests-pf86");
        private static readonly string Choices = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "OOBE", "Info", "userchoices.xml");
        private static readonly string Subscription = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "subscription-test.txt");
        /// <summary>
        /// Field initializers run before the constructor body, so the UI culture is captured before
        /// the constructor's Dispose call, and every later Dispose restores it.
        /// </summary>
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

        [Fact]
        public void NetworkStateIsAnsweredAndAChangeReachesThePage()
        {
            // A default route with a gateway is internet access.
            bool expected = File.ReadAllLines("/proc/net/route").Skip(1).Select(l => l.Split('\t')).Any(f => f[1] == "00000000" && f[2] != "00000000");
            Assert.Equal(expected, CoreWrapper.IsNetworkConnected(A()));
            using (var page = new PageHarness())
            {
                page.Call("getCurrentPage");
                // Ip returns false when the ip command fails, such as without the capability named
                // in the message.
                Assert.True(Ip("add"), "a real network change needs CAP_NET_ADMIN");
                try
                {
                    // Adding a loopback address leaves the default route unchanged, so the pushed
                    // value must equal the one computed before.
                    Assert.Equal(expected, (bool)page.Event("NetworkChanged")["data"]);
                }
                finally
                {
                    // The address is removed in finally so a failed assertion does not leave it on
                    // the interface.
                    Ip("del");
                }
            }
        }

        [Fact]
        public void MachineInfoAndWarrantyCheckboxComeFromBiosGamingTagRegionAndCulture()
        {
            SetValue(Bios, "SystemManufacturer", "EVRITRA");
            SetValue(Bios, "SystemSerialNumber", "PF3KX9Q2");
            SetValue(Bios, "SystemProductName", "21AHCTO1WW");
            SetValue(LM + App, "GamingTag", 1);
            SetValue(Geo, "Name", "BR");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-BR");
            var info = (MachineInfo)CoreWrapper.GetMachineInfo(A());
            // Region comes from the Geo Name value, Language from the thread's UI culture and Mtm
            // from SystemProductName.
            Assert.Equal("True True PF3KX9Q2 BR pt-BR 21AHCTO1WW", $"{info.IsEvritra} {info.IsGaming} {info.SerialNumber} {info.Region} {info.Language} {info.Mtm}");
            Assert.True(B(CoreWrapper.IsWarrantyCheckboxShow));

            // Dropping the app key removes GamingTag, so IsGaming turns False along with the
            // manufacturer change.
            Drop(LM + App);
            SetValue(Bios, "SystemManufacturer", "Other Inc.");
            info = (MachineInfo)CoreWrapper.GetMachineInfo(A());
            Assert.Equal("False False", $"{info.IsEvritra} {info.IsGaming}");
            Assert.False(B(CoreWrapper.IsWarrantyCheckboxShow));
        }

        [Fact]
        public void MetricsOfTheThreeTypesAreRecordedOnlyWhileOptedIn()
        {
            // The page sends each metric as one data object; value is null for page views.
            Action<string, string, string> send = (type, name, value) => CoreWrapper.SendMetrics(A("data",
                JObject.FromObject(new { page = "WelcomePage", name, type, value, context = "ctx" })));
            CoreWrapper.SetMetrics(A("enable", false));
            send("AppPageViewed", "WelcomePage", null);
            // While opted out, even a page view writes no metrics line.
            Assert.Empty(Machine.MetricsLines());

            CoreWrapper.SetMetrics(A("enable", true));
            Assert.True(Opt("MetricOpt"));
            send("AppPageViewed", "WelcomePage", null);
            send("AppItemValueSelected", "Features.WelcomePage.next", "clicked");
            send("AppItemValueSelected", "Features.WelcomePage.back", "clicked");
            send("AppLogError", "Install failed", "1203");
            send("SomethingElse", "x", "y");
            var events = Machine.MetricsLines().Select(l => l.Split('\t')).ToList();
            // Column 1 of each line is the recorded event type: AppPageViewed maps to AppPageView,
            // AppItemValueSelected to AppItemValue, AppLogError to LogError, and the unknown
            // SomethingElse type writes nothing. The MetricsOpt line from opting in is second.
            Assert.Equal("AppPageView MetricsOpt AppItemValue AppItemValue LogError", string.Join(" ", events.Select(e => e[1])));
            // Column 2 is JSON; a page view carries an empty timeSinceOobe and passes context
            // through.
            Assert.Contains("\"name\":\"WelcomePage\",\"timeSinceOobe\":\"\",\"context\":\"ctx\"", events[0][2]);
            Assert.Contains("\"name\":\"Features.WelcomePage.next\",\"value\":\"clicked\"", events[2][2]);
            // For AppLogError the metric's name becomes message and its value becomes errorCode.
            Assert.Contains("\"errorCode\":\"1203\",\"message\":\"Install failed\"", events[4][2]);
        }

        [Fact]
        public void EachOptionAnswersFromItsOwnFact()
        {
            // Nope is no known option and is expected to answer False.
            var names = new[] { "MetricOpt", "MetricShow", "DropboxAgreeTerm", "MigrationShortcut", "VantageToolbar", "Warranty", "MicrosoftEdgeShown", "Nope" };
            Func<string> options = () => string.Join(" ", names.Select(Opt));
            SetValue(CU + App, "MetricsOptIn", 1);
            SetValue(LM + App, "MetricsOptInVisibility", 0);
            SetValue(Telemetry, "AllowTelemetry", 3);
            SetValue(CU + App, "VantageToolbar", 1);
            SetValue(CU + App, "HasShownMicrosoftEdge", 1);
            // MetricOpt is True from MetricsOptIn 1 and MetricShow False from a visibility of 0.
            // DropboxAgreeTerm and MigrationShortcut are True with AllowTelemetry 3 under the
            // policy key. Warranty is True with no value set for it.
            Assert.Equal("True False True True True True True False", options());

            Drop(CU + App, LM + App, Telemetry);
            SetValue(TelemetrySetting, "AllowTelemetry", 1);
            // With the keys gone, MetricShow turns True, and DropboxAgreeTerm and
            // MigrationShortcut turn False with AllowTelemetry 1 under the other key. Warranty
            // stays True.
            Assert.Equal("False True False False False True False False", options());
        }

        [Fact]
        public void PageSegmentEdgeRunOnceAndLaunchAfterUpdateAreKeptInTheRegistry()
        {
            CoreWrapper.SetCurrentPage(A("currentPage", "DropBoxPage"));
            // An empty page name leaves the stored page as it was.
            CoreWrapper.SetCurrentPage(A("currentPage", ""));
            Assert.Equal("DropBoxPage", GetValue(CU + App, "CurrentPage", null));
            SetValue(CU + App, "CurrentPage", "AllDonePage");
            Assert.Equal("AllDonePage", CoreWrapper.GetCurrentPage(A()));

            // With no segment stored, GetSegment answers an empty string.
            Assert.Equal("", CoreWrapper.GetSegment(A()));
            CoreWrapper.SetSegment(A("segment", "Gaming"));
            Assert.Equal("Gaming", GetValue(Segment, "PriroNiaSegment", null));
            Assert.Equal("Gaming", CoreWrapper.GetSegment(A()));

            CoreWrapper.SaveHasShownMicrosoftEdge(A("hasShownEdge", true));
            Assert.True(Opt("MicrosoftEdgeShown"));
            // Saving hasShownEdge does not make OpenMicrosoftEdgeInFre true; that answer follows
            // the machine-wide string value "1".
            Assert.False(B(CoreWrapper.OpenMicrosoftEdgeInFre));
            SetValue(LM + App, "OpenMicrosoftEdge", "1");
            Assert.True(B(CoreWrapper.OpenMicrosoftEdgeInFre));

            CoreWrapper.SetRunOnce(A());
            // RunOnce gets a quoted executable path followed by /uninstall.
            Assert.EndsWith("PriroNia.exe\" /uninstall", (string)GetValue(RunOnce, "PriroNia", null));
            CoreWrapper.SetLaunchAfterUpdate(A("isAutoLaunch", true));
            // LaunchAfterUpdated is stored as the integer 1 or 0.
            Assert.Equal(1, GetValue(CU + App, "LaunchAfterUpdated", null));
            CoreWrapper.SetLaunchAfterUpdate(A("isAutoLaunch", false));
            Assert.Equal(0, GetValue(CU + App, "LaunchAfterUpdated", null));
        }

        [Fact]
        public void NewWindowsFollowsTheBuildAndBatteryTheListedPowerSupplies()
        {
            // Build 22631 counts as new Windows and 19045 does not.
            SetValue(WinNT, "CurrentBuildNumber", "22631");
            Assert.True(B(CoreWrapper.IsNewWindows));
            SetValue(WinNT, "CurrentBuildNumber", "19045");
            Assert.False(B(CoreWrapper.IsNewWindows));

            const string supplies = "/sys/class/power_supply";
            // A battery is any power supply whose sysfs type file reads Battery; with no
            // power_supply folder the expected answer is false.
            bool battery = Directory.Exists(supplies) && Directory.GetDirectories(supplies)
                .Any(d => File.Exists(d + "/type") && File.ReadAllText(d + "/type").Trim() == "Battery");
            Assert.Equal(battery, CoreWrapper.IsSupportPinBatteryGaugePackage(A()));
        }

        [Fact]
        public void ToolbarNeedsTheBatteryGaugeElseTheChoiceIsSaved()
        {
            // With no ShowBatteryGauge shortcut under Evritra\BatteryGauge in this folder,
            // creating the toolbar sends BatteryGaugeNotInstalled and leaves the option unset.
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", Gauge);
            using (var page = new PageHarness())
            {
                // Sent without waiting for the reply: Call would pass over an event that comes first.
                page.Send("{\"handler\":\"createOrRemoveToolbar\",\"args\":{\"create\":true},\"id\":0}");
                Assert.NotNull(page.Event("BatteryGaugeNotInstalled"));
                Assert.False(Opt("VantageToolbar"));

                // Mono runs an executable shortcut file itself, as the shell opens a shortcut.
                string link = Path.Combine(Gauge, "Evritra", "BatteryGauge", "ShowBatteryGauge.lnk"), shown = Path.Combine(Gauge, "shown");
                Directory.CreateDirectory(Path.GetDirectoryName(link));
                File.WriteAllText(link, "#!/bin/sh\ntouch \"" + shown + "\"\n");
                // The script must be executable for it to run when the shortcut is opened.
                Process.Start("chmod", "+x \"" + link + "\"").WaitForExit();
                Assert.Null(page.Call("createOrRemoveToolbar", new { create = true })["error"]);
                Assert.True(Opt("VantageToolbar"));
                // Opening the shortcut is not awaited, so the test polls up to 100 times at 100
                // ms, about 10 s, for the file the script touches.
                for (int i = 0; i < 100 && !File.Exists(shown); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.True(File.Exists(shown));
                Assert.Null(page.Call("createOrRemoveToolbar", new { create = false })["error"]);
                Assert.False(Opt("VantageToolbar"));
                // Removing the toolbar must not report the missing gauge; half a second passes
                // with no such event.
                Assert.Null(page.Event("BatteryGaugeNotInstalled", 500));
            }
        }

        [Fact]
        public void AdPolicyGivesOneEntryPerPageAndTheLaunchFilterFollowsMachineAndPolicy()
        {
            // The four values test a 1, a 0, a -1 and a string; a page with no value is the fifth
            // case.
            SetValue(Policy, "WelcomePage", 1);
            SetValue(Policy, "DropBoxPage", 0);
            SetValue(Policy, "McafeeOfferPage", -1);
            SetValue(Policy, "AllDonePage", "on");
            var policy = ((List<Tuple<string, string>>)CoreWrapper.GetAdPolicyState(A())).ToDictionary(t => t.Item1, t => t.Item2);
            // There is exactly one entry per PageName member, keyed by its lower-case name.
            Assert.Equal(Enum.GetNames(typeof(PageName)).Select(n => n.ToLowerInvariant()), policy.Keys);
            // 1 reads enabled, 0 and -1 read disabled, and both the string value and a missing
            // value read notconfig.
            Assert.Equal("enabled disabled disabled notconfig notconfig",
                string.Join(" ", new[] { "welcomepage", "dropboxpage", "mcafeeofferpage", "alldonepage", "evritraidpage" }.Select(p => policy[p])));

            // With no manufacturer set, the machine check blocks before policy is looked at.
            Assert.Equal(BlockReason.NotEvritraMachine, CoreWrapper.LaunchFilter(A()));
            SetValue(Bios, "SystemManufacturer", "Evritra");
            Assert.Equal(BlockReason.None, CoreWrapper.LaunchFilter(A()));
            SetValue(Policy, "WelcomePage", 0);
            // Turning WelcomePage off by policy blocks the launch once the machine check passes.
            Assert.Equal(BlockReason.DisabledByPolicy, CoreWrapper.LaunchFilter(A()));
        }

        [Fact]
        public void VersionAndPackagesComeFromTheRegistrySubscriptionKeyAndEntitlementFromSettings()
        {
            // With no uninstall key, the version is an empty string.
            Assert.Equal("", CoreWrapper.GetVantageVersion(A()));
            SetValue(Vantage, "DisplayName", "Evritra Vantage Service");
            SetValue(Vantage, "DisplayVersion", "3.8.23.0");
            Assert.Equal("3.8.23.0", CoreWrapper.GetVantageVersion(A()));

            // Writing an empty default value creates the family subkey, which is what
            // CheckAppInstall looks for.
            SetValue(Families + "E0469640.EvritraVantage_k1h2ywk1493x8", "", "");
            Assert.True(B(CoreWrapper.CheckAppInstall, "packagename", "E0469640.EvritraVantage_k1h2ywk1493x8"));
            Assert.False(B(CoreWrapper.CheckAppInstall, "packagename", "Other.App_8wekyb3d8bbwe"));

            // SubscriptionFile is a name relative to the application folder, the same path as
            // Subscription.
            Machine.Settings("Dropbox.AppKey=k3y", "OnDebug=true", "Entitled=true", "SubscriptionFile=subscription-test.txt");
            // While the subscription file is absent, the answer is null.
            Assert.Null(CoreWrapper.GetSubscriptionInfo(A()));
            File.WriteAllLines(Subscription, new[] { "# plan", "Tier = Premium", "Region=US" });
            // A line starting with # is skipped and spaces around = are trimmed, so "Tier =
            // Premium" gives the pair Tier and Premium.
            Assert.Equal(new[] { Tuple.Create("Tier", "Premium"), Tuple.Create("Region", "US") }, (List<Tuple<string, string>>)CoreWrapper.GetSubscriptionInfo(A()));
            // The key is looked up under the Dropbox. prefix, and a setting that is not present
            // answers an empty string.
            Assert.Equal("k3y", CoreWrapper.GetDropboxControlKey(A("key", "AppKey")));
            Assert.Equal("", CoreWrapper.GetDropboxControlKey(A("key", "AppSecret")));
            Assert.False(B(CoreWrapper.IsModernPreloadSupported));
        }

        [Fact]
        public void McAfeeSupportFollowsTheReleaseVersionRule()
        {
            var answers = new[] { "wss16.0.27", "wss16.0.26", "wss16.1.0", "wss17.0.3.5", "wss15.9.99", "wss16.0", "wss16.x.30", "mss16.0.30", "" }
                .Select(name => { SetValue(Msc, "ReleaseName", name); return CoreWrapper.IsMcAfeeSupported(A()); });
            Assert.Equal("True False True True False False False False False", string.Join(" ", answers));
        }

        [Fact]
        public void McAfeeRegistrationIsStoredAndLoggedAndSkipFollowsTheOobeChoices()
        {
            // The event log is set up before registering so the registration entry is kept.
            UseEventLog(true);
            Assert.False(B(CoreWrapper.IsMcAfeeRegistered));
            // An empty email registers nothing.
            CoreWrapper.RegisterMcAfee(A("email", ""));
            Assert.False(B(CoreWrapper.IsMcAfeeRegistered));
            CoreWrapper.RegisterMcAfee(A("email", "ana@example.org"));
            Assert.True(B(CoreWrapper.IsMcAfeeRegistered));
            // Registration stores the email and a PriroNia value of 1 under the
            // EVRITRA\registration subkey.
            Assert.Equal("ana@example.org 1", GetValue(McAfee + @"\EVRITRA\registration", "Email", null) + " " + GetValue(McAfee + @"\EVRITRA\registration", "PriroNia", null));
            // Only the successful registration writes an entry.
            Assert.Equal(new[] { "UpdateUserChoicesXML" }, LoggedEntries());

            // Skipping is answered true while userchoices.xml is absent and false once it exists.
            Assert.True(B(CoreWrapper.IsSkipMcAfee));
            Directory.CreateDirectory(Path.GetDirectoryName(Choices));
            File.WriteAllText(Choices, "<UserChoices/>");
            Assert.False(B(CoreWrapper.IsSkipMcAfee));
        }

        [Fact]
        public void UninstallPostsMetricsRemovesTheShortcutLogsAndExits()
        {
            // The shortcut sits in the roaming Start Menu Programs folder.
            string shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Windows", "Start Menu", "Programs", "PriroNia.url");
            Directory.CreateDirectory(Path.GetDirectoryName(shortcut));
            File.WriteAllText(shortcut, "[InternetShortcut]\r\nURL=file:///PriroNia.exe\r\n");
            CoreWrapper.SetMetrics(A("enable", true));
            UseEventLog(true);
            using (var page = new PageHarness())
            {
                // Closing asks the page first; the page answers by closing the window.
                page.Send("{\"handler\":\"uninstallFre\",\"args\":{},\"id\":0}");
                Assert.NotNull(page.Event("CloseWindow"));
                page.Send("{\"handler\":\"operateWindow\",\"args\":{\"action\":\"Close\"}}");
                // The test waits up to 20 s for the app process to end.
                Assert.True(page.Exited(20000));
            }
            // Metrics were enabled, so uninstalling records AppUninstall before exit.
            Assert.Contains(Machine.MetricsLines(), l => l.Contains("\tAppUninstall\t"));
            Assert.False(File.Exists(shortcut));
            Assert.Equal(new[] { "UninstallFRE" }, LoggedEntries());
        }

        public DeviceSettingsTests()
        {
            // Clearing in the constructor also removes state left by a run that ended before its
            // Dispose.
            Dispose();
        }

        /// <summary>Each test starts and ends without the facts these tests set.</summary>
        public void Dispose()
        {
            CoreWrapper.SetMetrics(A("enable", false));
            // DeleteSubKeyTree gets false, so keys that do not exist are skipped without an
            // exception.
            Drop(Bios, LM + App, CU + App, Policy, WinNT, Geo, Telemetry, TelemetrySetting, Segment, RunOnce, McAfee, Vantage, Msc, Families);
            Thread.CurrentThread.CurrentUICulture = culture;
            // Calling Settings with no lines clears any settings a test gave.
            Machine.Settings();
            UseEventLog(false);
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", null);
            // Metrics are disabled above before the metrics file is deleted.
            File.Delete(MetricsFactory.MetricsFilePath);
            File.Delete(Subscription);
            File.Delete(Choices);
            if (Directory.Exists(Gauge))
            {
                Directory.Delete(Gauge, true);
            }
        }

        /// <summary>
        /// The handler's answer is cast to bool, so a handler that returns anything else throws
        /// InvalidCastException.
        /// </summary>
        private static bool B(Func<Dictionary<string, object>, object> handler, params object[] nameValue)
        {
            return (bool)handler(A(nameValue));
        }

        private static bool Opt(string option)
        {
            return B(CoreWrapper.GetOption, "option", option);
        }

        /// <summary>
        /// Arguments come as name, value pairs, so an odd count throws IndexOutOfRangeException at
        /// the last name, and a repeated name keeps its last value.
        /// </summary>
        private static Dictionary<string, object> A(params object[] nameValue)
        {
            var args = new Dictionary<string, object>();
            for (int i = 0; i < nameValue.Length; i += 2)
            {
                args[(string)nameValue[i]] = nameValue[i + 1];
            }
            return args;
        }

        private static void Drop(params string[] keys)
        {
            foreach (var key in keys)
            {
                (key.StartsWith(LM) ? LocalMachine : CurrentUser).DeleteSubKeyTree(key.Substring(key.IndexOf('\\') + 1).TrimEnd('\\'), false);
            }
        }

        /// <summary>Adds or removes an address of the loopback interface: a real network change.</summary>
        private static bool Ip(string action)
        {
            // UseShellExecute false runs the ip command directly, without a shell.
            var info = new ProcessStartInfo("ip", "addr " + action + " 127.84.52.7/32 dev lo") { UseShellExecute = false };
            using (var ip = Process.Start(info))
            {
                ip.WaitForExit();
                // An exit code of 0 means the address change was made.
                return ip.ExitCode == 0;
            }
        }

        /// <summary>Mono keeps an event log where MONO_EVENTLOG_TYPE names one; the source as an installer registers it.</summary>
        private static void UseEventLog(bool on)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "eventlog-tests");
            // The local: form puts the log in a folder under the user profile; null turns the
            // setting off.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", on ? "local:" + folder : null);
            if (on)
            {
                EventLog.CreateEventSource("PriroNia", "Application");
            }
            else if (Directory.Exists(folder))
            {
                // Deleting the folder discards earlier entries, so LoggedEntries in the next test
                // sees only its own.
                Directory.Delete(folder, true);
            }
        }

        private static string[] LoggedEntries()
        {
            using (var log = new EventLog("Application"))
            {
                // Only entries from the PriroNia source count, and their messages are compared.
                return log.Entries.Cast<EventLogEntry>().Where(e => e.Source == "PriroNia").Select(e => e.Message).ToArray();
            }
        }
    }
}
