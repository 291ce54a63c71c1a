// Stand-in for WinRT Windows.Web.Http.Filters.HttpBaseProtocolFilter: gives the cookie manager of
// the process-wide cookie store.
namespace Windows.Web.Http.Filters
{
    public sealed class HttpBaseProtocolFilter
    {
        private readonly HttpCookieManager cookieManager = new HttpCookieManager();

        public HttpCookieManager CookieManager
        {
            get { return cookieManager; }
        }
    }
}
