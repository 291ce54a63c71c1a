/*
 * Hosts the main web UI. Local HTML pages from Assets\html are shown in a browser control, page
 * script calls into C# through ObjectForScriptingHelper, and C# calls back through the script
 * function notifyUIFromCSharp. Network loss and window closing are reported to the page as special
 * events built by GenerateSpecialEvent. The window is kept either maximized or at its minimum
 * size. Closing asks the page for consent unless mRealClose or App.bExistAnotherProgram is set,
 * then removes the shortcut on the final page and posts close metrics.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using Microsoft.Win32;
using Evritra.WelcomeApp.Shared.Utilities;
using Evritra.Modern.Utilities.Services.Logging;
using Windows.Networking.Connectivity;
using System.Runtime.InteropServices.WindowsRuntime;

namespace PriroNia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {
        private WebBrowserHelper webBrowserHelper;

        private WindowState lastWindowState;
        /// <summary>
        /// When true, MainWindow_Closing skips saving the current page and asking the page script
        /// for consent.
        /// </summary>
        public bool mRealClose;
        /// <summary>
        /// Holds the last parameter passed to NotifyUIFromCSharp.
        /// </summary>
        public static string CSharpreturn;
        public MainWindow()
        {
            InitializeComponent();
            lastWindowState = this.WindowState;

            NetworkInformation.NetworkStatusChanged += NetworkInformation_NetworkStatusChanged;

            ObjectForScriptingHelper sscriptObject = new ObjectForScriptingHelper();
            // Page script reaches this object through window.external.
            webBrowser.ObjectForScripting = sscriptObject;

            webBrowserHelper = new WebBrowserHelper(webBrowser);
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
            // The startup page is navigated here and again in MainWindow_Loaded.
            NavigateTo(Constants.PAGES_NAME_STARTUPPAGE);
        }

        private void ApplicationWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // prevent row the window, check the state of the window
            if (this.WindowState != WindowState.Maximized)
            {
                // Any size change outside the maximized state snaps back to the minimum size, so
                // the normal window has a single fixed size.
                this.Width = this.MinWidth;
                this.Height = this.MinHeight;
            }
        }

        private void ApplicationWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState != lastWindowState)
            {
                if (lastWindowState == WindowState.Minimized)
                {
                    // Restoring from minimized always returns to maximized. Setting WindowState
                    // raises this handler again, where it sets Maximized once more and updates
                    // lastWindowState.
                    this.WindowState = WindowState.Maximized;
                }
                lastWindowState = this.WindowState;
            }
        }

        public virtual void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            webBrowserHelper.SetZoom();
        }

        public void NavigateTo(string pageName)
        {
            // The file is looked up under Assets\html beside the assembly's code base, e.g. page
            // name P gives ...\Assets\html\P.html. If the file is missing, nothing is navigated
            // and no error is raised.
            string filePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + @"\Assets\html\" + pageName + ".html";
            Uri uri = new Uri(filePath);
            if (File.Exists(uri.LocalPath))
            {
                webBrowser.Navigate(filePath);
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            NavigateTo(Constants.PAGES_NAME_STARTUPPAGE);
        }

        public object NotifyUIFromCSharp(string para)
        {
            try
            {
                CSharpreturn = para;
                // Returns whatever the script function returns. Any failure, such as no loaded
                // document or no such function, is logged and gives null, which MainWindow_Closing
                // treats as a refusal.
                return webBrowser.InvokeScript("notifyUIFromCSharp", new[] { para });
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "NotifyUIFromCSharp throws an exception, error info:" + e.ToString() + ",para:" + para);
            }
            return null;
        }

        private void MainWindow_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Zoom is re-applied after every navigation so each new page uses the current display
            // scale.
            webBrowserHelper.SetZoom();
        }

        private void MainWindow_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            webBrowserHelper.HideScriptErrors();
        }

        private void MainWindow_loaded(object sender, RoutedEventArgs e)
        {
            
        }
        #region
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Either Ctrl key and F5 are marked handled in the preview pass; other keys pass
            // through.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.F5)
            {
                e.Handled = true;
            }
        }

        private void NetworkInformation_NetworkStatusChanged(object sender)
        {
            bool bNetWorkConnected = false;

            try
            {
                ConnectionProfile connections = NetworkInformation.GetInternetConnectionProfile();
                // Only InternetAccess counts as connected. With any other level, or no profile,
                // the page gets the network-disconnect event.
                if ((null != connections) && (connections.GetNetworkConnectivityLevel() == NetworkConnectivityLevel.InternetAccess))
                {
                    bNetWorkConnected = true;
                }
                if (false == bNetWorkConnected)
                {
                    Action notifyDisconnect = () =>
                    {
                        this.NotifyUIFromCSharp(ViewModel.GenerateSpecialEvent.GetNetWorkDisconnectProtocolStr());
                    };
                    this.Dispatcher.Invoke(notifyDisconnect);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Error in NetworkInformation_NetworkStatusChanged:" + ex.Message);
            }
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Set by the duplicate-instance and uninstall paths in App. The window then closes
            // without prompting, page saving, shortcut removal, metrics or a log entry.
            if (App.bExistAnotherProgram)
            {
                return;
            }

            if (!mRealClose)
            {
                PriroNia.ViewModel.MainPage.GetInstance().SaveCurrentPage();

                // Asks the page, through the ResumeFREHint event, whether closing may go on. Only
                // a result whose text is exactly True, such as a script boolean true, lets it
                // continue; null, false or any other value cancels.
                object r = this.NotifyUIFromCSharp(ViewModel.GenerateSpecialEvent.GetWindowsClosedProtocolStr());
                if (null == r || r.ToString() != "True")
                {
                    e.Cancel = true;
                    return;
                }
            }
            // On the all-done page, the shortcut created in OnStartup is removed.
            if (PriroNia.ViewModel.MainPage.GetInstance().GetCurrentPage().CompareTo(Constants.PAGES_NAME_ALLDONEPAGE) == 0)
            {
                ShellAutomation.RemoveShortcut(Constants.AppName);              
            }
            // The window is hidden before the close metrics are posted.
            this.Hide();
            
            AppMetricsManager.PostCloseActionMetrics();
            Logger.Log(Logger.LogSeverity.Info, "PriroNia end...");
        }

        #endregion
    }
}
