/*
 * Hosts a sign-in web page in a dialog and reports the outcome in evritraIDStatus and error. Load
 * starts a ten-second timer and shows a progress ring. It then fetches the sign-in address on a
 * worker thread and navigates back on the UI thread. On each DOMContentLoaded, the form reads the
 * page's HTML through script. When hidden fields with the user data are found and the SSO object
 * confirms a sign-in, it sets success and closes. A timeout, lost network, Alt+F4 or an empty
 * address closes it with its own status, and FormClosed unhooks handlers and deletes cookies for
 * four sites.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.WelcomeApp.Shared.Services.SSO;
using PriroNia.Forms.Controls;
using PriroNia.UI;
using PriroNia.Utilities;
using Microsoft.Toolkit.Forms.UI.Controls;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;
using Windows.Web.Http.Filters;
using System.Windows.Media;

namespace PriroNia
{
    /// <summary>
    /// Sign-in dialog. It reports its outcome through evritraIDStatus and error once it closes.
    /// Every path out of it ends in Close().
    /// </summary>
    public class LIDSignInForm : BaseForm
    {
        /// <summary>
        /// Starts as userCancel. Any close that sets nothing else, such as Alt+F4 or the title-bar
        /// close box, reads as a user cancel.
        /// </summary>
        public EvritraIDStatus evritraIDStatus = EvritraIDStatus.userCancel;
        public EvritraIDStatus Result { get; private set; }

        /// <summary>
        /// Stays empty except on timeout, where it is set to "SSO_ErrorType_Common_Info".
        /// </summary>
        public string error = string.Empty;
        /// <summary>
        /// This default applies only until Load replaces it with the current language and region.
        /// The value is appended to the sign-in address as the lang query value.
        /// </summary>
        private string mCurrentLang = "en_US";

        /// <summary>
        /// This is a Windows Forms timer, so Timer_Tick runs on the UI thread and can call Close
        /// directly.
        /// </summary>
        private Timer timer = new Timer();

        public LIDSignInForm()
        {
            InitializeComponent();
        }

        private void LIDSignInForm_Load(object sender, EventArgs e)
        {
            // The timer starts before anything loads. An address lookup plus first page load that
            // takes longer than ten seconds therefore ends as failed.
            StartTimer();
            webView.Scale(new SizeF(1, 1));
            webView.AcceleratorKeyPressed += WebView_AcceleratorKeyPressed;
            this.NetworkChanged += this.LIDSignInForm_NetworkChanged;

            // A WPF progress ring is hosted through ElementHost. It stays visible until the first
            // DOMContentLoaded hides it and reveals webView, which InitializeComponent leaves
            // hidden.
            elementHost.Child = new WindowsProgressRing()
            {
                Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 191, 255)),
                Name = "evritraIDProgressBar",
                Speed = new Duration(TimeSpan.FromSeconds(2.5)),
                Items = 6,
                Focusable = false
            };

            mCurrentLang = LanguageAndRegion.GetCurrentLangWithRegion();
            // GetUri runs off the UI thread. BeginInvoke brings the result back, because the
            // WebView and Close must be used on the thread that created the form.
            Task.Run(() =>
            {
                string uri = EvritraIDSSOEx.GetInstance().GetUri();
                BeginInvoke(new MethodInvoker(() =>
                {
                    if (!string.IsNullOrEmpty(uri))
                    {
                        // The language is joined with "&", so the returned address is expected to
                        // carry a query string already. With en_US, the suffix is "&lang=en_US".
                        uri += "&lang=" + mCurrentLang;
                        webView.Navigate(uri);
                        // Both handlers are removed again in FormClosed.
                        webView.DOMContentLoaded += WebView_DOMContentLoaded;
                        webView.NewWindowRequested += WebViewHelp.WebView_NewWindowRequested;
                    }
                    else
                    {
                        // An empty address means there is nothing to show, so the form closes as
                        // failed before the page ever appears.
                        evritraIDStatus = EvritraIDStatus.failed;
                        Close();
                    }
                }));
            });
        }

        void WebView_AcceleratorKeyPressed(object sender, WebViewControlAcceleratorKeyPressedEventArgs e)
        {
            // Equality with Keys.Alt requires Alt alone, so Ctrl+Alt+F4 does not match. The status
            // stays at its userCancel default.
            if ((e.VirtualKey == VirtualKey.F4) && (ModifierKeys == Keys.Alt))
            {
                Close();
            }
        }

        void LIDSignInForm_NetworkChanged(object sender, bool isNetworkAvailable)
        {
            // Only a loss of network closes the form. Status none keeps this case distinct from
            // the timeout's failed.
            if (!isNetworkAvailable)
            {
                this.evritraIDStatus = EvritraIDStatus.none;
                this.Close();
            }
        }

        async void WebView_DOMContentLoaded(object sender, WebViewControlDOMContentLoadedEventArgs e)
        {
            // Only the first load swaps the ring for the page and stops the timer. Later loads
            // skip this block because webView is already visible, so the timeout no longer applies
            // after that.
            if (!webView.Visible)
            {
                StopTimer();
                webView.Visible = true;
                elementHost.Visible = false;
            }

            // The check runs on every DOMContentLoaded, so each page the view reaches is
            // inspected.
            String strDoc = await GetHTMLAsync();
            // The && short-circuits, so HasSignedIn is asked only after the fields have been
            // handed to SharedAuthority. If either part is false, the form stays open.
            if (FindTokenOrErrorPage(strDoc) && EvritraIDSSOEx.GetInstance().HasSignedIn())
            {
                evritraIDStatus = EvritraIDStatus.success;
                Close();
            }
        }

        /// <summary>
        /// Returns true only when both the useruad and userid elements exist. Their value
        /// attributes go to SharedAuthority, plus username and userguid when present and empty
        /// strings otherwise. Recognised error markers are only logged, and the method still
        /// returns false, so an error page leaves the form open.
        /// </summary>
        private bool FindTokenOrErrorPage(string doc)
        {
            if (string.IsNullOrEmpty(doc))
            {
                return false;
            }
            try
            {
                var htmlDoc = new HtmlAgilityPack.HtmlDocument();
                htmlDoc.LoadHtml(doc);
                var useruadNode = htmlDoc.GetElementbyId("useruad");
                var useridNode = htmlDoc.GetElementbyId("userid");

                if (useruadNode != null && useridNode != null)
                {
                    // A missing value attribute yields an empty string, so SharedAuthority can
                    // receive an empty uad or token.
                    var uad = useruadNode.GetAttributeValue("value", string.Empty);
                    var token = useridNode.GetAttributeValue("value", string.Empty);
                    var userNameNode = htmlDoc.GetElementbyId("username");
                    var userName = userNameNode != null ? userNameNode.GetAttributeValue("value", string.Empty) : string.Empty;
                    var deviceIdNode = htmlDoc.GetElementbyId("userguid");
                    var deviceId = deviceIdNode != null ? deviceIdNode.GetAttributeValue("value", string.Empty) : string.Empty;

                    EvritraIDSSOEx.GetInstance().SharedAuthority(uad, token, userName, deviceId);
                    return true;
                }
                else
                {
                    // Upper-casing once lets the checks below match the markers in any letter
                    // case; for example, "Error Page" in the markup matches "ERROR PAGE".
                    var result = doc.ToUpperInvariant();
                    if (-1 != result.IndexOf("IMAGES/ICON-ERROR.PNG")
                        || -1 != result.IndexOf("AN ERROR HAS OCCURRED.")
                        || -1 != result.IndexOf("ERROR,ERROR,ERROR")
                        || -1 != result.IndexOf("ERROR PAGE")
                        || -1 != result.IndexOf("JSERRSYSTEM SHOW"))
                    {
                        Logger.Log(Logger.LogSeverity.Info, "GetToken error ... info:");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception called FindTokenOrErrorPage ... info:" + ex.Message);
            }

            return false;
        }

        private async Task<string> GetHTMLAsync()
        {
            // Evaluating outerHTML returns the current DOM as markup, including elements that
            // scripts added after load.
            return await webView.InvokeScriptAsync("eval", new string[] { "document.documentElement.outerHTML;" });
        }

        /// <summary>
        /// Runs after every close path. Clearing cookies for the four sign-in sites keeps the next
        /// dialog from reusing their sessions.
        /// </summary>
        private void LIDSignInForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            StopTimer();
            webView.DOMContentLoaded -= WebView_DOMContentLoaded;
            webView.NewWindowRequested -= WebViewHelp.WebView_NewWindowRequested;
            webView.Stop();
            this.NetworkChanged -= this.LIDSignInForm_NetworkChanged;
            DeleteCookies("https://passport.example");
            DeleteCookies("https://www.facebook.com");
            DeleteCookies("https://login.live.com");
            DeleteCookies("https://www.google.com");
        }

        /// <summary>
        /// Cookies are looked up through the cookie manager of a new HttpBaseProtocolFilter and
        /// deleted one by one. Any failure, including a malformed address, is logged and swallowed
        /// so the rest of FormClosed still runs.
        /// </summary>
        private void DeleteCookies(string strUri)
        {
            try
            {
                var siteUri = new Uri(strUri);
                var cookieManager =
                    new HttpBaseProtocolFilter().CookieManager;
                var cookieCollection = cookieManager.GetCookies(siteUri);
                foreach (var item in cookieCollection)
                {
                    cookieManager.DeleteCookie(item);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "DeleteCookies failed with exception message " + ex.ToString());
            }
        }

        private void StartTimer()
        {
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Interval = 10000; // 10 seconds
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so it fires at most once and cannot tick again while the
            // form closes.
            StopTimer();

            evritraIDStatus = EvritraIDStatus.failed;
            error = "SSO_ErrorType_Common_Info";
            Close();
        }

        private void StopTimer()
        {
            timer.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            // webView is not in components, so it is disposed explicitly. Setting it to null makes
            // a second Dispose call skip it.
            if (webView != null)
            {
                webView.Dispose();
                webView = null;
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LIDSignInForm));
            this.webView = new WebView();
            this.elementHost = new System.Windows.Forms.Integration.ElementHost();
            ((System.ComponentModel.ISupportInitialize)(this.webView)).BeginInit();
            this.SuspendLayout();
            // 
            // webView
            // 
            this.webView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webView.Location = new System.Drawing.Point(0, 0);
            this.webView.Margin = new System.Windows.Forms.Padding(2);
            this.webView.MinimumSize = new System.Drawing.Size(11, 13);
            this.webView.Name = "webView";
            this.webView.Size = new System.Drawing.Size(778, 844);
            this.webView.TabIndex = 0;
            this.webView.Visible = false;
            // 
            // elementHost
            // 
            this.elementHost.Location = new System.Drawing.Point(354, 359);
            this.elementHost.Margin = new System.Windows.Forms.Padding(2);
            this.elementHost.Name = "elementHost";
            this.elementHost.Size = new System.Drawing.Size(70, 70);
            this.elementHost.TabIndex = 1;
            this.elementHost.Text = "elementHost1";
            this.elementHost.Child = null;
            // 
            // LIDSignInForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(778, 844);
            this.Controls.Add(this.elementHost);
            this.Controls.Add(this.webView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LIDSignInForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Evritra ID";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LIDSignInForm_FormClosed);
            this.Load += new System.EventHandler(this.LIDSignInForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.webView)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private Microsoft.Toolkit.Forms.UI.Controls.WebView webView;
        private System.Windows.Forms.Integration.ElementHost elementHost;
    }
}
