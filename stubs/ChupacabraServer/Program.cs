// Stand-in for the Chupacabra REST backend that Evvoto.Chupacabra.IChupacabraApi calls (the real server
// cannot be had here): an ASP.NET Core app on 127.0.0.1 with real in-memory behaviour, seeded from
// seed.json. Start: dotnet run --project stubs/ChupacabraServer -- --urls http://127.0.0.1:5080
// Routes under /standin/ are the stand-in's own controls for tests and runs; the app never calls them.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace ChupacabraServer
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>Builds the server with its routes; tests start it in their own process.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.PropertyNameCaseInsensitive = true;
            });
            var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            app.MapAccountRoutes(store);
            app.MapLocationRoutes(store);
            app.MapLoyaltyRoutes(store);
            app.MapPaymentRoutes(store);
            app.MapJudoRoutes(store);
            app.MapAddressRoutes(store);
            app.MapConfigurationRoutes(store);
            app.MapOrderingRoutes(store);
            app.MapEvoucherRoutes(store);
            app.MapTopUpRoutes(store);
            app.MapFavouriteRoutes(store);
            app.MapCostCentreRoutes(store);
            app.MapNutritionRoutes(store);
            app.MapPost("/standin/expireTokens", () =>
            {
                store.ExpireAccessTokens();
                return Results.Ok();
            });
            // The app's API connection setting for this stand-in's client, made with the project's own
            // Crypto.Encrypting under the passphrase the app is given (RENBEMEX_CONNECTION_PASSPHRASE).
            app.MapGet("/standin/connection", (string passphrase)
                => Results.Text(Evvoto.Mobile.Core.Crypto.Crypto.Encrypting(store.Seed.clientId + "|" + store.Seed.clientSecret, passphrase)));
            app.MapPost("/standin/revokeTokens", () =>
            {
                lock (store.Lock)
                    foreach (var user in store.Users)
                        store.RevokeTokens(user.userId);
                return Results.Ok();
            });
            return app;
        }
    }
}
