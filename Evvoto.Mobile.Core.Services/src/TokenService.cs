/*
 * Keeps the current access token in step with the token cache for the signed-in user. The
 * constructor wires two callbacks into the Chupacabra service: one caches each new token and
 * refreshes Current, and the other reports SSL errors. Init then restores a previously cached
 * token at start-up.
 */
using System.Threading.Tasks;
using Splat;

using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Services.Extensions;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Services
{
    public class TokenService : ITokenService
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;
        private readonly IAppCenterService _appCenterService;
        public string Current { get; set; }


        /// <summary>
        /// Any dependency not passed in is resolved from the Splat locator, so the constructor can
        /// be called with no arguments.
        /// </summary>
        public TokenService(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IUserService userService = null, IAppCenterService appCenterService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _appCenterService = appCenterService ?? Locator.Current.GetService<IAppCenterService>();

            _chupacabraService.Saver = token =>
            {
                // The token is cached under the current user's id and read back as ApiToken, so
                // Current reflects the cached copy and not the callback argument itself.
                _cacheService.Set(CacheKeys.UserTokenKey(_userService.UserId), token);
                var savedtoken = _cacheService.Get<ApiToken>(CacheKeys.UserTokenKey(_userService.UserId));
                Current = savedtoken.access_token;
            };

            _chupacabraService.SSLErrorHandler = error =>
            {
                var log = new AppCenterLogModel()
                {
                    Severity = Severity.Error,
                    Properties = new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "SSL_ERROR",  error }
                    }
                };

                // Each SSL error is sent as one Error-severity report, with the error text under
                // the SSL_ERROR property.
                _appCenterService.GenerateReport(log);

            };

        }

        public Task<bool> Init()
        {
            var savedtoken = _cacheService.Get<ApiToken>(CacheKeys.UserTokenKey(_userService.UserId));

            // Returns true only when a cached token exists for the current user; the result is
            // available synchronously.
            if (savedtoken != null)
            {
                Current = savedtoken.access_token;
                _chupacabraService.SetSavedToken(savedtoken.ToChupacabra());
                return Task.FromResult(true);
            }

            return Task.FromResult(false);

        }

    }

}
