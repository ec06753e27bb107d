/*
 * Marks every request passing through its HttpClient pipeline so the browser's fetch includes
 * credentials such as cookies, even cross-origin, and then passes the request on.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.WebAssembly.Http;

namespace QuareVex.Client.SignalR
{
    public class IncludeRequestCredentialsMessageHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Must be set before base.SendAsync, because the browser handler reads this option
            // when it issues the fetch.
            request.SetBrowserRequestCredentials(BrowserRequestCredentials.Include);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
