/*
 * Tests of the program's app handling run against this machine's registry, desktop and home
 * folder. Each test prepares Uninstall entries, BIOS or region values, catalogue files and
 * settings, drives CoreWrapper directly or through a PageHarness page, and then checks the files,
 * registry, log and metrics that result. Catalogue points the CatalogFolder and DownloadFolder
 * settings at a work folder. SetUninstallEntry and UninstallEntryScript write the per-user
 * Uninstall entry that marks an app as installed, and InNewStart runs a body in a fresh AppDomain.
 * Each test removes the registry keys and files it wrote in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Evritra.WelcomeApp.Shared.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PriroNia.Utilities;
using Xunit;

namespace PriroNia.Tests
{
    public class AppsTests
    {
        /// <summary>
        /// App ids of the catalogue; the tests use them as the appId or guid of each call and as
        /// folder names under Catalog and Downloads.
        /// </summary>
        private const string Migration = "FCF9F618-10F4-4230-99DD-F9B1CCB316AF";
        private const string AmazonMusic = "C1A14FFF-3E7E-4613-941B-0DA8C00C5EEF";
        private const string Dropbox = "9420CBCD-9907-4B97-B2C7-65F688C060B3";
        private const string YouTube = "DEAD1C72-6025-41C7-9E0F-6087772D80F9";
        private const string Alexa = "67CC05D3-1EA9-4E2D-B574-9F1140DC75BD";
        /// <summary>
        /// Uninstall ends with a backslash so a display name can be appended directly, e.g.
        /// Uninstall + "Dropbox".
        /// </summary>
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string Bios = @"HARDWARE\DESCRIPTION\System\BIOS";
        private const string Geo = @"Control Panel\International\Geo";
        private static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        /// <summary>
        /// Holds the catalogue, the downloads and the programs faked by the tests; Folder recreates
        /// its subfolders empty on each use.
        /// </summary>
        private static readonly string Work = Path.Combine(Home, "AppsTests");
        private static readonly string Desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

        [Fact]
        public void OpenStartsTheShellWithAddressesAndAmazonMusicForItsApp()
        {
            // Each address the shell is opened with is expected as one line of this file; deleting
            // it first lets the line counts below start at zero.
            string explorerLog = Path.Combine(Home, ".explorer.log");
            File.Delete(explorerLog);
            string program = Path.Combine(Folder("AmazonMusic"), "Amazon Music.exe");
            // A shell script that writes "<program>.ran" when run, so the test can see the app was
            // started without anything staying open; chmod makes it executable.
            File.WriteAllText(program, "#!/bin/sh\necho ran > \"$0.ran\"\n");
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            try
            {
                using (var page = new PageHarness())
                {
                    // An empty category or data opens nothing.
                    page.Call("open", new { category = "", data = "https://www.example.com/" });
                    page.Call("open", new { category = "html", data = "" });
                    // Waiting for the log to exist before the next open keeps the two calls from
                    // racing, so the order checked at the end is the order of the calls.
                    page.Call("open", new { category = "html", data = "file:///opt/help/index.html" });
                    Assert.True(WaitFor(() => File.Exists(explorerLog)));
                    page.Call("open", new { category = "uri", data = "https://www.example.com/a?b=1" });
                    // Two lines: the two calls with an empty category or data added none.
                    Assert.True(WaitFor(() => File.ReadAllLines(explorerLog).Length == 2));

                    // InstallLocation points at the folder holding the script, where the app's
                    // program is expected to be found by its file name.
                    SetUninstallEntry("Amazon Music", Path.GetDirectoryName(program));
                    page.Call("open", new { category = "app", data = AmazonMusic });
                    Assert.True(WaitFor(() => File.Exists(program + ".ran")));
                }
                // Checked after the page is disposed: the log holds only the html and uri
                // addresses, in call order.
                Assert.Equal(new[] { "file:///opt/help/index.html", "https://www.example.com/a?b=1" }, File.ReadAllLines(explorerLog));
            }
            finally
            {
                // false: no exception when the key is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(Uninstall + "Amazon Music", false);
            }
        }

        [Fact]
        public void DownloadSendsProgressFromOnePercentToThePageUnderTheCallersEventName()
        {
            // 128 chunks of 64 KiB: the first report, 1/128, is below 0.01 and is not sent.
            File.WriteAllBytes(Path.Combine(Catalogue(Migration), "setup.exe"), new byte[128 * 64 * 1024]);
            // Where the download is expected: DownloadFolder, then the app id, then the file name
            // of the catalogue entry.
            string downloaded = Path.Combine(Work, "Downloads", Migration, "setup.exe");
            try
            {
                using (var page = new PageHarness())
                {
                    // Sent without waiting for the reply, which may come after the first events.
                    page.Send("{\"handler\":\"downloadAndInstall\",\"args\":{\"app\":{\"guid\":\"" + Migration + "\"},\"eventName\":\"DownloadAndInstallProgress\"}}");
                    // Reports 2/128 to 128/128, then the completion at 1. Mono may deliver the
                    // window's queued calls out of order, so the values are compared as a set.
                    var events = new List<JToken>();
                    while (events.Count < 128)
                    {
                        events.Add(page.Event("DownloadAndInstallProgress")["data"]);
                    }
                    // Range(2, 127) gives chunk counts 2 to 128, e.g. 2 gives "0.015625" and 128
                    // gives "1"; Distinct folds the last report and the completion, both 1, into
                    // one value, and OrderBy(double.Parse) puts the set back into numeric order.
                    var expected = Enumerable.Range(2, 127).Select(chunks => (chunks / 128.0).ToString());
                    Assert.Equal(expected, events.Select(e => (string)e["progress"]).Distinct().OrderBy(double.Parse));
                    // Every event, the completion included, carries the downloading status under
                    // this app id.
                    Assert.All(events, e => Assert.Equal(Migration + " downloading", e["appId"] + " " + e["status"]));
                }
                // The file can land after the last event, so the test waits until it has its full
                // 8 MiB.
                Assert.True(WaitFor(() => File.Exists(downloaded) && new FileInfo(downloaded).Length == 128 * 64 * 1024));
            }
            finally
            {
                Machine.Settings();
            }
        }

        [Fact]
        public void DownloadAndInstallAppsInstallsAmazonMusicAndItsStateFollows()
        {
            // The installer sleeps a second so that Downloading can be read between the call and
            // the finish, then writes the Uninstall entry, so the last state reads Installed.
            File.WriteAllText(Path.Combine(Catalogue(AmazonMusic), "install.sh"), "sleep 1\n" + UninstallEntryScript("Amazon Music") + "exit 0\n");
            try
            {
                // Three states: before the call, right after it, and once the state stops being
                // Downloading.
                Assert.Equal("NotInstall,Downloading,Installed", InNewStart(InstallAmazonMusic));
            }
            finally
            {
                Machine.Settings();
                Registry.CurrentUser.DeleteSubKeyTree(Uninstall + "Amazon Music", false);
            }
        }

        [Fact]
        public void AppInstallStateOfAppsNotBeingInstalledComesFromTheMachine()
        {
            Assert.Equal("NotInstall ShouldInstall Unknown null", State(AmazonMusic) + " " + State(Dropbox) + " " + State(Migration) + " " + (State("") ?? "null"));
            string program = Path.Combine(Folder("AmazonMusicRunning"), "Amazon Music");
            // A copy of /bin/sleep named like the app, so a process of that name can be started
            // and killed.
            File.Copy("/bin/sleep", program);
            try
            {
                SetUninstallEntry("Amazon Music", Path.GetDirectoryName(program));
                // Both entries share one folder; with them, AmazonMusic reads Installed and
                // Dropbox UserInstalled.
                SetUninstallEntry("Dropbox", Path.GetDirectoryName(program));
                Assert.Equal("Installed UserInstalled", State(AmazonMusic) + " " + State(Dropbox));
                // Sleeps 30 seconds, long enough for State to see it running; Kill ends it before
                // the entries are removed.
                using (var running = Process.Start(new ProcessStartInfo(program, "30") { UseShellExecute = false }))
                {
                    Assert.Equal("Running", State(AmazonMusic));
                    running.Kill();
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(Uninstall + "Amazon Music", false);
                Registry.CurrentUser.DeleteSubKeyTree(Uninstall + "Dropbox", false);
            }
        }

        [Fact]
        public void DropboxInstallWithTokenPostsItsOutcomeToMetrics()
        {
            // Installer script => Dropbox state, then the error codes posted (9 start, 6 installed,
            // 7 not installed after success, 8 failed).
            string check = "[ \"$INSTALLER_TOKEN\" = t0ken ] || exit 9\n";
            // Every script begins with check, which ends it with exit 9 unless INSTALLER_TOKEN is
            // t0ken, the token that InstallDropbox puts in the app list; only the rest of the
            // script decides the outcome.
            var outcomes = new Dictionary<string, string>
            {
                { check + UninstallEntryScript("Dropbox") + "exit 0\n", "UserInstalled 9 6" },
                { check + "exit 0\n", "ShouldInstall 9 7" },
                { check + "exit 3\n", "ShouldInstall 9 8" },
            };
            // Opt-in is saved here and read back by InitMetricsOptinStatus inside the fresh
            // AppDomain, whose statics start empty.
            AppMetricsManager.SaveMetricsOptinStatus(true);
            try
            {
                foreach (var outcome in outcomes)
                {
                    File.WriteAllText(Path.Combine(Catalogue(Dropbox), "DropboxInstaller.sh"), outcome.Key);
                    // Deleted so that MetricsLines holds only this run's lines, two of which
                    // InstallDropbox waits for.
                    File.Delete(MetricsFactory.MetricsFilePath);
                    string state = InNewStart(InstallDropbox);
                    // Each metrics line is tab-separated; its third field is JSON, from which
                    // errorCode is taken.
                    var codes = Machine.MetricsLines().Select(line => (string)JObject.Parse(line.Split('\t')[2])["errorCode"]);
                    Assert.Equal(outcome.Value, state + " " + string.Join(" ", codes));
                    // Removed so the next script starts with Dropbox not installed; only the first
                    // script writes the entry.
                    Registry.CurrentUser.DeleteSubKeyTree(Uninstall + "Dropbox", false);
                }
            }
            finally
            {
                AppMetricsManager.SaveMetricsOptinStatus(false);
                Machine.Settings();
            }
        }

        [Fact]
        public void CreateWebLinkWritesDesktopShortcutsForKnownAppsOnly()
        {
            // The Geo Name value is set to GB for the region-dependent Alexa link, whose expected
            // address carries a uk tag.
            Registry.CurrentUser.CreateSubKey(Geo).SetValue("Name", "GB");
            try
            {
                Assert.False(LinkExists(YouTube));
                CreateWebLink(YouTube, Alexa);
                Assert.True(LinkExists(YouTube));
                Assert.Contains("URL=https://www.youtube.com\r\n", Shortcut("YouTube"));
                Assert.Contains("URL=ms-windows-store://pdp?productId=9N12Z3CCTCNZ&cid=evritra-affiliate-uk-welcome2\r\n", Shortcut("Alexa for PC"));
                // Removed now so the BR check below can show that no Alexa link is made.
                File.Delete(Path.Combine(Desktop, "Alexa for PC.url"));

                // Alexa has no link outside its regions; an unknown id none at all.
                Registry.CurrentUser.CreateSubKey(Geo).SetValue("Name", "BR");
                // The desktop listings before and after must match: neither the unknown id nor
                // Alexa in BR adds a file.
                var before = Directory.GetFiles(Desktop);
                CreateWebLink("00000000-0000-0000-0000-000000000000", Alexa);
                Assert.Equal(before, Directory.GetFiles(Desktop));
                Assert.False(LinkExists(Alexa));
                Assert.Contains("wrong appid: 00000000-0000-0000-0000-000000000000", File.ReadAllText(Logger.LogFilePath));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(Geo, false);
                File.Delete(Path.Combine(Desktop, "YouTube.url"));
            }
        }

        [Fact]
        public void WarrantyShortcutsOnlyOnAnEvritraMachineWithASerialAndTheGameShopShortcut()
        {
            var bios = Registry.LocalMachine.CreateSubKey(Bios);
            // A serial is present but the manufacturer is Other: no Warranty shortcut is written.
            bios.SetValue("SystemManufacturer", "Other");
            bios.SetValue("SystemSerialNumber", "PF1ABCDE");
            try
            {
                CoreWrapper.CreateWarrantyShortcut(new Dictionary<string, object>());
                Assert.False(File.Exists(Path.Combine(Desktop, "Warranty.url")));

                bios.SetValue("SystemManufacturer", "EVRITRA");
                CoreWrapper.CreateWarrantyShortcut(new Dictionary<string, object>());
                // The warranty address carries the BIOS serial as sn; Contains allows more text
                // after the trailing &.
                Assert.Contains("URL=https://pcsupport.example/warrantylookup?sn=PF1ABCDE&upgrade&", Shortcut("Warranty"));
                Assert.Contains("URL=https://support.example\r\n", Shortcut("Support"));

                // The game shop shortcut takes its address from the url argument.
                CoreWrapper.CreateLegionGameShopShortcut(new Dictionary<string, object> { ["url"] = "https://games.example/shop" });
                Assert.Contains("URL=https://games.example/shop\r\n", Shortcut("Evritra Gaming"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Bios, false);
                foreach (var name in new[] { "Warranty", "Support", "Evritra Gaming" })
                {
                    File.Delete(Path.Combine(Desktop, name + ".url"));
                }
            }
        }

        [Fact]
        public void RemoveFreFromStartMenuRemovesTheShortcutBeforeWindows11Only()
        {
            string shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Microsoft", "Windows", "Start Menu", "Programs", "PriroNia.url");
            Directory.CreateDirectory(Path.GetDirectoryName(shortcut));
            File.WriteAllText(shortcut, "[InternetShortcut]\r\nURL=file:///opt/PriroNia/PriroNia.exe\r\n");
            // The Windows version value is written under HKLM: build 22621 keeps the shortcut and
            // 19045 removes it.
            var version = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            try
            {
                version.SetValue("CurrentBuildNumber", "22621");
                CoreWrapper.RemoveFreFromStartMenu(new Dictionary<string, object>());
                Assert.True(File.Exists(shortcut));

                version.SetValue("CurrentBuildNumber", "19045");
                CoreWrapper.RemoveFreFromStartMenu(new Dictionary<string, object>());
                Assert.False(File.Exists(shortcut));
            }
            finally
            {
                // Only the value is deleted, not the key.
                version.DeleteValue("CurrentBuildNumber", false);
            }
        }

        [Fact]
        public void WarrantyIsAskedForThisMachineAndOnlyAValidWarrantyIsTrue()
        {
            var bios = Registry.LocalMachine.CreateSubKey(Bios);
            bios.SetValue("SystemSerialNumber", "PF1ABCDE");
            bios.SetValue("SystemProductName", "21AB001XUS");
            try
            {
                // Single-quoted JSON template: doubled braces are literal braces in string.Format,
                // {0} is the code and {1} the warranty status, e.g. (0, "In warranty") gives
                // 'code':'0' and 'warrantyStatus':'In warranty'.
                string asked, answer = "{{'code':'{0}','msg':{{'desc':'Success'}},'data':{{'warrantyStatus':'{1}'}}}}";
                Assert.True(Warranty(string.Format(answer, 0, "In warranty"), out asked));
                // The request carries the serial and product name lower-cased, then a geo
                // parameter whose value is not checked.
                Assert.StartsWith("/api/v4/upsellAggregation/vantage/warrantySummaryInfo?sn=pf1abcde&mtm=21ab001xus&geo=", asked);

                // A nonzero code, or any status other than In warranty, gives false.
                Assert.False(Warranty(string.Format(answer, 1, "In warranty"), out asked));
                Assert.False(Warranty(string.Format(answer, 0, "Warranty not found"), out asked));
                Assert.Contains("Fetch warranty no success response", File.ReadAllText(Logger.LogFilePath));
                // With null no server is started on the port, so the request fails and an error is
                // logged instead of an answer being read.
                Assert.False(Warranty(null, out asked));
                Assert.Contains("Fetch warranty error", File.ReadAllText(Logger.LogFilePath));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Bios, false);
                Machine.Settings();
            }
        }

        // Runs body in a fresh start of the program's code (own statics, as a new process has: Core
        // keeps every app id it was asked to install); body leaves its answer as "result".
        private static string InNewStart(CrossAppDomainDelegate body)
        {
            // A new domain with the current setup loads the program's assemblies again with fresh
            // statics; DoCallBack takes a static body with no captured state, so the bodies hand
            // their answer back through SetData and GetData.
            var domain = AppDomain.CreateDomain("PriroNia", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(body);
                return (string)domain.GetData("result");
            }
            finally
            {
                // Unloading drops the domain and its statics, so the next InNewStart starts fresh.
                AppDomain.Unload(domain);
            }
        }

        private static void InstallAmazonMusic()
        {
            var states = new List<string> { State(AmazonMusic) };
            CoreWrapper.DownloadAndInstallApps(new Dictionary<string, object> { ["appList"] = JArray.Parse("[{\"guid\":\"" + AmazonMusic + "\"}]") });
            states.Add(State(AmazonMusic));
            // The result of WaitFor is ignored: after 20 seconds the third state is read as it
            // stands.
            WaitFor(() => State(AmazonMusic) != "Downloading");
            states.Add(State(AmazonMusic));
            AppDomain.CurrentDomain.SetData("result", string.Join(",", states));
        }

        private static void InstallDropbox()
        {
            AppMetricsManager.InitMetricsOptinStatus();
            CoreWrapper.DownloadAndInstallApps(new Dictionary<string, object> { ["appList"] = JArray.Parse("[{\"guid\":\"" + Dropbox + "\",\"token\":\"t0ken\"}]") });
            // Two metrics lines: the start and the outcome.
            WaitFor(() => Machine.MetricsLines().Length == 2);
            AppDomain.CurrentDomain.SetData("result", State(Dropbox));
        }

        private static string State(string appId)
        {
            return (string)CoreWrapper.GetAppInstallState(new Dictionary<string, object> { ["appId"] = appId });
        }

        private static void CreateWebLink(params string[] appIds)
        {
            // Each id becomes {"guid": id} in the appList array.
            CoreWrapper.CreateWebLink(new Dictionary<string, object> { ["appList"] = new JArray(appIds.Select(id => new JObject { ["guid"] = id })) });
        }

        private static bool LinkExists(string appId)
        {
            return (bool)CoreWrapper.IsShortcutLinkExists(new Dictionary<string, object> { ["appId"] = appId });
        }

        private static string Shortcut(string name)
        {
            return File.ReadAllText(Path.Combine(Desktop, name + ".url"));
        }

        private static string Folder(string name)
        {
            // Any earlier contents are deleted, so files from former runs or tests do not linger.
            string folder = Path.Combine(Work, name);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>The empty catalogue entry of an app, with the settings naming the catalogue and downloads.</summary>
        private static string Catalogue(string appId)
        {
            // Each call points CatalogFolder and DownloadFolder at the work folder before making
            // the app's catalogue entry.
            Machine.Settings("CatalogFolder=" + Path.Combine(Work, "Catalog"), "DownloadFolder=" + Path.Combine(Work, "Downloads"));
            return Folder(Path.Combine("Catalog", appId));
        }

        /// <summary>Shell lines writing the per-user Uninstall entry an installer writes, where Mono keeps HKCU.</summary>
        private static string UninstallEntryScript(string name)
        {
            // Mono keeps HKCU as folders of values.xml with lower-cased key names; InstallLocation
            // is $PWD, the folder the script runs in.
            return "key=\"$HOME/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/uninstall/" + name.ToLowerInvariant() + "\"\n"
                + "mkdir -p \"$key\"\n"
                + "printf '<values>\\n<value name=\"DisplayName\" type=\"string\">" + name + "</value>\\n"
                + "<value name=\"InstallLocation\" type=\"string\">%s</value>\\n</values>\\n' \"$PWD\" > \"$key/values.xml\"\n";
        }

        private static void SetUninstallEntry(string name, string location)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Uninstall + name))
            {
                key.SetValue("DisplayName", name);
                key.SetValue("InstallLocation", location);
            }
        }

        /// <summary>Core's warranty answer while a local server stands for the support site with this answer (null: no server).</summary>
        private static bool Warranty(string answer, out string asked)
        {
            // Port 0 lets the system pick a free port; the probe is stopped at once so that
            // HttpListener can take the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            // HostRedirect.Redirect reads this setting and sends requests for pcsupport.example to
            // the local port, keeping path and query.
            Machine.Settings("Host.pcsupport.example=" + address);
            asked = null;
            if (answer == null)
            {
                // No listener is on that port, so the request finds no server.
                return (bool)CoreWrapper.GetWarrantyAvailabe(new Dictionary<string, object>());
            }
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(address);
                listener.Start();
                // Serves one request on a worker thread while GetWarrantyAvailabe blocks this one,
                // and returns the path and query that were asked for.
                var served = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(answer);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                    return context.Request.Url.PathAndQuery;
                });
                bool result = (bool)CoreWrapper.GetWarrantyAvailabe(new Dictionary<string, object>());
                asked = served.Result;
                return result;
            }
        }

        private static bool WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            // Polls every 100 ms until the deadline, 20 seconds by default; false means the
            // condition never held in time.
            var deadline = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > deadline)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
