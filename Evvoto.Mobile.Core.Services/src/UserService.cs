/*
 * Keeps the user id, default location and site, first-run, first-login and onboarding flags, card
 * id and consumer reference in reactive properties backed by the preferences service. The
 * constructor loads each value with a default. Each setter writes the preference and then reads it
 * back, so afterwards the property holds what storage returned. LogOut and Clear reset stored
 * values and raise UserLogOut for listeners.
 */
using System;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class UserService : ReactiveObject, IUserService
    {
        public event EventHandler UserLogOut;
        
        public IUserFeatures Features { get; }
        
        [Reactive]
        public int UserId { get; set; }

        [Reactive]
        public int LocationId { get; set; }

        [Reactive]
        public int SiteId { get; set; }

        [Reactive]
        public bool FirstRun { get; set; }

        [Reactive]
        public bool FirstLogin { get; set; }

        [Reactive]
        public bool OnBoardingDone { get; set; }

        [Reactive]
        public int CardId { get; set; }
        
        [Reactive]
        public string ConsumerReference { get; set; }

        private readonly IPreferencesService _preferencesService;
        private readonly ICacheService _cacheService;

        public UserService(IPreferencesService preferencesService = null, ICacheService cacheService = null)
        {
            _preferencesService = preferencesService ?? Splat.Locator.Current.GetService<IPreferencesService>();
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
            // Features comes only from the locator; unlike the other dependencies, it cannot be
            // passed in.
            Features = Splat.Locator.Current.GetService<IUserFeatures>();
            
            // The second arguments are the defaults: -1 for ids, true for FirstRun and FirstLogin,
            // false for OnBoardingDone, and an empty reference.
            UserId = _preferencesService.Get(Constants.UserIdKey, -1);
            LocationId = _preferencesService.Get(Constants.DefaultLocationIdKey, -1);
            SiteId = _preferencesService.Get(Constants.DefaultSiteIdKey, -1);
            FirstRun = _preferencesService.Get(Constants.IsFirstApplicationRunKey, true);
            FirstLogin = _preferencesService.Get(Constants.IsFirstLogin, true);
            OnBoardingDone = _preferencesService.Get(Constants.OnBoardingDone, false);
            CardId = _preferencesService.Get(Constants.UserCardId, -1);
            // The reference key is built from UserId, so this read must follow the UserId load;
            // with no stored user, it reads the key for -1.
            ConsumerReference = _preferencesService.Get(Constants.UserReference(this.UserId), "");
        }

        /// <summary>
        /// Reads the cached user under the key for the current UserId; after LogOut this is the key
        /// for -1.
        /// </summary>
        public ApiCurrentUser GetCurrent()
        {
            return _cacheService.Get<ApiCurrentUser>(CacheKeys.UserKey(UserId));
        }

        public void SetUserId(int userId)
        {
            // Reading back after writing keeps UserId equal to what the preferences service
            // stored.
            _preferencesService.Set(Constants.UserIdKey, userId);
            UserId = _preferencesService.Get(Constants.UserIdKey, -1);
        }

        public void SetLocationId(int locationId)
        {
            _preferencesService.Set(Constants.DefaultLocationIdKey, locationId);
            LocationId = _preferencesService.Get(Constants.DefaultLocationIdKey, -1);
        }

        public void SetSiteId(int siteId)
        {
            _preferencesService.Set(Constants.DefaultSiteIdKey, siteId);
            SiteId = _preferencesService.Get(Constants.DefaultSiteIdKey, -1);
        }

        public void SetFirstRun(bool firstRun)
        {
            _preferencesService.Set(Constants.IsFirstApplicationRunKey, firstRun);
            FirstRun = _preferencesService.Get(Constants.IsFirstApplicationRunKey, true);
        }
        
        public void SetFirstLogin(bool firstLoginIn)
        {
            _preferencesService.Set(Constants.IsFirstLogin, firstLoginIn);
            FirstLogin = _preferencesService.Get(Constants.IsFirstLogin, true);
        }

        public void SetOnBoardingDone(bool onBoardingDone)
        {
            _preferencesService.Set(Constants.OnBoardingDone, onBoardingDone);
            OnBoardingDone = _preferencesService.Get(Constants.OnBoardingDone, false);
        }

        public void SetCardId(int cardId)
        {
            _preferencesService.Set(Constants.UserCardId, cardId);
            CardId = _preferencesService.Get(Constants.UserCardId, -1);
        }

        /// <summary>
        /// The key uses the current UserId, so the user id must be set first; a reference saved for
        /// user 5 is not found after switching to user 6.
        /// </summary>
        public void SetConsumerReference(string consumerReference)
        {
            _preferencesService.Set(Constants.UserReference(this.UserId), consumerReference);
            ConsumerReference = _preferencesService.Get(Constants.UserReference(this.UserId), "");
        }

        /// <summary>
        /// Resets user, location and site to -1 in storage and in memory, then raises UserLogOut;
        /// card id, consumer reference, first-login and onboarding values are left as they were.
        /// </summary>
        public void LogOut()
        {
             _preferencesService.Set(Constants.UserIdKey, -1);
             _preferencesService.Set(Constants.DefaultLocationIdKey, -1);
             _preferencesService.Set(Constants.DefaultSiteIdKey, -1);

            UserId = _preferencesService.Get(Constants.UserIdKey, -1);
            LocationId = _preferencesService.Get(Constants.DefaultLocationIdKey, -1);
            SiteId = _preferencesService.Get(Constants.DefaultSiteIdKey, -1);
            
            OnUserLogOut();
        }

        /// <summary>
        /// LogOut runs first, so UserLogOut handlers fire before the first-run and onboarding
        /// preferences are reset; FirstLogin is only reloaded here, not changed.
        /// </summary>
        public void Clear()
        {
            LogOut();
            
            _preferencesService.Set(Constants.IsFirstApplicationRunKey, true);
            _preferencesService.Set(Constants.OnBoardingDone, false);

            FirstLogin = _preferencesService.Get(Constants.IsFirstLogin, true);
            OnBoardingDone = _preferencesService.Get(Constants.OnBoardingDone, false);
        }
        
        /// <summary>
        /// Virtual so a subclass can extend the notification; the null-conditional call skips
        /// raising it when nothing is subscribed.
        /// </summary>
        protected virtual void OnUserLogOut()
        {
            UserLogOut?.Invoke(this, EventArgs.Empty);
        }
    }
}
