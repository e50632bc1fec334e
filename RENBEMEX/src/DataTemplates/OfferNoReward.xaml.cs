/*
 * Displays an Offer in a Xamarin.Forms view, one-way binding its image and two description texts
 * from the view model once the view is activated.
 */
using System;
using Xamarin.Forms;

using Evvoto.Mobile.Core.Models;

using ReactiveUI;
using ReactiveUI.XamForms;

using Xamarin.Forms.Xaml;

namespace RENBEMEX.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferNoReward : ReactiveContentView<Offer>
    {
        public OfferNoReward()
        {
            InitializeComponent();
            // Each binding is passed to d so it is disposed when the view deactivates.
            this.WhenActivated(d => {
                // ImgSrc is parsed as a Uri, and the image is loaded from that address.
                d(this.OneWayBind(ViewModel, vm => vm.ImgSrc, v => v.Image.Source, s => ImageSource.FromUri(new Uri(s))));
                d(this.OneWayBind(ViewModel, vm => vm.CustomerDescription, v => v.CustomerDescription.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Description, v => v.Description.Text));
            });
        }
    }
}
