using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Evvoto.Mobile.JudoPay
{
    /// <summary>
    /// Puts the gateway's token and secret in place of the Basic scheme that IJudoWebApi names.
    /// </summary>
    internal class HttpLoggingHandler : DelegatingHandler
    {
        public HttpLoggingHandler(HttpMessageHandler innerHandler = null) : base(innerHandler ?? new HttpClientHandler())
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Headers.Authorization?.Scheme == "Basic")
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", JudoHelper.PaymentSessionToken());
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
