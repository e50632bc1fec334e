/*
 * Shows one Offer as a card: once the view is activated, it copies the offer's image address,
 * texts, redeemed and required counts and required-amount text one way into named XAML controls,
 * and drops those bindings on deactivation.
 */
using System;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferWithReward : ReactiveContentView<Offer>
    {
        public OfferWithReward()
        {
            InitializeComponent();

            // Each binding passed to d is disposed on deactivation, so activating again does not
            // stack duplicate subscriptions.
            this.WhenActivated(d =>
            {
                // The address string goes through new Uri(s), which throws for a null or malformed
                // value.
                d(this.OneWayBind(ViewModel, vm => vm.ImgSrc, v => v.Image.Source,
                    s => ImageSource.FromUri(new Uri(s))));

                d(this.OneWayBind(ViewModel, vm => vm.CustomerDescription, v => v.CustomerDescription.Text));

                d(this.OneWayBind(ViewModel, vm => vm.Description, v => v.Description.Text));
                d(this.OneWayBind(ViewModel, vm => vm.AdditionalDescription, v => v.AdditionalDescription.Text));
                // Redeemed and Required set the progress control's start and end counts, and
                // IsAmountRequired decides whether that control is visible.
                d(this.OneWayBind(ViewModel, vm => vm.Redeemed, v => v.OfferProgress.FromCount));
                d(this.OneWayBind(ViewModel, vm => vm.IsAmountRequired, v => v.OfferProgress.IsVisible));
                d(this.OneWayBind(ViewModel, vm => vm.Required, v => v.OfferProgress.ToCount));
                d(this.OneWayBind(ViewModel, vm => vm.AmountRequiredText, v => v.AmountRequired.Text));
            });
        }
    }
}
