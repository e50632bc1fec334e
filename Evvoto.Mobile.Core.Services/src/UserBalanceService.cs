/*
 * Loads the signed-in user's cards and keeps the selected card's balance, points and update time
 * in reactive properties. Init fetches and deserializes the card list, first creating a card and
 * running a welcome promotion when none exist, then selects the first card. Change switches among
 * those loaded cards, and Update refreshes them through the cache service. ConnectSocket opens a
 * Socket.IO connection that subscribes for the current card and writes pushed balances back into
 * the same properties. Init, Change and Update also pass the selected card to the user service
 * through SetCardId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Services.Base;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;
using SocketIOClient;
using SocketIOClient.Transport;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class UserBalanceService : CancellableService, IUserBalanceService
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;
        private readonly IAppConfig _appConfig;
        private readonly ITokenService _tokenService;
        private readonly IAppCenterService _appCenterService;

        /// <summary>
        /// Card list used by Change; it is assigned by Init and GenerateCardAndWelcomePromotion but
        /// not by Update.
        /// </summary>
        private List<ApiCard> _apicards;
        
        public int[] Cards { get; private set; }
        public int CurrentCardId { get; private set; }

        public string CardData { get; private set; }

        /// <summary>
        /// [Reactive] makes the setter raise ReactiveUI property-change notifications, so bound
        /// views see every assignment from Init, Change, Update, SetBalance or the socket handler.
        /// </summary>
        [Reactive]
        public double Balance { get; private set; }
        
        [Reactive]
        public double Points { get; private set; }
        
        /// <summary>
        /// Only ForceUpdate sets this; it is a flag for observers and does not start a fetch by
        /// itself.
        /// </summary>
        [Reactive]
        public bool NeedUpdate { get; private set; }

        [Reactive]
        public DateTime DateUpdated { get; private set; }

        private SocketIO socketIoClient;
        /// <summary>
        /// The same event name is used both to emit the subscription request and to listen for
        /// balance pushes.
        /// </summary>
        private const string SocketRequestKey = "card:updateBalance";
        
        /// <summary>
        /// Each dependency may be passed in; a null argument falls back to the Splat locator's
        /// registration.
        /// </summary>
        public UserBalanceService(IChupacabraService chupacabraService = null, ICacheService cacheService = null, ITokenService tokenService = null,
            IUserService userService = null, IAppConfig appConfig = null, IAppCenterService appCenterService = null)
            : base(null)
        {
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Splat.Locator.Current.GetService<IUserService>();
            _appConfig = appConfig ?? Splat.Locator.Current.GetService<IAppConfig>();
            _tokenService = tokenService ?? Splat.Locator.Current.GetService<ITokenService>();
            _appCenterService = appCenterService ?? Splat.Locator.Current.GetService<IAppCenterService>();
        }

        /// <summary>
        /// Observable.FromAsync is cold: nothing is fetched until the result is subscribed, and
        /// each subscription repeats the whole load.
        /// </summary>
        public IObservable<Unit> Init()
        {
            return Observable.FromAsync(async () =>
            {
                var response = await _chupacabraService.GetMyCards(CancellationToken.Token);
                _apicards = JsonConvert.DeserializeObject<List<ApiCard>>(response);

                // A null or empty list triggers card creation, which reassigns _apicards before
                // the first card is read below.
                if (_apicards == null || _apicards.Count == 0)
                {
                    await GenerateCardAndWelcomePromotion();
                }

                Cards = _apicards.Select(x => x.cardId).ToArray();
                // The first card in the response becomes the selected one, e.g. cards 7 and 12
                // select 7.
                var firstOrDefault = _apicards.FirstOrDefault();
                CurrentCardId = firstOrDefault.cardId;
                Balance = firstOrDefault.amount;
                Points = firstOrDefault.points;
                CardData = firstOrDefault.data;
              
                DateUpdated = DateTime.Now;

                _userService.SetCardId(firstOrDefault.cardId);
            }).Select(x => Unit.Default);
        }

        /// <summary>
        /// cardId must be in the list loaded by Init; otherwise firstOrDefault is null and the
        /// property reads below throw NullReferenceException.
        /// </summary>
        public void Change(int cardId)
        {
          var firstOrDefault = _apicards.FirstOrDefault(x => x.cardId == cardId);
          CurrentCardId = firstOrDefault.cardId;
          Balance = firstOrDefault.amount;
          Points = firstOrDefault.points;
          DateUpdated = DateTime.Now;

          _userService.SetCardId(firstOrDefault.cardId);
        }

        /// <summary>
        /// Emits one Unit for each list from GetAndFetchLatest that is non-null and non-empty; null
        /// or empty results are filtered out without touching any state.
        /// </summary>
        public IObservable<Unit> Update()
        {
            return _cacheService.GetAndFetchLatest<List<ApiCard>>(CacheKeys.UserCards(_userService.UserId),
                    () => _chupacabraService.GetMyCards(CancellationToken.Token), null, true)
                .Where(x => x != null && x.Any())
                .Do(response =>
                {
                    Cards = response.Select(x => x.cardId).ToArray();
                   
                    // Balance and points change only if the selected card is still present; if
                    // card 7 has gone, Cards is replaced but Balance and Points keep their old
                    // values.
                    if (Cards.Any(x => x == CurrentCardId))
                    {
                        var firstOrDefault = response.FirstOrDefault(x => x.cardId == CurrentCardId);
                        Balance = firstOrDefault.amount;
                        Points = firstOrDefault.points;
                        DateUpdated = DateTime.Now;

                        _userService.SetCardId(firstOrDefault.cardId);
                    }
                })
                .Select(x => Unit.Default);
        }

        /// <summary>
        /// Overwrites the local value only; a later Update, Change or socket push replaces it.
        /// </summary>
        public void SetBalance(double balance)
        {
            Balance = balance;
        }

        public void SetPoint(double points)
        {
            Points = points;
        }

        /// <summary>
        /// With force true, the cached card list for the current user is deleted, so the next
        /// cached read has nothing stored to return; with false the cache is kept and only the flag
        /// is cleared.
        /// </summary>
        public void ForceUpdate(bool force)
        {
            if (force)
            {
                _cacheService.Delete(CacheKeys.UserCards(_userService.UserId));
            }

            NeedUpdate = force;
        }
        
        /// <summary>
        /// Allocates a card of the configured type, posts a zero-total promotion transaction with
        /// no products for the first card, then reloads the cards. Any exception is reported and
        /// swallowed, leaving _apicards as the last completed step set it.
        /// </summary>
        private async Task GenerateCardAndWelcomePromotion()
        {
            try
            {
                _cacheService.Delete(CacheKeys.UserCards(_userService.UserId));

                await _chupacabraService.AllocateCard(_appConfig.CardTypeId, CancellationToken.Token);
                
                var cards = await _chupacabraService.GetMyCards(CancellationToken.Token);
                _apicards = JsonConvert.DeserializeObject<List<ApiCard>>(cards);

                var sitJson = await _chupacabraService.GetSites(CancellationToken.Token);
                var sites = JsonConvert.DeserializeObject<List<ApiSite>>(sitJson);
                // Picks the first site whose code or description equals "mobile" ignoring case and
                // whose id is nonzero; with no match, siteId falls back to 0.
                var site = sites.FirstOrDefault(s =>
                    (s.code.ToLower().Equals("mobile") || s.description.ToLower().Equals("mobile")) && s.siteId != 0);
                var siteId = site?.siteId ?? 0;

                var request = new GetPromotionTransactionPost
                {
                    CardId = _apicards.FirstOrDefault().cardId,
                    ChannelId = _appConfig.ChannelId,
                    Products = new List<GetPromotionProduct>(),
                    SiteId = siteId,
                    Total = decimal.Zero,
                    CashAmount = decimal.Zero
                };

                await _chupacabraService.PromotionTransaction(request, CancellationToken.Token);
                
                // The cache is cleared again so the reload below reads the cards as they stand
                // after the promotion call, not the copy cached before it.
                _cacheService.Delete(CacheKeys.UserCards(_userService.UserId));

                _apicards = await _cacheService.GetOrFetchLatest<List<ApiCard>>(CacheKeys.UserCards(_userService.UserId),
                    () => _chupacabraService.GetMyCards(CancellationToken.Token));
            }
            catch (Exception e)
            {
                _appCenterService.GenerateReport(e);
            }
            
        }
        
        /// <summary>
        /// Throws when no socket URL is configured. Each call builds a new client with the current
        /// bearer token, WebSocket transport and reconnection off, so a dropped connection stays
        /// down until ConnectSocket runs again.
        /// </summary>
        public async Task ConnectSocket()
        {
            if (string.IsNullOrWhiteSpace(_appConfig.SocketConnectionUrl))
            {
                throw new System.Exception();
            }
            
            socketIoClient = new SocketIO(new Uri(_appConfig.SocketConnectionUrl), new SocketIOOptions
            {
                EIO = 4,
                Reconnection = false,
                Transport = TransportProtocol.WebSocket,
                ExtraHeaders = new Dictionary<string, string>
                {
                    { "Authorization", $"Bearer {_tokenService.Current}" }
                }
            });

            socketIoClient.OnConnected += async (sender, e) =>
            {
                // CurrentCardId is read when the connection opens, so the subscription covers the
                // card selected at that moment; a later Change does not resend it.
                var request = new SocketRequest
                {
                    CardId = CurrentCardId
                };

                string json = JsonConvert.SerializeObject(request);
                
                // Errors from the emit are reported rather than rethrown, because an exception in
                // an async event-handler lambda has no caller to reach.
                try
                {
                    if (socketIoClient.Connected)
                    {
                        await socketIoClient.EmitAsync(SocketRequestKey, json);
                    }
                }
                catch (Exception ex)
                {
                    _appCenterService.GenerateReport(ex);
                }
            };
            
            socketIoClient.OnDisconnected += (sender, e) =>
            {
            };
            
            // A push is applied only if it parses as a list whose first entry is for the selected
            // card; e.g. a push for card 12 while card 7 is selected is ignored, and unparsable
            // JSON is dropped silently.
            socketIoClient.On(SocketRequestKey, response => {
                if (response == null)
                {
                    return;
                }

                var json = response.ToString();

                List<SocketResponse> responses = null;

                try
                {
                    responses = JsonConvert.DeserializeObject<List<SocketResponse>>(json);
                }
                catch (Exception)
                {
                    return;
                }

                var r = responses?.FirstOrDefault();
                
                if (r == null || r.CardId != CurrentCardId)
                {
                    return;
                }

                // Points arrives as an int and is widened to double.
                Points = r.Points;
                Balance = r.Amount;
                
                DateUpdated = DateTime.Now;
            });

            if (socketIoClient != null && !socketIoClient.Connected)
            {
                await socketIoClient.ConnectAsync();
            }
        }

        /// <summary>
        /// Requires ConnectSocket to have run, since that is the only place socketIoClient is
        /// assigned.
        /// </summary>
        public async Task DisconnectSocket()
        {
             await socketIoClient.DisconnectAsync();
        }

        /// <summary>
        /// Payload emitted on connect, serialized as an object with a single cardId field.
        /// </summary>
        private class SocketRequest
        {
            [JsonProperty("cardId")]
            public int CardId { get; set; }
        }
        
        /// <summary>
        /// Shape of each entry in a pushed list; only CardId, Points and Amount are read.
        /// </summary>
        private class SocketResponse
        {
            [JsonProperty("cardId")]
            public int CardId { get; set; }
            
            [JsonProperty("data")]
            public string Data { get; set; }
            
            [JsonProperty("cardTypeId")]
            public int CardTypeId { get; set; }
            
            [JsonProperty("enabled")]
            public bool? Enabled { get; set; }
            
            [JsonProperty("points")]
            public int Points { get; set; }
            
            [JsonProperty("amount")]
            public double Amount { get; set; }

            [JsonProperty("tierLocked")]
            public bool? TierLocked { get; set; }
        }
    }
}
