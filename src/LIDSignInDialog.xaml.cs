/*
 * Shows a sign-in web page in a browser control and reports through evritraIDStatus why the window
 * closed. When the window loads, the sign-in address is fetched off the UI thread, a lang
 * parameter is appended, and the browser navigates there. If no address comes back, the status
 * becomes failed and the window closes. Losing internet access sets the status to none and closes
 * the window. After each load, page styles are adjusted for display scaling, and on close the
 * cookies of four sign-in sites are deleted. Links that would open a new window go to the default
 * browser instead.
 */
using PriroNia.ViewModel;
using Evritra.Modern.Utilities.Services.Logging;
using mshtml;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Windows.Globalization;
using Windows.Networking.Connectivity;
using Microsoft.Win32;
using Evritra.WelcomeApp.Shared.Utilities;
using Evritra.WelcomeApp.Shared.Services.SSO;
using Windows.Web.Http;
using Windows.Web.Http.Filters;

namespace PriroNia
{
    /// <summary>
    /// Interaction logic for LIDSignInDialog.xaml
    /// </summary>
    public partial class LIDSignInDialog : Window
    {
        private string mCurrentLang;
        private HTMLDocumentEvents2_Event _documentEvents;
        private Evritra.WelcomeApp.Shared.Utilities.WebBrowserHelper _webBrowserHelper;
        /// <summary>
        /// Set to failed when no sign-in address is available, and to none when internet access is
        /// lost.
        /// </summary>
        public EvritraIDStatus evritraIDStatus;

        public LIDSignInDialog()
        {
            InitializeComponent();
            _webBrowserHelper = new Evritra.WelcomeApp.Shared.Utilities.WebBrowserHelper(evritraIDWB);
            mCurrentLang = LanguageAndRegion.GetCurrentLangWithRegion();
            // The network handler may be raised off the UI thread, which is why it closes the
            // window through Dispatcher.Invoke.
            NetworkInformation.NetworkStatusChanged += NetworkInformation_NetworkStatusChanged;
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        }

        public virtual void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Re-applies the browser zoom after the display settings change, for example after a
            // new scale factor.
            _webBrowserHelper.SetZoom();
        }

        private void NetworkInformation_NetworkStatusChanged(object sender)
        {
            bool bNetWorkConnected = false;

            try
            {
                ConnectionProfile connections = NetworkInformation.GetInternetConnectionProfile();
                // Only InternetAccess counts as connected. A null profile, LocalAccess or
                // ConstrainedInternetAccess all close the dialog.
                if ((null != connections) && (connections.GetNetworkConnectivityLevel() == NetworkConnectivityLevel.InternetAccess))
                {
                    bNetWorkConnected = true;
                }
                if (false == bNetWorkConnected)
                {
                    Action closeOnDisconnect = () =>
                    {
                        this.evritraIDStatus = EvritraIDStatus.none;
                        this.Close();
                    };
                    // Invoke blocks this handler until the UI thread has run the close.
                    this.Dispatcher.Invoke(closeOnDisconnect);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Error in NetworkInformation_NetworkStatusChanged:" + ex.Message);
            }
        }

        private void windows_Loaded(object sender, RoutedEventArgs e)
        {
            // GetUri runs on a pool thread so a slow lookup does not block the UI. The result is
            // marshalled back because Navigate and Close must run on the UI thread.
            Task.Run(() =>
            {
                string uri = EvritraIDSSOEx.GetInstance().GetUri();
                this.Dispatcher.Invoke(() =>
                {
                    if (!string.IsNullOrEmpty(uri))
                    {
                        // Appends the language as an extra query parameter, e.g. address U with
                        // language L becomes U&lang=L.
                        uri = string.Format("{0}&lang={1}", uri, mCurrentLang);
                        this.evritraIDWB.Navigate(uri);
                    }
                    else  //failed to get URI
                    {
                        evritraIDStatus = EvritraIDStatus.failed;
                        this.Close();
                    }
                });
            });
        }

        /// <summary>
        /// Adjusts font sizes and input margins of the sign-in pages when the display is scaled.
        /// </summary>
        private void FixedWebBrowserPresentationIssue()
        {
            // The factor is compared with 100, and only other values trigger the adjustments
            // below.
            int dfactor = (int)_webBrowserHelper.AutoScale();
            if (dfactor != 100)
            {
                var dDoc3 = evritraIDWB.Document as IHTMLDocument3;
                // The two URL checks are independent, so a page matching both gets both changes.
                if (evritraIDWB.Source.AbsoluteUri.ToString().Contains("live.com"))//case live id
                {
                    foreach (IHTMLElement htmlElement in dDoc3.getElementsByTagName("html"))
                    {
                        // The font size shrinks with the square root of the factor, so 100 would
                        // give exactly 100%. At 125 it is 1000/11.18, about 89.4%; at 150 it is
                        // about 81.6%.
                        htmlElement.style.setAttribute("font-size", (1000 / Math.Sqrt(dfactor)) + "%", 1);   //change for  New Microsoft Account
                    }
                }
                if (evritraIDWB.Source.AbsoluteUri.ToString().Contains("/preLogin")) //case evritra id
                {
                    // getElementsByTagName may return null, hence the check before the loop.
                    IHTMLElementCollection elements = dDoc3.getElementsByTagName("select");
                    if (elements != null)
                    {
                        foreach (IHTMLElement selectElement in elements)
                        {
                            selectElement.style.setAttribute("font-size", "100%", 1);  //change for input password box font style
                        }
                    }

                    // Fix IE lenove id password box Style issue
                    string passwordBoxStyle = ".comForm .bd input[type=text], .comForm .bd input[type=password] { margin-left: -5%;}";
                    // A new style sheet with the margin rule is added on each completed load. The
                    // rule moves text and password inputs inside .comForm .bd left by 5% of their
                    // container's width.
                    IHTMLStyleSheet oStyleSheet = (evritraIDWB.Document as mshtml.IHTMLDocument2).createStyleSheet("", -1);
                    oStyleSheet.cssText = passwordBoxStyle;
                }
            }
        }

        private void evritraIDWB_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Runs on LoadCompleted rather than Navigated because the elements it restyles must
            // already exist in the document.
            FixedWebBrowserPresentationIssue();
        }

        private void evritraIDWB_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Called on every navigation so that each newly loaded document gets it.
            _webBrowserHelper.HideScriptErrors();
        }

        private void evritraIDWB_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)////use by evritraIDWB.Navigating event
        {
        }

        private void windows_Closed(object sender, EventArgs e)
        {
            // Each site is cleared by its own call, so a failure on one is logged and the rest are
            // still cleared.
            DeleteCookies("https://account.vendor.example");
            DeleteCookies("https://www.facebook.com");
            DeleteCookies("https://login.live.com");
            DeleteCookies("https://www.google.com");
        }
        private void DeleteCookies(string strUri)
        {
            try
            {
                Uri siteUri = new Uri(strUri);
                HttpBaseProtocolFilter httpFilter = new HttpBaseProtocolFilter();
                HttpCookieManager cookieManager = httpFilter.CookieManager;
                // GetCookies returns the cookies associated with this URI, and each one is deleted
                // through the same cookie manager. A malformed address throws in the Uri
                // constructor and is only logged.
                HttpCookieCollection cookieCollection = cookieManager.GetCookies(siteUri);
                foreach (HttpCookie cookie in cookieCollection)
                {
                    cookieManager.DeleteCookie(cookie);
                }
            }
            catch (Exception exception)
            {
                Logger.Log(Logger.LogSeverity.Error, "DeleteCookies failed with exception message " + exception.ToString());
            }
        }

        private void OnWebBrowserNewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed)
        {
            try
            {
                Uri target;
                // Only absolute http or https addresses are opened. Anything else, such as a
                // relative path or another scheme, is logged and dropped.
                if (!Uri.TryCreate(URL, UriKind.Absolute, out target) ||
                    (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
                {
                    Logger.Log(Logger.LogSeverity.Info, "OnWebBrowserNewWindow ignored a link that is not an http or https address.");
                    return;
                }
                Process process = new Process();
                // With UseShellExecute, the address opens in the user's default browser.
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.FileName = target.AbsoluteUri;
                process.Start();
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception OnWebBrowserNewWindow to open a link by default browser: " + e.ToString());
            }
            finally
            {
                // Processed is set on every path, including ignored and failed links, so the
                // browser control opens no window of its own.
                Processed = true;
            }
        }

        private bool evritraIDWB_ContextMenuOpening(IHTMLEventObj pEvtObj)
        {
            // Returning false cancels the page's default context menu.
            return false;
        }
    }
}
