/*
 * Fetches nutrition and allergen data for single products, and loads site-wide allergen and
 * nutrition lists into the service through Init. All data comes from feature objects resolved from
 * Splat's locator.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Models.Product;
using Evvoto.Mobile.Core.Services.Base;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class ProductService : CancellableService, IProductService
    {
        private List<AllergenItem> _allergens;
        private List<NutritionItem> _nutritions;
        
        private IFeatureProductNutritionalInformation _getNutrition => Locator.Current.GetService<IFeatureProductNutritionalInformation>();
        private IFeatureProductAllergenInformation _getAllergen => Locator.Current.GetService<IFeatureProductAllergenInformation>();
        private IFeatureSiteAllergenInformation _getSiteAllergen => Locator.Current.GetService<IFeatureSiteAllergenInformation>();
        private IFeatureSiteNutritionInformation _getSiteNutrition => Locator.Current.GetService<IFeatureSiteNutritionInformation>();

        /// <summary>
        /// Null until Init finishes or until a caller sets it directly.
        /// </summary>
        public List<AllergenItem> Allergens
        {
            get => _allergens;
            set => _allergens = value;
        }

        public List<NutritionItem> Nutritions
        {
            get => _nutritions;
            set => _nutritions = value;
        }


        public ProductService() : base(null) { }
        
        
        /// <summary>
        /// Calls the same nutrition feature as GetNutrition, so the two methods return the same
        /// data for a product id.
        /// </summary>
        public async Task<List<ApiNutrition>> GetAll(int productId)
        {
            return await _getNutrition.Execute(productId);
        }

        public async Task<List<ApiAllergen>> GetAllergen(int productId)
        {
            return await _getAllergen.Execute(productId);
        }

        public async Task<List<ApiNutrition>> GetNutrition(int productId)
        {
            return await _getNutrition.Execute(productId);
        }

        /// <summary>
        /// The allergens are loaded before the nutrition list. If the nutrition call throws, the
        /// allergens stay assigned and Nutritions keeps its previous value.
        /// </summary>
        public async Task Init()
        {
            _allergens = await _getSiteAllergen.Execute();
            _nutritions = await _getSiteNutrition.Execute();
        }
    }
}
