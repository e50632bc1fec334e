/*
 * Wraps a Refit client for a payment-session endpoint. Init builds the HTTP pipeline and must run
 * before CreatePaymentSession, which would otherwise use a null _api. Every call goes through
 * ExecuteApiCall, which retries on ApiException and turns the response into its body text via
 * Resolve. TLS certificates are accepted only when the platform reports no policy errors, and
 * single named errors are passed to SSLErrorHandler.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Models;
using Polly;
using Refit;

namespace Evvoto.Mobile.JudoPay;

public class JudoWebService : IJudoWebService
{
    /// <summary>
    /// Set only by Init; null until then.
    /// </summary>
    private IJudoWebApi _api;
    private HttpLoggingHandler _handler;

    private string ApiUrl { get; set; }
    public Action<string> SSLErrorHandler { get; set; }

    public Task<string> CreatePaymentSession(PaymentSession payment, CancellationToken cancellationToken)
    {
        return ExecuteApiCall(() => { return _api.CreatePaymentSession(payment, cancellationToken); });
    }

    public IJudoWebService Init(string urlBase)
    {
        ApiUrl = urlBase;
        // Sends every TLS certificate check made by this client through
        // ServerCertificateCustomValidationCallback.
        var handler = new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = ServerCertificateCustomValidationCallback
        };
        _handler = new HttpLoggingHandler(handler);

        var httpClient = new HttpClient(_handler)
        {
            BaseAddress = new Uri(ApiUrl)
        };
        _api = RestService.For<IJudoWebApi>(httpClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));

        // Returns the same instance so construction and Init can be chained.
        return this;
    }

    internal async Task<string> ExecuteApiCall(Func<Task<HttpResponseMessage>> method)
    {
        // Makes up to four attempts, the first plus three retries, with a 300 ms delay before each
        // retry. Only ApiException triggers a retry; exceptions that are not ApiException
        // propagate without retry.
        return await Policy.Handle<ApiException>()
            .RetryAsync(3, async (exception, retryCount) => { await Task.Delay(300).ConfigureAwait(false); }).ExecuteAsync(async () =>
            {
                return await (await method()).Resolve();
            });
    }

    internal bool ServerCertificateCustomValidationCallback(HttpRequestMessage message,
        X509Certificate2 certificate,
        X509Chain chain,
        System.Net.Security.SslPolicyErrors policy)
    {
        var output = "";

        switch (policy)
        {
            case System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors:
                output = "RemoteCertificateChainErrors";
                break;
            case System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch:
                output = "RemoteCertificateNameMismatch";
                break;
            case System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable:
                output = "RemoteCertificateNotAvailable";
                break;
            case System.Net.Security.SslPolicyErrors.None:
                break;
        }

        if (!string.IsNullOrEmpty(output))
        {
            SSLErrorHandler?.Invoke(output);
        }

        // A combined flags value, such as chain errors plus name mismatch, matches no case above,
        // so the handler is not called, but the certificate is still rejected here.
        return policy == System.Net.Security.SslPolicyErrors.None;
    }
}
