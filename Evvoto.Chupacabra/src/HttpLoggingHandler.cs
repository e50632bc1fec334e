using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Evvoto.Chupacabra
{
    internal class HttpLoggingHandler : DelegatingHandler
    {
        internal Token Token;

        private readonly string[] types = new[] { "html", "text", "xml", "json", "txt", "x-www-form-urlencoded" };

        public HttpLoggingHandler(Token token, HttpMessageHandler innerHandler = null) : base(innerHandler ?? new HttpClientHandler())
        {
            this.Token = token;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var id = Guid.NewGuid().ToString();

            var msg = $"[{id} -   Request]";
            foreach (var header in request.Headers)
            {
            }

            if (request.Content != null)
            {
                foreach (var header in request.Content.Headers)
                {

                }

                if (request.Content is StringContent || IsTextBasedContentType(request.Headers) ||
                    IsTextBasedContentType(request.Content.Headers))
                {
                    var result = await request.Content.ReadAsStringAsync();
                }
            }

            AuthenticationHeaderValue auth;
            if ((auth = request.Headers.Authorization) != null)
            {
                AuthenticationHeaderValue authenticationHeaderValue = null;
                switch (auth.Scheme)
                {
                    case "Bearer":
                        authenticationHeaderValue = new AuthenticationHeaderValue("Bearer", Token.Current);
                        break;
                    case "Basic":
                        authenticationHeaderValue = new AuthenticationHeaderValue("Basic", Token.Basic);
                        break;
                    case "Bearer_Refresh":
                        authenticationHeaderValue = new AuthenticationHeaderValue("Basic", Token.Basic);
                        var refreshToken = new { refresh_token = Token.RefreshToken };
                        request.Content = new StringContent(JsonConvert.SerializeObject(refreshToken), Encoding.UTF8, "application/json");
                        break;
                }
                if (authenticationHeaderValue == null)
                    return new HttpResponseMessage(HttpStatusCode.Unauthorized);
                request.Headers.Authorization = authenticationHeaderValue;
            }

            var reqDateTime = DateTime.Now;
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

            var resDateTime = DateTime.Now;

            msg = $"[{id} - Response]";
            foreach (var header in response.Headers)
            {
            }

            if (response.Content != null)
            {
                foreach (var header in response.Content.Headers)
                {
                }

                if (response.Content is StringContent || IsTextBasedContentType(response.Headers) ||
                    IsTextBasedContentType(response.Content.Headers))
                {
                    var start = DateTime.Now;
                    var result = await response.Content.ReadAsStringAsync();
                    var end = DateTime.Now;
                }
            }

            return response;
        }

        private bool IsTextBasedContentType(HttpHeaders headers)
        {
            if (!headers.TryGetValues("Content-Type", out var values)) return false;

            var header = string.Join(" ", values).ToLowerInvariant();

            return types.Any(t => header.Contains(t));
        }
    }
}
