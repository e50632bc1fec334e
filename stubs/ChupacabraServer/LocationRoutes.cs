// Stand-in for the Chupacabra backend: the locations and their sites, shared by the loyalty and ordering routes.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public List<Location> locations { get; set; } = new List<Location>();
        public List<Site> sites { get; set; } = new List<Site>();
    }

    public class Location
    {
        public int locationId { get; set; }
        public string code { get; set; }
        public string shortDescription { get; set; }
        public string longDescription { get; set; }
        public string webUrl { get; set; }
        public string canOrder { get; set; } = "1";
        public string enabled { get; set; } = "true";
        public float? latitude { get; set; }
        public float? longitude { get; set; }
        public string phone { get; set; }
        public List<Site> Sites { get; set; }
    }

    public class Site
    {
        public int siteId { get; set; }
        public int tenantId { get; set; } = 1;
        public string code { get; set; }
        public string description { get; set; }
        public string address1 { get; set; }
        public string postCode { get; set; }
        public string telephone { get; set; }
        public bool enabled { get; set; } = true;
        public int locationId { get; set; }
        public float? latitude { get; set; }
        public float? longitude { get; set; }
        public string imageUrl { get; set; }
        public bool collection { get; set; } = true;
        public bool delivery { get; set; }
        public List<SiteTime> siteTimes { get; set; } = new List<SiteTime>();
    }

    public class SiteTime
    {
        public int dayOfWeek { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string startTimeOrdering { get; set; }
        public string endTimeOrdering { get; set; }
        public int interval { get; set; }
        public int maxItems { get; set; }
    }

    public static class LocationRoutes
    {
        /// <summary>A location as the API answers it: with its sites.</summary>
        public static Location WithSites(this Store store, Location location)
        {
            location.Sites = store.Seed.sites.Where(s => s.locationId == location.locationId).ToList();
            return location;
        }

        public static void MapLocationRoutes(this WebApplication app, Store store)
        {
            app.MapGet("/locations", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.Seed.locations.Select(store.WithSites).ToList())));

            app.MapGet("/locations/{id:int}", (HttpContext context, int id) => store.WithUser(context, user =>
            {
                var location = store.Seed.locations.FirstOrDefault(l => l.locationId == id);
                // No such location (the app asks for -1 while the user has chosen none): null, which
                // the app reads as "no location".
                return Results.Json(location == null ? null : store.WithSites(location));
            }));

            app.MapGet("/sites", (HttpContext context) => store.WithUser(context, user => Results.Json(store.Seed.sites)));
        }
    }
}
