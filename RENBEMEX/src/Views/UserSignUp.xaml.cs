/*
 * Connects the sign-up page to its view model through ReactiveUI once the page becomes active.
 * Each form field control gets its own child view model, the taps and the register button are tied
 * to view model commands, and the page texts are read from localized strings. Every binding is
 * handed to the activation disposer, so it lasts only while the page is active.
 */
using System;
using Evvoto.Mobile.Core;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.ViewModel;
using Xamarin.Forms;

using ReactiveUI;
using I18NPortable;

namespace RENBEMEX.Views
{
    public partial class UserSignUp : BaseView<UserSignUpViewModel>
    {
        public UserSignUp()
        {
            // This must run first: it creates the named XAML controls that the bindings below
            // refer to.
            InitializeComponent();

            #region Bindings
            this.WhenActivated((Action<IDisposable> d) =>
            {
                // "Tapped" names the TapBack event that fires Back; the other command bindings
                // name no event and use ReactiveUI's default for their control.
                d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack, "Tapped"));
    
                // These bindings are one-way, so a control is given its view model's child object
                // but never writes it back.
                d(this.OneWayBind(ViewModel, vm => vm.FirstName, v => v.FirstName.ViewModel));
    
                d(this.OneWayBind(ViewModel, vm => vm.Surname, v => v.Surname.ViewModel));
    
                d(this.OneWayBind(ViewModel, vm => vm.Email, v => v.Email.ViewModel));
    
                d(this.OneWayBind(ViewModel, vm => vm.Password, v => v.Password.ViewModel));
    
                d(this.OneWayBind(ViewModel, vm => vm.ConfirmPassword, v => v.ConfirmPassword.ViewModel));
    
                d(this.OneWayBind(ViewModel, vm => vm.DateOfBirth, v => v.DateOfBirth.ViewModel));
    
                d(this.OneWayBind(ViewModel, vm => vm.AcceptTermsAndConditions, v => v.AcceptTerms.ViewModel));
    
                d(this.OneWayBind(ViewModel, vm => vm.AllowContact, v => v.AllowContact.ViewModel));
    
                d(this.BindCommand(ViewModel, vm => vm.TermsAndConditions, v => v.TapTermsAndConditions));
    
                d(this.BindCommand(ViewModel, vm => vm.Policy, v => v.TapPolicy));
    
                d(this.BindCommand(ViewModel, vm => vm.Register, v => v.Register));
    
                // The loader is visible only while Registering is true.
                d(this.OneWayBind(ViewModel, vm => vm.Registering, v => v.LoaderControl.IsVisible));
    
                // Page texts are looked up by key in Strings, so the wording comes from the
                // localization tables rather than the XAML.
                d(this.OneWayBind(ViewModel, vm => vm.Strings["UserSignUp.Title"], v => v.PageTitle.Text));
    
                d(this.OneWayBind(ViewModel, vm => vm.Strings["UserSignUp.DateOfBirthConfidential"], v => v.BirthdayConfidential.Text));
    
                d(this.OneWayBind(ViewModel, vm => vm.Strings["UserSignUp.TermsAndConditions"], v => v.TermsAndConditions.Text));
    
                d(this.OneWayBind(ViewModel, vm => vm.Strings["UserSignUp.TermsAndConditionsLink"], v => v.TermsAndConditionsLink.Text));
    
                d(this.OneWayBind(ViewModel, vm => vm.Strings["UserSignUp.TermsAndConditionsAnd"], v => v.TermsAndConditionsAnd.Text));
    
                d(this.OneWayBind(ViewModel, vm => vm.Strings["UserSignUp.TermsAndConditionsPolicyLink"], v => v.TermsAndConditionsPolicyLink.Text));
    
                d(this.OneWayBind(ViewModel, vm => vm.Strings["UserSignUp.Register"], v => v.Register.Text));
            });
            #endregion Bindings
        }
    }
}
