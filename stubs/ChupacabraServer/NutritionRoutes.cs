// Stand-in for the Chupacabra backend: the nutrition and allergen information of the products (each
// product's, and the catalogue of the nutrients and allergens the site records).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public List<Nutrient> nutrients { get; set; } = new List<Nutrient>();
        public List<ProductNutrient> productNutrients { get; set; } = new List<ProductNutrient>();
        public List<Allergen> allergens { get; set; } = new List<Allergen>();
        public List<ProductAllergen> productAllergens { get; set; } = new List<ProductAllergen>();
    }

    /// <summary>A nutrient recorded per 100 g; below low it is rated low, below medium medium, else high.</summary>
    public class Nutrient
    {
        public int nutritionId { get; set; }
        public string description { get; set; }
        public double low { get; set; }
        public double medium { get; set; }
    }

    public class ProductNutrient
    {
        public int productId { get; set; }
        public int nutritionId { get; set; }
        public double valuePer100g { get; set; }
    }

    public class Allergen
    {
        public int allergenId { get; set; }
        public string description { get; set; }
    }

    /// <summary>An allergen a product contains, or (contains false) may contain.</summary>
    public class ProductAllergen
    {
        public int productId { get; set; }
        public int allergenId { get; set; }
        public bool contains { get; set; }
    }

    public static class NutritionRoutes
    {
        /// <summary>The calories nutrient: the one the products' calories (a portion's) are given for.</summary>
        private const int Calories = 1;

        private static readonly DateTime Recorded = new DateTime(2024, 1, 8, 9, 0, 0, DateTimeKind.Utc);

        public static void MapNutritionRoutes(this WebApplication app, Store store)
        {
            IResult ForProduct(HttpContext context, int productId, Func<Product, object> answer) => store.WithUser(context, user =>
            {
                var product = store.Seed.products.FirstOrDefault(p => p.productId == productId);
                return product == null ? Store.Error(404, "PRODUCT_NOT_FOUND", "Product not found") : Results.Json(answer(product));
            });

            // A portion's calories, then the nutrients per 100 g with the thresholds they are rated by.
            app.MapGet("/products/{productId:int}/nutrition", (HttpContext context, int productId) => ForProduct(context, productId, product =>
                store.Seed.nutrients.Where(n => n.nutritionId == Calories)
                    .Select(n => new { productId, n.nutritionId, n.description, n.low, n.medium, valuePerPortion = (double?)product.calories, valuePer100g = (double?)null })
                    .Concat(store.Seed.productNutrients.Where(v => v.productId == productId)
                        .Join(store.Seed.nutrients, v => v.nutritionId, n => n.nutritionId, (v, n) => new
                        {
                            productId, n.nutritionId, n.description, n.low, n.medium, valuePerPortion = (double?)null, valuePer100g = (double?)v.valuePer100g
                        }))
                    .ToList()));

            app.MapGet("/products/{productId:int}/allergens", (HttpContext context, int productId) => ForProduct(context, productId, product =>
                store.Seed.productAllergens.Where(a => a.productId == productId)
                    .Join(store.Seed.allergens, a => a.allergenId, a => a.allergenId, (a, allergen) => new
                    {
                        productId, allergen.allergenId, description = "May contain " + allergen.description.ToLowerInvariant(),
                        containsDescription = "Contains " + allergen.description.ToLowerInvariant(), a.contains
                    })
                    .ToList()));

            app.MapGet("/nutrition", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.Seed.nutrients.Select(n => new { n.nutritionId, n.description, createdAt = Recorded, updatedAt = Recorded }).ToList())));

            app.MapGet("/allergens", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.Seed.allergens.Select(a => new { a.allergenId, a.description, createdAt = Recorded, updatedAt = Recorded }).ToList())));
        }
    }
}
