using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Views
{
    /// <summary>
    /// The Judo payment page: a JudoWebView on the view model's Source (HTML) or else its Url,
    /// under a loader shown while Loading. The web page's answer (handed by the platform to
    /// JudoWebView.InvokeAction) is executed as PaymentResponse. Back is allowed while CanBack,
    /// which the page sets when it appears and the view model clears while it handles an answer;
    /// going back executes NavigateBack.
    /// </summary>
    public class JudoWeb : BaseView<JudoWebViewModel>
    {
        private readonly JudoWebView Browser;
        private readonly LoaderControl Loader;

        public JudoWeb()
        {
            Browser = new JudoWebView();
            Loader = new LoaderControl { IsVisible = false };
            Content = new Grid { Children = { Browser, Loader } };

            this.WhenActivated(d =>
            {
                d(this.WhenAnyValue(
                        v => v.ViewModel.Source,
                        v => v.ViewModel.Url,
                        (html, url) => string.IsNullOrEmpty(html) ? (WebViewSource)url : new HtmlWebViewSource { Html = html })
                    .BindTo(this, v => v.Browser.Source));
                d(this.OneWayBind(ViewModel, vm => vm.Loading, v => v.Loader.IsVisible));

                Browser.RegisterAction(data =>
                {
                    var viewModel = ViewModel;
                    if (viewModel != null)
                    {
                        Observable.Return<object>(data).InvokeCommand(viewModel.PaymentResponse);
                    }
                });
                d(Disposable.Create(Browser.Cleanup));

                if (ViewModel != null)
                {
                    ViewModel.CanBack = true;
                }
            });
        }

        protected override bool OnBackButtonPressed()
        {
            if (ViewModel?.CanBack == true)
            {
                ViewModel.NavigateBack.Execute().Subscribe();
            }

            return true;
        }
    }
}
