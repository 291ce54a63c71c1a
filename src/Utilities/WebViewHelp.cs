/*
 * Handles a web view's new-window request by opening absolute http, https or ms-windows-store URIs
 * through the shell and marking the request handled; other URIs, or a failed launch, leave the
 * request unhandled for the web view.
 */
using System;
using System.Diagnostics;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;

namespace PriroNia.Utilities
{
    public class WebViewHelp
    {

        public static void WebView_NewWindowRequested(object sender, WebViewControlNewWindowRequestedEventArgs e)
        {
            try
            {
                Uri uri = e.Uri;
                if (IsLaunchableUri(uri))
                {
                    Process.Start(uri.AbsoluteUri);
                    e.Handled = true;
                }
            }
            catch
            {
                // ignored.
            }
        }

        private static bool IsLaunchableUri(Uri uri)
        {
            if (uri == null || !uri.IsAbsoluteUri)
            {
                return false;
            }

            // Uri.Scheme is lowercase, so the plain comparisons also match HTTP written in
            // capitals.
            return uri.Scheme == Uri.UriSchemeHttp
                || uri.Scheme == Uri.UriSchemeHttps
                || string.Equals(uri.Scheme, "ms-windows-store", StringComparison.OrdinalIgnoreCase);
        }
    }
}
