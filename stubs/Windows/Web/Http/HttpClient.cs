// Stand-in for WinRT Windows.Web.Http.HttpClient: hands each request to System.Net.Http (see
// HostRedirect for the Host.<hostname> setting and the shared cookies).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Windows.Web.Http
{
    public sealed class HttpClient : IDisposable
    {
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        /// <summary>
        /// The response body; a status outside 2xx throws, as the real client does.
        /// </summary>
        public async Task<string> GetStringAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            var page = await HostRedirect.GetAsync(uri, cancellation.Token).ConfigureAwait(false);
            if (!page.IsSuccessStatusCode)
            {
                throw new global::System.Net.Http.HttpRequestException(string.Format(
                    "Response status code does not indicate success: {0} ({1}).", (int)page.StatusCode, page.ReasonPhrase));
            }
            return page.Text;
        }

        /// <summary>
        /// Cancels the requests still running.
        /// </summary>
        public void Dispose()
        {
            cancellation.Cancel();
        }
    }
}
