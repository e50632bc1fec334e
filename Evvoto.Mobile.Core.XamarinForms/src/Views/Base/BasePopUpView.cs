using System;
using System.Reactive.Disposables;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Views.Base
{
    /// <summary>
    /// Base of the app's popups (shown by Rg.Plugins.Popup's PopupNavigation). ViewModel is kept
    /// in step with BindingContext, as on a ReactiveContentPage; while active the popup answers
    /// its view model's UserInteraction with dialogs.
    /// </summary>
    public class BasePopUpView<TViewModel> : PopupPage, IViewFor<TViewModel>
        where TViewModel : BaseViewModel
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel),
            typeof(TViewModel),
            typeof(BasePopUpView<TViewModel>),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var popup = (BasePopUpView<TViewModel>)bindable;
                if (!popup._syncingFromContext && !ReferenceEquals(popup.BindingContext, newValue))
                {
                    popup.BindingContext = newValue;
                }
            });

        private bool _syncingFromContext;

        public BasePopUpView()
        {
            this.WhenActivated(d =>
            {
                var dialogs = new SerialDisposable().DisposeWith(d);
                this.WhenAnyValue(v => v.ViewModel)
                    .Subscribe(vm => dialogs.Disposable = Dialogs.Register(this, vm))
                    .DisposeWith(d);
            });
        }

        public TViewModel ViewModel
        {
            get { return (TViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            set { ViewModel = (TViewModel)value; }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _syncingFromContext = true;
            try
            {
                ViewModel = BindingContext as TViewModel;
            }
            finally
            {
                _syncingFromContext = false;
            }
        }
    }
}
