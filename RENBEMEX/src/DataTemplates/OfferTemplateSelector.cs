/*
 * Chooses the display template for each offer item, using the reward layout when Required is
 * positive and the plain layout otherwise.
 */
using Evvoto.Mobile.Core.Models;
using Xamarin.Forms;

namespace RENBEMEX.DataTemplates {
    public class OfferTemplateSelector : DataTemplateSelector {
        private readonly DataTemplate _withReward;
        private readonly DataTemplate _noReward;

        /// <summary>
        /// Both templates are built once here and reused for every item.
        /// </summary>
        public OfferTemplateSelector() {
            _withReward = new DataTemplate(typeof(OfferWithReward));
            _noReward = new DataTemplate(typeof(OfferNoReward));
        }
        
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) {
            // Any item that is not an Offer throws InvalidCastException here.
            var offer = (Offer) item;

            // Zero and negative values fall through to the no-reward template.
            if (offer.Required > 0) {
                return _withReward;
            }
        
            return _noReward;
        }
    }
}
