// Stand-in for the Windows Community Toolkit's WinForms WebView (the Edge renderer): loads local
// files and http(s) pages as text; lines on standard input stand in for the page's
// window.external.notify (ScriptNotify), and InvokeScriptAsync calls are written to standard output.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Toolkit.Win32.UI.Controls;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Windows.Web.Http;

namespace Microsoft.Toolkit.Forms.UI.Controls
{
    public class WebView : Control, ISupportInitialize
    {
        private static readonly object sync = new object();
        private static readonly object outputSync = new object();
        private static readonly List<WebView> liveViews = new List<WebView>();
        private static Thread scriptReader;

        private string document;
        private bool closed;
        private CancellationTokenSource loading;

        public WebView()
        {
            lock (sync)
            {
                liveViews.Add(this);
            }
        }

#pragma warning disable 67 // No page here opens windows.
        public event EventHandler<WebViewControlNewWindowRequestedEventArgs> NewWindowRequested;
#pragma warning restore 67

        public event EventHandler<WebViewControlDOMContentLoadedEventArgs> DOMContentLoaded;

        public event EventHandler<WebViewControlAcceleratorKeyPressedEventArgs> AcceleratorKeyPressed;

        /// <summary>
        /// Raised on the UI thread for each line the page passes to window.external.notify (here: a
        /// line of standard input).
        /// </summary>
        public event EventHandler<WebViewControlScriptNotifyEventArgs> ScriptNotify;

        public string DocumentTitle { get; private set; }

        public Uri Source { get; private set; }

        /// <summary>
        /// Loads a file below the program folder, e.g. "/Assets/html/index.html".
        /// </summary>
        public void NavigateToLocal(string relativePath)
        {
            if (relativePath == null)
            {
                throw new ArgumentNullException("relativePath");
            }
            string path = "/" + relativePath.Replace('\\', '/').TrimStart('/');
            LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Substring(1)), new Uri(WebViewLocalContent.Root + path));
        }

        /// <summary>
        /// Loads a file (path or file: address) or an http(s) page.
        /// </summary>
        public void Navigate(string url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                string fullPath = Path.GetFullPath(url);
                LoadFile(fullPath, new Uri(fullPath));
            }
            else if (uri.IsFile)
            {
                LoadFile(uri.LocalPath, uri);
            }
            else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                LoadRemote(uri);
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Warning, "WebView cannot load {0}", url);
            }
        }

        /// <summary>
        /// Stops a page that is still loading.
        /// </summary>
        public void Stop()
        {
            if (loading != null)
            {
                loading.Cancel();
            }
        }

        /// <summary>
        /// Releases the document; the view gets no more script messages.
        /// </summary>
        public void Close()
        {
            Stop();
            closed = true;
            document = null;
            Forget(this);
        }

        /// <summary>
        /// Writes {"function":scriptName,"args":[...]} as one line to standard output and answers as
        /// the page would: eval gives the loaded document, anything else "".
        /// </summary>
        public Task<string> InvokeScriptAsync(string scriptName, params string[] args)
        {
            var call = new JObject
            {
                ["function"] = scriptName,
                ["args"] = new JArray(args ?? new string[0])
            };
            lock (outputSync)
            {
                Console.Out.WriteLine(call.ToString(Formatting.None));
                Console.Out.Flush();
            }
            return Task.FromResult(scriptName == "eval" ? (document ?? string.Empty) : string.Empty);
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            AcceleratorKeyPressed?.Invoke(this, new WebViewControlAcceleratorKeyPressedEventArgs((VirtualKey)(int)(keyData & Keys.KeyCode)));
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            Stop();
            Forget(this);
            base.Dispose(disposing);
        }

        private CancellationToken StartNavigation()
        {
            if (loading != null)
            {
                loading.Cancel();
            }
            loading = new CancellationTokenSource();
            StartScriptReader();
            return loading.Token;
        }

        private void LoadFile(string path, Uri source)
        {
            var token = StartNavigation();
            string text;
            try
            {
                text = File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "WebView cannot load {0}: {1}", path, ex.Message);
                return;
            }
            SetDocument(text, source);
            RunOnUiThread(() => RaiseDOMContentLoaded(source, token));
        }

        private void LoadRemote(Uri uri)
        {
            var token = StartNavigation();
            Task.Run(async () =>
            {
                try
                {
                    var page = await HostRedirect.GetAsync(uri, token).ConfigureAwait(false);
                    RunOnUiThread(() =>
                    {
                        if (!token.IsCancellationRequested && !closed)
                        {
                            SetDocument(page.Text, page.Address);
                            RaiseDOMContentLoaded(page.Address, token);
                        }
                    });
                }
                catch (OperationCanceledException)
                {
                    // Stopped.
                }
                catch (Exception ex)
                {
                    Logger.Log(Logger.LogSeverity.Error, "WebView cannot load {0}: {1}", uri, ex.Message);
                }
            });
        }

        private void SetDocument(string text, Uri source)
        {
            document = text;
            Source = source;
            var title = Regex.Match(text, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            DocumentTitle = title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value).Trim() : string.Empty;
        }

        private void RaiseDOMContentLoaded(Uri source, CancellationToken token)
        {
            if (!token.IsCancellationRequested && !closed)
            {
                DOMContentLoaded?.Invoke(this, new WebViewControlDOMContentLoadedEventArgs(source));
            }
        }

        /// <summary>
        /// Runs on the thread of the first control up the parent chain that has a window handle;
        /// with none, runs directly.
        /// </summary>
        private void RunOnUiThread(Action action)
        {
            for (Control control = this; control != null; control = control.Parent)
            {
                if (control.IsHandleCreated && !control.IsDisposed)
                {
                    try
                    {
                        control.BeginInvoke(action);
                        return;
                    }
                    catch (InvalidOperationException)
                    {
                        // The handle went away meanwhile; try the next one up.
                    }
                }
            }
            action();
        }

        private void RaiseScriptNotify(string value)
        {
            if (closed || IsDisposed || ScriptNotify == null)
            {
                return;
            }
            RunOnUiThread(() =>
            {
                if (!closed && !IsDisposed)
                {
                    ScriptNotify?.Invoke(this, new WebViewControlScriptNotifyEventArgs(Source, value));
                }
            });
        }

        private static WebView[] ListeningViews()
        {
            lock (sync)
            {
                return liveViews.Where(view => view.Source != null && view.ScriptNotify != null).ToArray();
            }
        }

        private static void Forget(WebView view)
        {
            lock (sync)
            {
                liveViews.Remove(view);
            }
        }

        /// <summary>
        /// One reader for the process; it ends at the end of input, and the next navigation starts
        /// another.
        /// </summary>
        private static void StartScriptReader()
        {
            lock (sync)
            {
                if (scriptReader != null)
                {
                    return;
                }
                scriptReader = new Thread(ReadScriptMessages) { IsBackground = true, Name = "WebView script messages" };
                scriptReader.Start();
            }
        }

        private static void ReadScriptMessages()
        {
            try
            {
                while (true)
                {
                    // Console.In is read afresh each time: at the end of one input, reading goes on
                    // from another one set meanwhile (Console.SetIn).
                    var input = Console.In;
                    string line = input.ReadLine();
                    if (line == null)
                    {
                        // Decided under the lock, so a navigation after a new Console.SetIn either
                        // finds this reader going on or starts the next one.
                        lock (sync)
                        {
                            if (input == Console.In)
                            {
                                scriptReader = null;
                                return;
                            }
                        }
                        continue;
                    }
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    // A page's script cannot send before the page has loaded, so a line waits for
                    // a loaded page that listens.
                    WebView[] views;
                    while ((views = ListeningViews()).Length == 0)
                    {
                        Thread.Sleep(50);
                    }
                    foreach (var view in views)
                    {
                        try
                        {
                            view.RaiseScriptNotify(line);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(Logger.LogSeverity.Error, "WebView ScriptNotify handler failed: {0}", ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "WebView stopped reading script messages: {0}", ex.Message);
            }
            finally
            {
                lock (sync)
                {
                    if (scriptReader == Thread.CurrentThread)
                    {
                        scriptReader = null;
                    }
                }
            }
        }
    }
}
