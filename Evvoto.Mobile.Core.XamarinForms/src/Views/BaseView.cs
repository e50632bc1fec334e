using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;

namespace Evvoto.Mobile.Core.XamarinForms.Views
{
    /// <summary>
    /// Base of the app's pages. While active it answers its view model's UserInteraction with
    /// dialogs and, when a BaseUserViewModel sets ReadyToGoBack, clears the flag and goes back
    /// through the INavigationService. The back button is refused for the view model types that
    /// IForbiddenCanBack lists.
    /// </summary>
    public class BaseView<TViewModel> : ReactiveContentPage<TViewModel>
        where TViewModel : BaseViewModel
    {
        public BaseView()
        {
            this.WhenActivated(d =>
            {
                var dialogs = new SerialDisposable().DisposeWith(d);
                this.WhenAnyValue(v => v.ViewModel)
                    .Subscribe(vm => dialogs.Disposable = Dialogs.Register(this, vm))
                    .DisposeWith(d);

                this.WhenAnyValue(v => v.ViewModel)
                    .Select(vm => vm is BaseUserViewModel user
                        ? user.WhenAnyValue(x => x.ReadyToGoBack).Where(ready => ready).Select(_ => user)
                        : Observable.Empty<BaseUserViewModel>())
                    .Switch()
                    .Subscribe(user =>
                    {
                        user.ReadyToGoBack = false;
                        Locator.Current.GetService<INavigationService>()?.Back(true);
                    })
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// Same as WhenActivated: the block runs each time the page appears, and what it hands to
        /// its argument is disposed when the page disappears.
        /// </summary>
        protected void Loaded(Action<Action<IDisposable>> block)
        {
            this.WhenActivated(block);
        }

        protected override bool OnBackButtonPressed()
        {
            var forbidden = Locator.Current.GetService<IForbiddenCanBack>();
            if (ViewModel != null && forbidden?.Types?.Contains(ViewModel.GetType()) == true)
            {
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
