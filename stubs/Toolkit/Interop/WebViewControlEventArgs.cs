// Stand-in for the Windows Community Toolkit's Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT:
// the WebView event arguments and the virtual-key codes (values as in Windows).
using System;

namespace Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT
{
    public enum VirtualKey
    {
        None = 0,
        Enter = 13,
        Menu = 18,
        Escape = 27,
        F1 = 112,
        F2 = 113,
        F3 = 114,
        F4 = 115,
        F5 = 116,
        F6 = 117,
        F7 = 118,
        F8 = 119,
        F9 = 120,
        F10 = 121,
        F11 = 122,
        F12 = 123
    }

    public sealed class WebViewControlNewWindowRequestedEventArgs : EventArgs
    {
        public WebViewControlNewWindowRequestedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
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
