using System.Threading;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Models;

namespace Evvoto.Mobile.JudoPay
{
    public interface IJudoWebService
    {
        Task<string> CreatePaymentSession(PaymentSession payment, CancellationToken cancellationToken);

        IJudoWebService Init(string urlBase);
    }
}
