/*
 * Keeps the first name, last name, email and birth date controls in sync with the view model's
 * MyUser in both directions. It also toggles the initials and edit indicators, and sends the user
 * away when the profile is incomplete. One-way bindings push model values into the controls, and
 * change subscriptions copy edits back into MyUser. All subscriptions are tied to the activation's
 * disposable, so they are released when the view deactivates.
 */
using System;
using System.Reactive.Disposables;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RENBEMEX.Utility;
using RENBEMEX.Services.v1;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Models.Notifications;
using Evvoto.Mobile.Core.XamarinForms.Notifications;
using Evvoto.Mobile.Core.Models;
using ReactiveUI;

namespace RENBEMEX.Views
{
    public partial class UserDetails : BaseView<UserDetailsViewModel>
    {
        public UserDetails()
        {
            // The named controls used below are created from the XAML here, so this call must come
            // before any binding.
            InitializeComponent();

            this.WhenActivated(disposable =>
            {
                // Binding user first name
                this.OneWayBind(ViewModel, vm => vm.MyUser.FirstName, view => view.FirstName.Text)
                    .DisposeWith(disposable);

                // WhenAnyValue emits the current text as soon as it subscribes; Skip(1) drops that
                // first value so only later edits are written into MyUser.FirstName.
                this.WhenAnyValue(a => a.FirstName.Text)
                    .Skip(1)
                    .Subscribe(value =>
                    {
                        ViewModel.MyUser.FirstName = value;
                    }).DisposeWith(disposable);

                this.OneWayBind(ViewModel, vm => vm.MyUser.LastName, view => view.LastName.Text)
                    .DisposeWith(disposable);

                // Uses the same skip-first write-back as the first name, here for the last name.
                this.WhenAnyValue(a => a.LastName.Text)
                    .Skip(1)
                    .Subscribe(value =>
                    {
                        ViewModel.MyUser.LastName = value;
                    }).DisposeWith(disposable);

                this.OneWayBind(ViewModel, vm => vm.MyUser.Email, view => view.Email.Text)
                    .DisposeWith(disposable);

                // Uses the same skip-first write-back, for the email.
                this.WhenAnyValue(a => a.Email.Text)
                    .Skip(1)
                    .Subscribe(value =>
                    {
                        ViewModel.MyUser.Email = value;
                    }).DisposeWith(disposable);

                this.OneWayBind(ViewModel, vm => vm.MyUser.DateOfBirth, view => view.DateOfBirth.Date)
                    .DisposeWith(disposable);

                // Reads the date picker's Date rather than text; the first value is skipped the
                // same way.
                this.WhenAnyValue(a => a.DateOfBirth.Date)
                    .Skip(1)
                    .Subscribe(value =>
                    {
                        ViewModel.MyUser.DateOfBirth = value;
                    }).DisposeWith(disposable);


                // Bindings initials
                this.WhenAnyValue(a => a.ViewModel.MyUser.InitialsCharacter)
                    .Subscribe(value =>
                    {
                        // The visibility change is queued on the UI thread, so it is applied there
                        // whichever thread delivers the value. For example, "AB" shows Initials
                        // and hides Edit, while null or "" does the reverse.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (!string.IsNullOrEmpty(value))
                            {
                                Initials.IsVisible = true;
                                Edit.IsVisible = false;
                            }
                            else
                            {
                                Initials.IsVisible = false;
                                Edit.IsVisible = true;
                            }
                        });
                    }).DisposeWith(disposable);

                // This fires when the MyUser reference itself changes, not when one of its
                // properties is edited.
                this.WhenAnyValue(a => a.ViewModel.MyUser)
                    .Subscribe(async value =>
                    {
                        try
                        {
                            // A null user is ignored. A user with any empty name or email, or with
                            // a birth date equal to DateTime.MinValue, counts as incomplete: for
                            // example, FirstName "Ana" with LastName "".
                            if (value != null && (string.IsNullOrEmpty(value.FirstName) || string.IsNullOrEmpty(value.LastName) || string.IsNullOrEmpty(value.Email) || (value.DateOfBirth == null || value.DateOfBirth == DateTime.MinValue)))
                            {
                                // The result of the logout decides the path: a successful logout
                                // returns to the root page and starts over, and a failed one
                                // closes modals instead.
                                if (await ViewModel.Services.Auth.Logout(Services.v1.Enum.LogOutType.RemoveViewModels))
                                {
                                    await ViewModel.Services.NavigationService.PopToFirstPageAsync();
                                    // Both events are fired after popping to the first page and
                                    // before navigating to the getting-started page.
                                    await ViewModel.Services.Events.FireAsync((int)Services.v1.Enum.EventsEnum.CashAdvanceSubmitLoanOfferAccepted);
                                    await ViewModel.Services.Events.FireAsync((int)Services.v1.Enum.EventsEnum.CashAdvanceSubmitLoanOné);

                                    await ViewModel.Services.NavigationService.NavigateToAsync<GetStartedPage1ViewModel>();
                                }
                                else
                                {
                                    // Two modal pages are popped in sequence.
                                    await ViewModel.Services.NavigationService.PopModalAsync();
                                    await ViewModel.Services.NavigationService.PopModalAsync();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // The async handler's errors are caught and written to the console
                            // here, so they do not escape the subscription.
                            Console.WriteLine(e);
                        }
                    }).DisposeWith(disposable);
            });
        }
    }
}
