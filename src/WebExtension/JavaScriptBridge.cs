using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Toolkit.Forms.UI.Controls;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriroNia.WebExtension
{
    /// <summary>
    /// Carries the page's calls to the native handlers and their answers back. A call is the JSON
    /// {"handler": name, "args": {...}, "id": n} sent through window.external.notify from an
    /// allowed origin; the answer {"id": n, "result": ...} or {"id": n, "error": text} goes to the
    /// page's bridgeReply function, and events {"event": name, "data": ...} to bridgeEvent.
    /// </summary>
    public class JavaScriptBridge
    {
        private readonly WebView webView;
        private readonly Uri[] allowedOrigins;
        private readonly Dictionary<string, Func<Dictionary<string, object>, object>> handlers =
            new Dictionary<string, Func<Dictionary<string, object>, object>>();

        private JavaScriptBridge(WebView webView, Uri[] allowedOrigins)
        {
            this.webView = webView;
            this.allowedOrigins = allowedOrigins;
        }

        public static JavaScriptBridge CreateAndStart(WebView webView, Uri[] allowedOrigins)
        {
            var bridge = new JavaScriptBridge(webView, allowedOrigins);
            webView.ScriptNotify += bridge.WebView_ScriptNotify;
            return bridge;
        }

        public void AddScriptingHandler(string name, Func<Dictionary<string, object>, object> handler)
        {
            handlers[name] = handler;
        }

        public void Notify(string eventName, object data)
        {
            Send("bridgeEvent", new JObject { ["event"] = eventName, ["data"] = ToJson(data) });
        }

        public void Stop()
        {
            webView.ScriptNotify -= WebView_ScriptNotify;
        }

        private void WebView_ScriptNotify(object sender, WebViewControlScriptNotifyEventArgs e)
        {
            if (!allowedOrigins.Contains(e.Uri))
            {
                return;
            }
            JObject call;
            try
            {
                call = JObject.Parse(e.Value);
            }
            catch (JsonException)
            {
                Logger.Log(Logger.LogSeverity.Warning, "The bridge ignored a message that is not a call: {0}", e.Value);
                return;
            }

            // Handlers may wait on tasks that need the UI thread, so they run on a worker thread;
            // the answer goes back to the page on the UI thread, through the window, whose handle
            // exists before the page's own.
            Control window = webView.FindForm() ?? (Control)webView;
            Task.Run(() =>
            {
                JObject reply = Answer(call);
                try
                {
                    window.BeginInvoke(new Action(() => Send("bridgeReply", reply)));
                }
                catch (InvalidOperationException)
                {
                    // The window has closed, so there is no page left to answer.
                }
            });
        }

        private JObject Answer(JObject call)
        {
            var reply = new JObject { ["id"] = call["id"] };
            string name = call.Value<string>("handler") ?? string.Empty;
            try
            {
                Func<Dictionary<string, object>, object> handler;
                if (!handlers.TryGetValue(name, out handler))
                {
                    throw new KeyNotFoundException("Unknown handler: " + name);
                }
                // Top-level arguments become plain CLR values, so they bind to typed parameters;
                // objects and arrays below stay JObject and JArray for member access.
                var args = new Dictionary<string, object>();
                foreach (var argument in (call["args"] as JObject ?? new JObject()).Properties())
                {
                    args[argument.Name] = argument.Value is JValue ? ((JValue)argument.Value).Value : argument.Value;
                }
                reply["result"] = ToJson(handler(args));
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Bridge handler {0} failed: {1}", name, ex.Message);
                reply["error"] = ex.Message;
            }
            return reply;
        }

        private static JToken ToJson(object value)
        {
            return value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        private void Send(string function, JObject message)
        {
            webView.InvokeScriptAsync(function, message.ToString(Formatting.None));
        }
    }
}
