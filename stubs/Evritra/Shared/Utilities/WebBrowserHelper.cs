// Stand-in for the vendor's WPF WebBrowser helper: the display scale in percent, page zoom to
// match it, and silencing the browser's script error dialogs. (WPF does not run here.)
using System;
using System.Reflection;
using System.Windows.Controls;

namespace Evritra.WelcomeApp.Shared.Utilities
{
    public class WebBrowserHelper
    {
        private readonly WebBrowser browser;

        public WebBrowserHelper(WebBrowser browser)
        {
            this.browser = browser;
        }

        /// <summary>The display scale in percent (100 = no scaling), from the screen's DPI.</summary>
        public double AutoScale()
        {
            try
            {
                using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    return Math.Round(graphics.DpiX * 100.0 / 96.0);
                }
            }
            catch (Exception)
            {
                return 100;
            }
        }

        /// <summary>Sets the loaded page's zoom to the display scale.</summary>
        public void SetZoom()
        {
            if (browser?.Document == null)
            {
                return;
            }
            try
            {
                browser.InvokeScript("eval", "document.body.style.zoom='" + (int)AutoScale() + "%';");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Sets the underlying browser's Silent property so script errors show no dialog.</summary>
        public void HideScriptErrors()
        {
            try
            {
                FieldInfo field = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
                object activeX = field?.GetValue(browser);
                activeX?.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, activeX, new object[] { true });
            }
            catch (Exception)
            {
            }
        }
    }
}
