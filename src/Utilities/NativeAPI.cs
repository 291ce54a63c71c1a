/*
 * Declares Win32 imports: kernel32 calls that switch WOW64 file-system redirection off and back
 * on, with the saved state returned through ref and then passed back, and user32 calls that find a
 * window and bring it forward.
 */
using System;
using System.Runtime.InteropServices;

namespace PriroNia.Utilities
{
    static class NativeAPI
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean Wow64RevertWow64FsRedirection(IntPtr ptr); 

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindWindow(string cls, string win);

        [DllImport("User32.dll", SetLastError = true)]
        internal static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
    }
}
