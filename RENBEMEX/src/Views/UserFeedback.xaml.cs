/*
 * Connects the feedback form to its view model while the view is active. It runs the Load command
 * once one exists, binds the back and send taps to commands, and shows name, email, subject and
 * feedback types one way. The message text is bound both ways, and a loader shows while loading or
 * sending. Tapping the picker area focuses the picker unless only one feedback type exists.
 */
using System;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Evvoto.Mobile.Core.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Linq;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserFeedback : BaseView<SendFeedbackViewModel>
    {
        public UserFeedback()
        {
            InitializeComponent();

            // Each subscription passed to d is disposed when the view deactivates.
            this.WhenActivated(d =>
            {
                // Null is filtered so Load runs only once a view model with a command is present.
                d(this.WhenAnyValue(v => v.ViewModel.Load)
                    .Where(x => x != null)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.Load));

                d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack));
                d(this.BindCommand(ViewModel, vm => vm.Send, v => v.TapSend));

                d(this.OneWayBind(ViewModel, vm => vm.Name, v => v.Name.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Email, v => v.Email.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Subject, v => v.PickerMask.Text));
                d(this.OneWayBind(ViewModel, vm => vm.FeedbackTypes, v => v.PickerElement.ItemsSource));
                d(this.Bind(ViewModel, vm => vm.Message, v => v.Message.Text));

                // ObserveOn moves the visibility change onto the UI thread. The loader shows if
                // either flag is true.
                d(this.WhenAnyValue(v => v.ViewModel.Loading, v => v.ViewModel.Sending)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Do(x => Loader.IsVisible = x.Item1 || x.Item2)
                    .Subscribe());
            });
        }

        public void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // With a single feedback type there is nothing to choose, so the picker is not opened.
            if (ViewModel.FeedbackTypes.Count == 1)
            {
                return;
            }

            // focus on picker element
            PickerElement.Focus();
        }
    }
}
