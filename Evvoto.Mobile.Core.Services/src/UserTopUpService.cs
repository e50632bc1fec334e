/*
 * Holds the result of a payment and submits it as a top-up. SetResult must be called before TopUp,
 * because TopUp sends whatever Result currently holds. The feature is looked up from the service
 * locator on every call.
 */
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class UserTopUpService : ReactiveObject, IUserTopUpService
    {
        private IFeatureTopUp _topUp => Locator.Current.GetService<IFeatureTopUp>();

        [Reactive] public ApiOrderPayResult Result { get; set; }

        public void SetResult(ApiOrderPayResult result)
        {
            Result = result;
        }

        public Task TopUp()
        {
            return _topUp.Execute(Result);
        }
    }
}
