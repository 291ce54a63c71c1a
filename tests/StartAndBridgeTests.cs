/*
 * Runs windows through PageHarness and checks the script bridge end to end: startup through the
 * entry point with page state set and read back, closing with log, metrics and a start-menu
 * shortcut written, a close that waits for the page, error replies for unknown handlers or missing
 * arguments, and messages ignored until the page is at the allowed address.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.WelcomeApp.Shared.Utilities;
using Microsoft.Toolkit.Forms.UI.Controls;
using Newtonsoft.Json.Linq;
using PriroNia.WebExtension;
using Xunit;

namespace PriroNia.Tests
{
    public class StartAndBridgeTests
    {
        [Fact]
        public void ProgramStartsThePageAnswersItsCallsAndClosesWithMetrics()
        {
            // Opt-in is saved before start so AppOpen and AppClose lines are expected in the
            // metrics file.
            AppMetricsManager.SaveMetricsOptinStatus(true);
            using (var page = new PageHarness(throughProgramMain: true))
            {
                // setCurrentPage replies with a null result, and the page name then reads back
                // unchanged.
                Assert.Equal(JTokenType.Null, page.Call("setCurrentPage", new { currentPage = "DropBoxPage" })["result"].Type);
                Assert.Equal("DropBoxPage", (string)page.Call("getCurrentPage")["result"]);
                Assert.Equal("PriroNia", Application.OpenForms[0].Text);

                page.Send("{\"handler\":\"operateWindow\",\"args\":{\"action\":\"Close\"}}");
                Assert.True(page.Exited(20000));
            }
            // Checked after the using block, once the program has closed and the console is
            // restored.
            Assert.Contains("PriroNia start...", File.ReadAllText(Logger.LogFilePath));
            var metrics = Machine.MetricsLines();
            Assert.Contains(metrics, line => line.Contains("AppOpen"));
            Assert.Contains(metrics, line => line.Contains("AppClose"));
            var shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Microsoft", "Windows", "Start Menu", "Programs", "PriroNia.url");
            Assert.Contains("PriroNia.exe", File.ReadAllText(shortcut));
        }

        [Fact]
        public void ClosingTheWindowAsksThePageAndOperateWindowActs()
        {
            using (var page = new PageHarness())
            {
                page.Call("getCurrentPage");
                var form = (MainForm)Application.OpenForms[0];
                // Closing the form does not end the thread: the program sends a CloseWindow event
                // and waits, shown by Exited(500) returning false.
                form.BeginInvoke(new Action(form.Close));
                Assert.NotNull(page.Event("CloseWindow"));
                Assert.False(page.Exited(500));

                page.Send("{\"handler\":\"operateWindow\",\"args\":{\"action\":\"Close\"}}");
                Assert.True(page.Exited(20000));
            }
        }

        [Fact]
        public void UnknownHandlersAndMissingArgumentsAnswerErrorsAndTheWindowStays()
        {
            using (var page = new PageHarness())
            {
                Assert.Equal("Unknown handler: nope", (string)page.Call("nope")["error"]);
                // The open handler given data but no category answers an error naming the missing
                // argument.
                Assert.Contains("category", (string)page.Call("open", new { data = "x" })["error"]);
                // An empty page name is accepted without error.
                Assert.Null(page.Call("setCurrentPage", new { currentPage = "" })["error"]);
                Assert.Equal(JTokenType.String, page.Call("getCurrentPage")["result"].Type);
            }
        }

        [Fact]
        public void MessagesFromAnotherOriginAreIgnored()
        {
            // Created outside the factory so the test keeps a reference for the later navigation.
            var webView = new WebView { Dock = DockStyle.Fill };
            var allowed = new Uri("ms-local-stream://Microsoft.Win32WebViewHost_cw5n1h2txyewy_4c6f63616c436f6e74656e74/Assets/html/index.html");
            Func<Form> create = () =>
            {
                var form = new Form();
                form.Controls.Add(webView);
                var bridge = JavaScriptBridge.CreateAndStart(webView, new[] { allowed });
                bridge.AddScriptingHandler("echo", args => args["text"]);
                // The first navigation goes to a file path, which is not the allowed address, so
                // the bridge should not answer.
                form.Load += (s, e) => webView.Navigate(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "html", "index.html"));
                return form;
            };
            using (var page = new PageHarness(createForm: create))
            {
                page.Send("{\"handler\":\"echo\",\"args\":{\"text\":\"hi\"},\"id\":1}");
                // No reply within two seconds is the expected outcome.
                Assert.Null(page.Next(line => (string)line["function"] == "bridgeReply", 2000));

                // Navigating to the local asset address matches the allowed address, after which
                // echo returns its text argument.
                webView.BeginInvoke(new Action(() => webView.NavigateToLocal("/Assets/html/index.html")));
                Assert.Equal("hi", (string)page.Call("echo", new { text = "hi" })["result"]);
            }
        }
    }
}
