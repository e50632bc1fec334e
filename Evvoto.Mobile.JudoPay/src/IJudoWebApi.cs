using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Models;
using Refit;

namespace Evvoto.Mobile.JudoPay
{
    /// <summary>
    /// JudoPay web payments API. The Basic scheme names no credentials; HttpLoggingHandler puts in
    /// the gateway's token and secret.
    /// </summary>
    [Headers("Content-Type: application/json", "Accept: application/json", "Api-Version: 6.0.0.0")]
    interface IJudoWebApi
    {
        [Headers("Authorization: Basic")]
        [Post("/webpayments/payments")]
        Task<HttpResponseMessage> CreatePaymentSession([Body] PaymentSession payment, CancellationToken cancellationToken);
    }
}
