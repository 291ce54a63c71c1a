/*
 * Runs the main window: a borderless, maximized form filled by a WebView that shows a packaged
 * local page. The public static methods of CoreWrapper are exposed to that page through a
 * JavaScriptBridge. Load injects the bridge before navigating. Events go back to the page through
 * NotifUI, which does nothing until the bridge exists. Closing is two-step: while ReadyToClose is
 * false, a close is cancelled and turned into a page notification. Once it is true, the form hides
 * and stops the bridge.
 */
using Evritra.WelcomeApp.Shared.Utilities;
using PriroNia.UI;
using PriroNia.Utilities;
using PriroNia.WebExtension;
using Microsoft.Toolkit.Forms.UI.Controls;
using Microsoft.Toolkit.Win32.UI.Controls;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Windows.Graphics.Display;

namespace PriroNia
{
    public class MainForm : BaseForm
    {
        JavaScriptBridge bridge = null;
        /// <summary>
        /// Holds the pending Open request handed from OnOpen to PerformClick. It is null when
        /// nothing is pending.
        /// </summary>
        Tuple<string, string> Data;

        public MainForm()
        {
            InitializeComponent();
            DisplayInformation.AutoRotationPreferences = DisplayOrientations.Landscape;

            // The view's minimum size is pinned to the screen bounds here. OnSizeChanged later
            // keeps it in step with the form size.
            var screen = Screen.FromControl(this).Bounds;
            webView.MinimumSize = new System.Drawing.Size(screen.Width, screen.Height);
            WindowState = FormWindowState.Minimized;
            WindowState = FormWindowState.Maximized;
            Show();

            webView.NewWindowRequested += WebViewHelp.WebView_NewWindowRequested;
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
        }

        /// <summary>
        /// While false, every close request is cancelled and becomes a USER_CLOSE_EVENT
        /// notification.
        /// </summary>
        public bool ReadyToClose { get; set; }

        public void NotifUI(string eventName, dynamic data)
        {
            if (null != bridge)
            {
                bridge.Notify(eventName, data);
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (ReadyToClose)
            {
                this.Hide();
                StopJSBridge();
            }
            else
            {
                e.Cancel = true;
                NotifUI(Constants.USER_CLOSE_EVENT, null);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Skipped while minimized, because the form then reports a tiny size that would shrink
            // the view's minimum.
            if (WindowState != FormWindowState.Minimized)
            {
                webView.MinimumSize = new System.Drawing.Size(this.Width, this.Height);
            }
        }

        private void StopJSBridge()
        {
            if (null != bridge) bridge.Stop();
            // A static event keeps a reference to this form, so the handler must be removed or
            // OnOpen would keep reaching a closed form.
            CoreWrapper.OnOpen -= OnOpen;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The bridge and its handlers are set up before navigation, so they exist before the
            // page loads.
            InjectApi();
            webView.NavigateToLocal(@"/Assets/html/index.html");
            NetworkChanged += MainForm_NetworkChanged;
        }

        private void MainForm_NetworkChanged(object sender, bool isNetworkAvailable)
        {
            NotifUI(Constants.NETWORK_CHANGE_EVENT, isNetworkAvailable);
        }

        private void InjectApi()
        {
            bridge = JavaScriptBridge.CreateAndStart(webView,
                new Uri[] { new Uri("ms-local-stream://Microsoft.Win32WebViewHost_cw5n1h2txyewy_4c6f63616c436f6e74656e74/Assets/html/index.html") });
             
            // Every public static method of CoreWrapper becomes a handler, except special-name
            // members such as property accessors and event add/remove. CreateDelegate throws
            // unless a method exactly takes one Dictionary<string, object> and returns object, so
            // every such method must keep that shape.
            MethodInfo[] coreMethods = typeof(CoreWrapper).GetMethods(BindingFlags.Static | BindingFlags.Public)
             .Where(m => !m.Attributes.HasFlag(MethodAttributes.SpecialName)).ToArray();

            foreach (var coreMethod in coreMethods)
            {
                // A method named CloseApp, for example, is registered as closeApp.
                bridge.AddScriptingHandler(ToLowerFirstChar(coreMethod.Name),
                    (Func<System.Collections.Generic.Dictionary<string, object>, object>)coreMethod.
                    CreateDelegate(typeof(Func<System.Collections.Generic.Dictionary<string, object>, object>)));
            }

            webView.DOMContentLoaded += (o, e) =>
            {
                this.Text = webView.DocumentTitle;
            };

            CoreWrapper.OnOpen += OnOpen;
        }

        /// <summary>
        /// Returns null or empty input unchanged and changes only an uppercase first character.
        /// Invariant rules make the result independent of the user's culture.
        /// </summary>
        private string ToLowerFirstChar(string origin)
        {
            var newString = origin;
            if (!string.IsNullOrEmpty(newString) && char.IsUpper(newString[0]))
                newString = char.ToLowerInvariant(newString[0]) + newString.Substring(1);
            return newString;
        }

        private void OnOpen(string category, string data)
        {
            // The request is stored and replayed on the UI thread by clicking button1. That button
            // sits 1x1 at (-10,-10), outside the visible form.
            BeginInvoke(new global::System.Action(() =>
            {
                Data = new Tuple<string, string>(category, data);
                button1.PerformClick();
            }));
        }

        private void PerformClick(object sender, EventArgs e)
        {
            // Data is cleared after Core.Open, so a repeated click does nothing.
            button1.Focus();
            if (Data != null)
            {
                Core.Open(Data.Item1, Data.Item2);
                Data = null;
            }
        }

        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // On a desktop setting change in Normal state, the window is re-centred at three
            // quarters of the primary screen. On 1920x1080, for example, it becomes 1440x810 at
            // left 240, top 135.
            if (e.Category == UserPreferenceCategory.Desktop && WindowState == FormWindowState.Normal)
            {
                Width = (Screen.PrimaryScreen.Bounds.Width * 3) / 4;
                Height = (Screen.PrimaryScreen.Bounds.Height * 3) / 4;
                Top = Screen.PrimaryScreen.Bounds.Height / 8;
                Left = Screen.PrimaryScreen.Bounds.Width / 8;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // SystemEvents is static, so leaving this handler attached would keep the disposed
            // form referenced.
            SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (webView != null)
            {
                webView.Stop();
                webView.Close();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.webView = new WebView();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.webView)).BeginInit();
            this.SuspendLayout();
            // 
            // webView
            // 
            this.webView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webView.Location = new System.Drawing.Point(0, 0);
            this.webView.Name = "webView";
            this.webView.Size = new System.Drawing.Size(750, 435);
            this.webView.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(-10, -10);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(1, 1);
            this.button1.TabIndex = 1;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.PerformClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(15F, 30F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(750, 435);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.webView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MainForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.webView)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private Microsoft.Toolkit.Forms.UI.Controls.WebView webView;
        private System.Windows.Forms.Button button1;
    }
}
