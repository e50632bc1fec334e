// Stand-in for the Chupacabra backend: each user's favourite products, with the options chosen for them.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public List<Favourite> favourites { get; set; } = new List<Favourite>();
    }

    public class FavouriteOption
    {
        public int userFavouriteProductOptionId { get; set; }
        public int userFavouriteProductId { get; set; }
        public int productOptionId { get; set; }
    }

    /// <summary>A favourite product (ApiFavouriteProduct); the body of POST and PUT carries productId and the options.</summary>
    public class Favourite
    {
        public int userFavouriteProductId { get; set; }
        public int userId { get; set; }
        public int productId { get; set; }
        public List<FavouriteOption> UserFavouriteProductOptions { get; set; } = new List<FavouriteOption>();
    }

    public static class FavouriteRoutes
    {
        private static IResult NotFound() => Store.Error(404, "FAVOURITE_NOT_FOUND", "Favourite product not found");

        /// <summary>Why the product and its options cannot be a favourite, or null: the options must be the product's own.</summary>
        private static IResult Problem(Store store, Favourite body)
        {
            var product = store.Seed.products.FirstOrDefault(p => p.productId == body?.productId);
            if (product == null)
                return Store.Error(404, "PRODUCT_NOT_FOUND", "Product not found");
            return (body.UserFavouriteProductOptions ?? new List<FavouriteOption>()).All(o => product.optionIds.Contains(o.productOptionId))
                ? null
                : Store.Error(400, "OPTION_NOT_VALID", $"An option is not one of {product.description}'s");
        }

        /// <summary>The favourite's options become the ones asked for, each with its own id.</summary>
        private static void SetOptions(Store store, Favourite favourite, Favourite body)
        {
            var nextId = store.NextId(store.Seed.favourites.SelectMany(f => f.UserFavouriteProductOptions), o => o.userFavouriteProductOptionId);
            favourite.UserFavouriteProductOptions = (body.UserFavouriteProductOptions ?? new List<FavouriteOption>())
                .Select((o, i) => new FavouriteOption { userFavouriteProductOptionId = nextId + i, userFavouriteProductId = favourite.userFavouriteProductId, productOptionId = o.productOptionId })
                .ToList();
        }

        public static void MapFavouriteRoutes(this WebApplication app, Store store)
        {
            app.MapGet("/myFavouriteProducts", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.Seed.favourites.Where(f => f.userId == user.userId).ToList())));

            // One favourite a product: the product's options as chosen.
            app.MapPost("/myFavouriteProducts", (HttpContext context, Favourite body) => store.WithUser(context, user =>
            {
                var problem = Problem(store, body);
                if (problem != null)
                    return problem;
                if (store.Seed.favourites.Any(f => f.userId == user.userId && f.productId == body.productId))
                    return Store.Error(400, "FAVOURITE_EXISTS", "This product is already a favourite");
                var favourite = new Favourite { userFavouriteProductId = store.NextId(store.Seed.favourites, f => f.userFavouriteProductId), userId = user.userId, productId = body.productId };
                SetOptions(store, favourite, body);
                store.Seed.favourites.Add(favourite);
                return Results.Json(favourite, statusCode: 201);
            }));

            // Another choice of options for the same product.
            app.MapPut("/myFavouriteProducts/{id:int}", (HttpContext context, int id, Favourite body) => store.WithUser(context, user =>
            {
                var favourite = store.Seed.favourites.FirstOrDefault(f => f.userFavouriteProductId == id && f.userId == user.userId);
                if (favourite == null)
                    return NotFound();
                body.productId = favourite.productId;
                var problem = Problem(store, body);
                if (problem != null)
                    return problem;
                SetOptions(store, favourite, body);
                return Results.Json(favourite);
            }));

            app.MapDelete("/myFavouriteProducts/{id:int}", (HttpContext context, int id) => store.WithUser(context, user =>
                store.Seed.favourites.RemoveAll(f => f.userFavouriteProductId == id && f.userId == user.userId) == 0 ? NotFound() : Results.Ok()));
        }
    }
}
