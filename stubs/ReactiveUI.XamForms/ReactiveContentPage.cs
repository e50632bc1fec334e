// Stand-in for ReactiveUI.XamForms (not served here): only the members RENBEMEX calls.
using ReactiveUI;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    /// <summary>
    /// A ContentPage that is a ReactiveUI view. ViewModel is a bindable property kept in step with
    /// BindingContext both ways: setting ViewModel sets BindingContext, and a new BindingContext of
    /// type TViewModel becomes the ViewModel (any other BindingContext leaves ViewModel null).
    /// </summary>
    public class ReactiveContentPage<TViewModel> : ContentPage, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel),
            typeof(TViewModel),
            typeof(ReactiveContentPage<TViewModel>),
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
            var page = (ReactiveContentPage<TViewModel>)bindable;
            if (!page._syncingFromContext && !ReferenceEquals(page.BindingContext, newValue))
            {
                page.BindingContext = newValue;
            }
        }
    }
}
