using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Services.Base;
using Plugin.StoreReview;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.Services
{
    public class AppReviewService : CancellableService, IAppReviewService
    {
        private readonly IAppConfig _appConfig;
        private readonly IPreferencesService _preferenceService;
        [Reactive] public bool RequiresReviewRequest { get; set; }
        [Reactive] public bool Reviewed { get; set; }
        [Reactive] public bool IgnoredReview { get; set; }
        [Reactive] public int ReviewDurationCount { get; set; }
        private List<int> ReviewDurationCounts { get; set; } = new List<int> {3, 10, 25};

        public AppReviewService(IAppConfig appConfig = null, IPreferencesService preferenceService = null) : base(null)
        {
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _preferenceService = preferenceService ?? Locator.Current.GetService<IPreferencesService>();
            Reviewed = _preferenceService.Get(CacheKeys.Reviewed, false);
            IgnoredReview = _preferenceService.Get(CacheKeys.IgnoredReview, false);
            ReviewDurationCount = _preferenceService.Get(CacheKeys.ReviewDurationCount, 0);
        }

        public void OpenStoreListing()
        {
            CrossStoreReview.Current.OpenStoreListing(GetAppId());
        }

        public void OpenStoreReviewPage()
        {
            CrossStoreReview.Current.OpenStoreReviewPage(GetAppId());
        }

        public async Task RequestReview()
        {
            if(!ReviewDurationCounts.Contains(ReviewDurationCount)) 
                return;
            var res = false;
#if DEBUG
            res = true;
#endif
            await CrossStoreReview.Current.RequestReview(res);
        }

        private string GetAppId()
        {
            if(Device.RuntimePlatform == Device.iOS)
                return _appConfig.iOSAppId;
            return _appConfig.AndroidAppId;
        }

        public void Increment()
        {
            var count = _preferenceService.Get(CacheKeys.ReviewDurationCount, 0);
            count++;
            _preferenceService.Set(CacheKeys.ReviewDurationCount, count);
            ReviewDurationCount = _preferenceService.Get(CacheKeys.ReviewDurationCount, 0);
        }

        public void SetReviewed(bool reviewed)
        {
            _preferenceService.Set(CacheKeys.Reviewed, reviewed);
            Reviewed = _preferenceService.Get(CacheKeys.Reviewed, false);
        }

        public void SetReviewIgnored(bool ignoredReview)
        {
            _preferenceService.Set(CacheKeys.IgnoredReview, ignoredReview);
            IgnoredReview = _preferenceService.Get(CacheKeys.IgnoredReview, false);
        }
    }
}
