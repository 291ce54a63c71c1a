// Stand-in for the Windows Community Toolkit's Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT:
// the WebView event arguments and the virtual-key codes.
using System;

namespace Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT
{
    /// <summary>The keys src compares (values as in Windows; other keys arrive by value).</summary>
    public enum VirtualKey
    {
        F4 = 115
    }

    public sealed class WebViewControlNewWindowRequestedEventArgs : EventArgs
    {
        public WebViewControlNewWindowRequestedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }

        /// <summary>Set by a handler that opened the window itself (no page here opens one).</summary>
        public bool Handled { get; set; }
    }

    public sealed class WebViewControlAcceleratorKeyPressedEventArgs : EventArgs
    {
        public WebViewControlAcceleratorKeyPressedEventArgs(VirtualKey virtualKey)
        {
            VirtualKey = virtualKey;
        }

        public VirtualKey VirtualKey { get; private set; }
    }

    public sealed class WebViewControlDOMContentLoadedEventArgs : EventArgs
    {
        public WebViewControlDOMContentLoadedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    /// <summary>
    /// What the page passed to window.external.notify, and the page's address.
    /// </summary>
    public sealed class WebViewControlScriptNotifyEventArgs : EventArgs
    {
        public WebViewControlScriptNotifyEventArgs(Uri uri, string value)
        {
            Uri = uri;
            Value = value;
        }

        public Uri Uri { get; private set; }

        public string Value { get; private set; }
    }
}
