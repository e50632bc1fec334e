/*
 * Registers a user through the Chupacabra service and exposes the result as an observable. When
 * the response says the account needs activation, the observable fails with a dedicated exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Services.Base;
using Evvoto.Mobile.Core.Services.Extensions;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class RegisterService : CancellableService, IRegisterService
    {
        private readonly IChupacabraService _chupacabraService;
        public RegisterService(IChupacabraService chupacabraService = null) : base(null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }
        
        public IObservable<Unit> Register(ApiRegisterUserRequest user)
        {
            // Register on the Chupacabra service is called right away, when this method runs, not
            // when the observable is subscribed. Its cancellation token comes from the
            // CancellableService base.
            return _chupacabraService.Register(user.ToChupacabra(), CancellationToken.Token).ToObservable()
                .Select(x =>
                {
                    ChupacabraError activationError = null;
                    try
                    {
                        // Any response that is not a JSON error list lands in the empty catch and
                        // counts as success. This covers a parse failure, a null list, and an
                        // error with a null Code.
                        var errors = JsonConvert.DeserializeObject<List<ChupacabraError>>(x);
                        // Only the first error in the list is checked against the activation code.
                        // Other errors do not fail the observable.
                        if(errors.Any() && errors.FirstOrDefault().Code.Equals("USER_REGISTERED_ACTIVATION_NEEDED"))
                            activationError = errors.FirstOrDefault();
                    }
                    catch {}
                    if(activationError != null)
                        throw new ChupacabraUserNeedActivationException(activationError);
                    return Unit.Default;
                });
            
        }
    }
}
