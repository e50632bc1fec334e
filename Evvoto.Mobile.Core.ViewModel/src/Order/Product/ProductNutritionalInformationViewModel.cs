/*
 * Holds the nutrition and allergen details of one product for display: energy per meal in two
 * units, seven nutrient indicators and two allergen lists. Each value is a [Reactive] property, so
 * a bound view is told whenever it changes. NutritionIndicatorInformation and AllergenInformation
 * are the item types of those properties.
 */
using System.Collections.Generic;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel.Order.Product
{
    public class ProductNutritionalInformationViewModel : ReactiveObject
    {
        [Reactive]
        public long KCalPerMeal { get; set; }
        [Reactive]
        public long KJPerMeal { get; set; }

        [Reactive]
        public NutritionIndicatorInformation Fat { get; set; }
        [Reactive]
        public NutritionIndicatorInformation Saturates { get; set; }
        [Reactive]
        public NutritionIndicatorInformation Sugar { get; set; }
        [Reactive]
        public NutritionIndicatorInformation Salt { get; set; }
        [Reactive]
        public NutritionIndicatorInformation Protein { get; set; }
        [Reactive]
        public NutritionIndicatorInformation Carbs { get; set; }
        [Reactive]
        public NutritionIndicatorInformation Fibre { get; set; }

        [Reactive]
        public List<AllergenInformation> Contains { get; set; }

        [Reactive]
        public List<AllergenInformation> MayContain { get; set; }

        /// <summary>
        /// This flag is set on its own, and nothing here derives it from the Contains list, so
        /// whoever fills that list must also set the flag.
        /// </summary>
        [Reactive]
        public bool ShowHasContains { get; set; }

        [Reactive]
        public bool ShowMayContain { get; set; }

        /// <summary>
        /// Both allergen lists start empty rather than null, so a view can bind to them before data
        /// arrives; the nutrient indicators stay null until they are assigned.
        /// </summary>
        public ProductNutritionalInformationViewModel()
        {
            this.Contains = new List<AllergenInformation>();
            this.MayContain = new List<AllergenInformation>();
        }
    }

    public class NutritionIndicatorInformation : ReactiveObject
    {
        [Reactive]
        public string HexColor { get; set; }
        [Reactive]
        public double Amount { get; set; }
        [Reactive]
        public string AmountDisplay { get; set; }
        [Reactive]
        public string Title { get; set; }
    }

    public class AllergenInformation : ReactiveObject
    {
        [Reactive]
        public string Description { get; set; }
        [Reactive]
        public string ImageSource { get; set; }
    }
}
