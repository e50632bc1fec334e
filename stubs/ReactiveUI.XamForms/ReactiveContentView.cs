// Stand-in for ReactiveUI.XamForms (not served here): only the members RENBEMEX calls.
using System;
using ReactiveUI;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    /// <summary>
    /// A ContentView that is a ReactiveUI view. ViewModel is a bindable property kept in step with
    /// BindingContext both ways: setting ViewModel sets BindingContext, and a new (also inherited)
    /// BindingContext of type TViewModel becomes the ViewModel (any other BindingContext leaves
    /// ViewModel null and BindingContext untouched).
    /// </summary>
    public class ReactiveContentView<TViewModel> : ContentView, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel),
            typeof(TViewModel),
            typeof(ReactiveContentView<TViewModel>),
            default(TViewModel),
            BindingMode.OneWay,
            propertyChanged: OnViewModelChanged);

        private bool _syncingFromContext;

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

        /// <summary>
        /// Same as ReactiveUI's <c>this.WhenActivated(block)</c>. Not in the real library: RENBEMEX's
        /// UserCardTemplate calls <c>WhenActivated(d => ...)</c> without <c>this.</c>, which only
        /// compiles against an instance member.
        /// </summary>
        protected IDisposable WhenActivated(Action<Action<IDisposable>> block)
        {
            return ViewForMixins.WhenActivated(this, block);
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

        private static void OnViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ReactiveContentView<TViewModel>)bindable;
            if (!view._syncingFromContext && !ReferenceEquals(view.BindingContext, newValue))
            {
                view.BindingContext = newValue;
            }
        }
    }
}
