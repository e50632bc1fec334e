/*
 * Requests a loyalty card code for display and keeps the on-screen text in step with that request.
 * Load connects the balance socket first when a socket URL is configured, then runs the user
 * service's RequestCode command. The command's results feed CardRequestCode and its executing flag
 * feeds Loading. Observers on the main thread turn these into Code, CardData and ShowError, using
 * "Updating" as a placeholder while a request runs. Going back forces a balance update and counts
 * toward an app review, and Dispose disconnects the socket.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class LoyaltyUserBarcodeViewModel : BaseUserViewModel
    {
        readonly IUserBalanceService _userBalanceService;
        readonly IAppConfig _appConfig;
        readonly IAppReviewService _appReviewService;

        readonly ApiCardRequestCode _cardRequestCode;
        readonly bool _autoRefreshBarcode;

        [Reactive]
        public string Code { get; set; }
        [Reactive]
        public bool ShowError { get; set; }
        [Reactive]
        public string CardData { get; set; }

        ObservableAsPropertyHelper<ApiCardRequestCode> _cardRequestCodeHelper;
        public ApiCardRequestCode CardRequestCode => _cardRequestCodeHelper?.Value;

        ObservableAsPropertyHelper<bool> _loadingHelper;
        /// <summary>
        /// Reads false until the helper is assigned in the constructor, so bindings made earlier
        /// see "not loading".
        /// </summary>
        public bool Loading => _loadingHelper?.Value ?? false;

        public ReactiveCommand<Unit, ApiCardRequestCode> Load { get; }

        public LoyaltyUserBarcodeViewModel(IUserBalanceService userBalanceService = null, IAppConfig appConfig = null, IAppReviewService appReviewService = null)
            : base()
        {
            _userBalanceService = userBalanceService ?? Locator.Current.GetService<IUserBalanceService>();
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _appReviewService = appReviewService ?? Locator.Current.GetService<IAppReviewService>();

            // The socket connect is awaited before the code request, so an exception from
            // ConnectSocket ends the run without requesting a code; such exceptions reach the
            // handler registered at the end of the constructor.
            Load = ReactiveCommand.CreateFromTask(async _ =>
            {
                if (!string.IsNullOrWhiteSpace(_appConfig.SocketConnectionUrl))
                {
                    await _userBalanceService.ConnectSocket();
                }
                return await UserService.Features.RequestCode.Execute();
            });
            Load.IsExecuting.ToProperty(this, x => x.Loading, out _loadingHelper);
            Load.ToProperty(this, x => x.CardRequestCode, out _cardRequestCodeHelper);
            // Each time a run starts, Code is set to the placeholder, replacing any code shown
            // before.
            Load.IsExecuting
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => Code = "Updating")
                .Subscribe();

            // A non-empty code becomes Code, while CardData prefers the balance service's CardData
            // and falls back to the code. For example, a code of "123" with blank service CardData
            // gives CardData "123".
            this.WhenAnyValue(x => x.CardRequestCode)
                .Where(x => x != null && !string.IsNullOrEmpty(x.code))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x =>
                {
                    Code = x.code;
                    CardData = !string.IsNullOrWhiteSpace(_userBalanceService.CardData) ? _userBalanceService.CardData : x.code;
                })
                .Subscribe();

            // WhenAnyValue emits the current value on subscription, so the initial null
            // CardRequestCode sets Code to "" at startup.
            this.WhenAnyValue(x => x.CardRequestCode)
                .Where(x => x == null || string.IsNullOrEmpty(x.code))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => Code = "")
                .Subscribe();

            // Blank codes are filtered out, so clearing Code to "" leaves ShowError unchanged. The
            // error shows only when the placeholder survives a finished run: Code "Updating" with
            // Loading going from true to false gives true, and any real code gives false.
            this.WhenAnyValue(x => x.Code, x => x.Loading)
                .Where(x => !string.IsNullOrWhiteSpace(x.Item1))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(x => x.Item1 == "Updating" && !x.Item2)
                .Do(x => ShowError = x)
                .Subscribe();

            this.CommandExceptionHandler(Load);
        }
        protected override Task BackExecute()
        {
            // Leaving the screen asks the balance service for a forced refresh and counts one step
            // toward an app review prompt before the base navigation runs.
            _userBalanceService.ForceUpdate(true);
            _appReviewService.Increment();
            return base.BackExecute();
        }

        public override void Dispose()
        {
            _userBalanceService.DisconnectSocket();
            base.Dispose();
        }
    }
}
