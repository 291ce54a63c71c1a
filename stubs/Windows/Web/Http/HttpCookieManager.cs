// Stand-in for WinRT Windows.Web.Http cookies: the process-wide cookie store that the HttpClient
// and WebView stand-ins fill (HostRedirect.Cookies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Windows.Web.Http
{
    public sealed class HttpCookie
    {
        /// <summary>
        /// Unlike WinRT, whose HttpCookie has a public constructor taking name, domain and path and
        /// settable properties, this stub makes cookies only internally and exposes name, value,
        /// domain and path read-only.
        /// </summary>
        internal HttpCookie(Cookie cookie)
        {
            Stored = cookie;
        }

        internal Cookie Stored { get; private set; }

        public string Name
        {
            get { return Stored.Name; }
        }

        public string Value
        {
            get { return Stored.Value; }
        }

        public string Domain
        {
            get { return Stored.Domain; }
        }

        public string Path
        {
            get { return Stored.Path; }
        }
    }

    public sealed class HttpCookieCollection : IEnumerable<HttpCookie>
    {
        private readonly List<HttpCookie> cookies;

        internal HttpCookieCollection(IEnumerable<HttpCookie> cookies)
        {
            this.cookies = cookies.ToList();
        }

        public IEnumerator<HttpCookie> GetEnumerator()
        {
            return cookies.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class HttpCookieManager
    {
        internal HttpCookieManager()
        {
        }

        /// <summary>
        /// The cookies that a request to uri would send.
        /// </summary>
        public HttpCookieCollection GetCookies(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            return new HttpCookieCollection(HostRedirect.Cookies.GetCookies(uri).Cast<Cookie>().Select(c => new HttpCookie(c)));
        }

        public void DeleteCookie(HttpCookie cookie)
        {
            if (cookie == null)
            {
                throw new ArgumentNullException("cookie");
            }
            // An expired cookie is dropped by the container.
            cookie.Stored.Expired = true;
        }
    }
}
