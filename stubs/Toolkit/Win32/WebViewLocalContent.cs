// Stand-in for the Windows Community Toolkit's Microsoft.Toolkit.Win32.UI.Controls namespace
// (MainForm.cs imports it): the address root under which the WebView serves local files.
namespace Microsoft.Toolkit.Win32.UI.Controls
{
    public static class WebViewLocalContent
    {
        /// <summary>
        /// NavigateToLocal("/x.html") gives the page the address Root + "/x.html".
        /// </summary>
        internal const string Root = "ms-local-stream://Microsoft.Win32WebViewHost_cw5n1h2txyewy_4c6f63616c436f6e74656e74";
    }
}
