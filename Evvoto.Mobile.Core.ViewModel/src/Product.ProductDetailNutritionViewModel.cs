/*
 * Fetches allergen and nutrition data for the product picked in the site service and turns it into
 * one ProductNutritionalInformationViewModel for display. Each non-null SelectedProduct runs Load,
 * which stores the raw Allergens and Nutritions lists. Each result of Load then runs SetNutrition.
 * SetNutrition reads calories and five nutrients from those lists, colours each nutrient against
 * its thresholds, and maps allergens to text and icons. The public lists and private indicator
 * fields are the state the two commands share, so SetNutrition relies on Load having filled them
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel.Order.Product;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class ProductDetailNutritionViewModel : ProductDetailViewModel
    {
        private readonly IProductService _productService;
        private readonly ISiteService _siteService;
        private readonly bool _productSelected;

        /// <summary>
        /// Takes the product to fetch. Selection changes invoke it, but it can also be invoked
        /// directly, and a null product then throws on productId.
        /// </summary>
        public ReactiveCommand<ApiMenuProduct, Unit> Load { get; }

        /// <summary>
        /// Builds the display from Allergens and Nutritions as they currently stand. If it runs on
        /// its own, it uses the last Load's data or empty lists.
        /// </summary>
        public ReactiveCommand<Unit, Unit> SetNutrition { get; }

        // Display
        [Reactive]
        public ProductNutritionalInformationViewModel Nutrition { get; set; }

        /// <summary>
        /// Holds text such as "250 calories", taken from the per-portion value of the row described
        /// as "Calories".
        /// </summary>
        [Reactive]
        public string Calories { get; set; }

        // Entity
        public List<ApiAllergen> Allergens { get; set; }

        /// <summary>
        /// Holds the raw rows. Calories are matched by Description and nutrients by NutritionId.
        /// </summary>
        public List<ApiNutrition> Nutritions { get; set; }

        /// <summary>
        /// The long cast truncates toward zero, so a per-portion value of 249.9 gives 249.
        /// </summary>
        private long _calories { get; set; }
        private NutritionIndicatorInformation _fat { get; set; }
        private NutritionIndicatorInformation _saturates { get; set; }
        private NutritionIndicatorInformation _sugar { get; set; }
        private NutritionIndicatorInformation _salt { get; set; }
        private NutritionIndicatorInformation _protein { get; set; }
        private NutritionIndicatorInformation _carbs { get; set; }
        private NutritionIndicatorInformation _fibre { get; set; }
        /// <summary>
        /// Rebuilt with one entry per allergen row, in the order of the fetched list.
        /// </summary>
        private List<AllergenInformation> _contains { get; set; }
        private bool _showHasContains { get; set; }

        [ObservableAsProperty]
        public bool LoadingNutrition { get; }

        public ProductDetailNutritionViewModel(IProductService productService = null, ISiteService siteService = null) : base()
        {
            _productService = productService ?? Splat.Locator.Current.GetService<IProductService>();
            _siteService = siteService ?? Splat.Locator.Current.GetService<ISiteService>();

            // SetNutrition is created before Load because the InvokeCommand wiring below needs the
            // instance to exist.
            SetNutrition = ReactiveCommand.CreateFromTask(SetNutritionExecute);
            // LoadingNutrition is bound from both commands' IsExecuting, so it reflects whichever
            // was registered last by ReactiveUI's rules.
            SetNutrition.IsExecuting.ToPropertyEx(this, x => x.LoadingNutrition);

            Load = ReactiveCommand.CreateFromTask<ApiMenuProduct, Unit>(LoadExecute);
            // Each completed Load triggers SetNutrition, so the view is rebuilt only after both
            // lists are fetched.
            Load.InvokeCommand(SetNutrition).DisposeWith(Disposables);
            Load.IsExecuting.ToPropertyEx(this, x => x.LoadingNutrition);

            // Every non-null product selection reloads; null selections are ignored, leaving the
            // last data shown.
            _siteService
                .WhenAnyValue(x => x.SelectedProduct)
                .Where(x => x != null)
                .InvokeCommand(Load)
                .DisposeWith(Disposables);

            // A Load that throws produces no result, so SetNutrition is not triggered and the
            // previous Nutrition stays shown.
            this.CommandExceptionHandler(Load);
            this.CommandExceptionHandler(SetNutrition);
        }

        private async Task<Unit> LoadExecute(ApiMenuProduct product)
        {
            // The two requests run one after another, not in parallel.
            Allergens = await _productService.GetAllergen(product.productId);
            // Both lists are assigned on every successful call, so SetNutrition sees only the
            // latest product's rows.
            Nutritions = await _productService.GetNutrition(product.productId);

            return Unit.Default;
        }

        private async Task<Unit> SetNutritionExecute()
        {
            // Both lists are defaulted to empty so a failed or empty fetch still yields a
            // zero-valued display.
            if (Nutritions == null)
            {
                Nutritions = new List<ApiNutrition>();
            }

            // The match is exact and case-sensitive, so a row described as "calories" is not found
            // and the display falls back to 0.
            var valCalories = Nutritions.FirstOrDefault(x => x.Description.Equals("Calories"));

            if (valCalories != null)
            {
                // A missing per-portion value shows as "0 calories".
                Calories = $"{valCalories.ValuePerPortion ?? 0} calories";
                _calories = (long)(valCalories.ValuePerPortion ?? 0);
            }
            else
            {
                Calories = "0 calories";
                _calories = 0;
            }

            // Ids 19 to 23 select fat, saturates, carbs, sugar and protein; an absent id leaves
            // that field empty because the fields are reset first.
            _fat = _saturates = _sugar = _protein = _carbs = null;
            // If several rows share an id, FirstOrDefault takes the first one in list order.
            var valFat = Nutritions.FirstOrDefault(x => x.NutritionId == 19);

            if (valFat != null)
            {
                // The per-100 g value is shown with a percent sign, e.g. 12.5 displays as "12.5%".
                _fat = new NutritionIndicatorInformation
                {
                    Amount = valFat.ValuePer100G ?? 0,
                    AmountDisplay = $"{valFat.ValuePer100G ?? 0}%",
                    HexColor = CalculateIndicatorColour(valFat)
                };
            }

            var valSaturates = Nutritions.FirstOrDefault(x => x.NutritionId == 20);

            if (valSaturates != null)
            {
                _saturates = new NutritionIndicatorInformation
                {
                    Amount = valSaturates.ValuePer100G ?? 0,
                    AmountDisplay = $"{valSaturates.ValuePer100G ?? 0}%",
                    HexColor = CalculateIndicatorColour(valSaturates)
                };
            }

            var valSugar = Nutritions.FirstOrDefault(x => x.NutritionId == 22);

            if (valSugar != null)
            {
                _sugar = new NutritionIndicatorInformation
                {
                    Amount = valSugar.ValuePer100G ?? 0,
                    AmountDisplay = $"{valSugar.ValuePer100G ?? 0}%",
                    HexColor = CalculateIndicatorColour(valSugar)
                };
            }

            var valProtein = Nutritions.FirstOrDefault(x => x.NutritionId == 23);

            if (valProtein != null)
            {
                _protein = new NutritionIndicatorInformation
                {
                    Amount = valProtein.ValuePer100G ?? 0,
                    AmountDisplay = $"{valProtein.ValuePer100G ?? 0}%",
                    HexColor = CalculateIndicatorColour(valProtein)
                };
            }

            var valCarbs = Nutritions.FirstOrDefault(x => x.NutritionId == 21);

            if (valCarbs != null)
            {
                _carbs = new NutritionIndicatorInformation
                {
                    Amount = valCarbs.ValuePer100G ?? 0,
                    AmountDisplay = $"{valCarbs.ValuePer100G ?? 0}%",
                    HexColor = CalculateIndicatorColour(valCarbs)
                };
            }

            // Defaulting to an empty list lets the loop below run when no allergens were fetched.
            // ShowHasContains is then false.
            if (Allergens == null)
            {
                Allergens = new List<ApiAllergen>();
            }

            // Rebuilt on each run, unlike the indicator fields.
            _contains = new List<AllergenInformation>();

            // When Nutrition is compiled below, indicators with no matching row become empty
            // NutritionIndicatorInformation objects, so the view never receives a null nutrient.
            foreach (var allergen in Allergens)
            {
                // An allergen the product contains shows its ContainsDescription. Otherwise its
                // plain Description is shown.
                _contains.Add(new AllergenInformation()
                {
                    Description = allergen.Contains ? allergen.ContainsDescription : allergen.Description,
                    ImageSource = GetAllergenImageSource(allergen)
                });
            }

            // Compile
            Nutrition = new ProductNutritionalInformationViewModel
            {
                KCalPerMeal = _calories,
                Carbs = _carbs ?? new NutritionIndicatorInformation(),
                Fat = _fat ?? new NutritionIndicatorInformation(),
                Sugar = _sugar ?? new NutritionIndicatorInformation(),
                Salt = _salt ?? new NutritionIndicatorInformation(),
                Saturates = _saturates ?? new NutritionIndicatorInformation(),
                Protein = _protein ?? new NutritionIndicatorInformation(),
                Fibre = _fibre ?? new NutritionIndicatorInformation(),
                Contains = _contains,
                ShowHasContains = _contains.Any()
            };

            // Nutrition is replaced as a whole object rather than field by field, so bindings see
            // one change per run.
            return Unit.Default;
        }

        /// <summary>
        /// Maps an allergen to an icon key from Icons by AllergenId.
        /// </summary>
        private string GetAllergenImageSource(ApiAllergen allergen)
        {
            // Any id other than 64 gets the celery icon.
            switch (allergen.AllergenId)
            {
                // This is the only id with its own icon.
                case 64:
                    return Icons.Almonds;
                case 77:
                default:
                    return Icons.Celery;
            }
        }

        /// <summary>
        /// Thresholds are exclusive: below Low is green, below Medium yellow, otherwise red. With
        /// Low 3 and Medium 17.5, 3 gives yellow and 17.5 red. A null value or threshold makes the
        /// comparison false, so it falls through to red.
        /// </summary>
        private string CalculateIndicatorColour(ApiNutrition nutritionValue)
        {
            // A missing nutrition row returns green, unlike null values inside a row, which end up
            // red.
            if (nutritionValue == null)
            {
                return "#00FF00";
            }

            // Comparing nullable values gives false when either side is null, e.g. ValuePer100G 2
            // with Low null skips this branch.
            if (nutritionValue.ValuePer100G < nutritionValue.Low)
            {
                return "#00FF00";
            }

            if (nutritionValue.ValuePer100G < nutritionValue.Medium)
            {
                return "#FFFF00";
            }

            return "#FF0000";
        }
    }
}
