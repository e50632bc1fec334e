// Stand-in for the Chupacabra backend: the tenant's app configuration (the e-mail domains it lets register,
// the app version it requires).
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public List<string> allowedDomains { get; set; } = new List<string>();
        public string requiredAppVersion { get; set; } = "0";
    }

    public static class ConfigurationRoutes
    {
        public static void MapConfigurationRoutes(this WebApplication app, Store store)
        {
            // The app declares this route Bearer, yet a sign-up asks for it before anyone has logged
            // in: the list is public, so it is answered with or without a user's token.
            app.MapGet("/allowedDomainList", () => Results.Json(store.Seed.allowedDomains));

            // The lowest build number the backend still serves; an older build must update first.
            app.MapGet("/checkAppVersion", (HttpContext context) => store.WithClient(context, () =>
                Results.Json(new { version = store.Seed.requiredAppVersion })));
        }
    }
}
