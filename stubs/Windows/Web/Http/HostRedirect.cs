// Stand-in plumbing shared by the Windows.Web.Http.HttpClient and WebView stand-ins: sends GET
// requests through System.Net.Http, points a host at the address in the setting Host.<hostname>
// when there is one, and keeps cookies in one process-wide container under the requested host.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.WelcomeApp.Shared.Services;

namespace Windows.Web.Http
{
    internal static class HostRedirect
    {
        internal sealed class Page
        {
            /// <summary>Address as asked for (after HTTP redirects), not the local one it went to.</summary>
            public Uri Address;
            public HttpStatusCode StatusCode;
            public string ReasonPhrase;
            public string Text;

            public bool IsSuccessStatusCode
            {
                get { return (int)StatusCode >= 200 && (int)StatusCode <= 299; }
            }
        }

        private const int MaxRedirects = 10;

        /// <summary>
        /// Process-wide cookie store, keyed by the hosts as asked for.
        /// </summary>
        internal static readonly CookieContainer Cookies = new CookieContainer();

        private static readonly global::System.Net.Http.HttpClient client = new global::System.Net.Http.HttpClient(
            new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false });

        /// <summary>
        /// The address the request really goes to: scheme, host and port from the setting
        /// Host.&lt;hostname&gt; (e.g. Host.pcsupport.example=http://127.0.0.1:8931), path and
        /// query kept. No setting: the address itself.
        /// </summary>
        internal static Uri Redirect(Uri uri)
        {
            string setting = ConfigurationAgent.GetInstance().GetStringSettingAsync("Host." + uri.Host).Result;
            if (string.IsNullOrEmpty(setting))
            {
                return uri;
            }
            Uri target;
            if (!Uri.TryCreate(setting, UriKind.Absolute, out target))
            {
                Logger.Log(Logger.LogSeverity.Warning, "Setting Host.{0} is not an absolute address: {1}", uri.Host, setting);
                return uri;
            }
            var builder = new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port };
            return builder.Uri;
        }

        /// <summary>
        /// GETs the address, following HTTP redirects; cookies are sent and stored for the
        /// address as asked for.
        /// </summary>
        internal static async Task<Page> GetAsync(Uri uri, CancellationToken cancellationToken)
        {
            Uri address = uri;
            for (int hop = 0; ; hop++)
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, Redirect(address)))
                {
                    string cookieHeader = Cookies.GetCookieHeader(address);
                    if (!string.IsNullOrEmpty(cookieHeader))
                    {
                        request.Headers.TryAddWithoutValidation("Cookie", cookieHeader);
                    }
                    using (var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false))
                    {
                        IEnumerable<string> setCookies;
                        if (response.Headers.TryGetValues("Set-Cookie", out setCookies))
                        {
                            foreach (var setCookie in setCookies)
                            {
                                try
                                {
                                    Cookies.SetCookies(address, setCookie);
                                }
                                catch (CookieException ex)
                                {
                                    Logger.Log(Logger.LogSeverity.Warning, "Cookie from {0} ignored: {1}", address, ex.Message);
                                }
                            }
                        }

                        int status = (int)response.StatusCode;
                        if (status >= 300 && status <= 399 && response.Headers.Location != null && hop < MaxRedirects)
                        {
                            address = response.Headers.Location.IsAbsoluteUri
                                ? response.Headers.Location : new Uri(address, response.Headers.Location);
                            continue;
                        }

                        string text = response.Content == null ? string.Empty
                            : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return new Page
                        {
                            Address = address,
                            StatusCode = response.StatusCode,
                            ReasonPhrase = response.ReasonPhrase,
                            Text = text
                        };
                    }
                }
            }
        }
    }
}
