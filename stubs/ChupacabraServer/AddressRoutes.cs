// Stand-in for the Chupacabra backend: the user's saved (delivery) addresses, one list per user.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public List<Address> addresses { get; set; } = new List<Address>();
    }

    public class Address
    {
        public int addressId { get; set; }
        public int userId { get; set; }
        public string name { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string city { get; set; }
        public string postcode { get; set; }
        public string country { get; set; }
        public string landPhone { get; set; }
        public string mobilePhone { get; set; }
        public string notes { get; set; }
        public bool isDefault { get; set; }

        /// <summary>The address as /myAddresses answers it: without its owner.</summary>
        public object ToApi() => new { addressId, name, addressLine1, addressLine2, city, postcode, country, landPhone, mobilePhone, notes, isDefault };

        public void CopyFrom(Address body)
        {
            name = body.name;
            addressLine1 = body.addressLine1;
            addressLine2 = body.addressLine2;
            city = body.city;
            postcode = body.postcode;
            country = body.country;
            landPhone = body.landPhone;
            mobilePhone = body.mobilePhone;
            notes = body.notes;
        }
    }

    public static class AddressRoutes
    {
        private static IResult NotFound() => Store.Error(404, "ADDRESS_NOT_FOUND", "Address not found");

        private static IResult Invalid() => Store.Error(400, "INVALID_ADDRESS", "An address needs its first line and a postcode");

        private static bool IsComplete(Address a) => !string.IsNullOrWhiteSpace(a?.addressLine1) && !string.IsNullOrWhiteSpace(a.postcode);

        /// <summary>The user's address with that id; another user's is not found.</summary>
        private static Address Find(this Store store, User user, int id)
            => store.Seed.addresses.FirstOrDefault(a => a.addressId == id && a.userId == user.userId);

        /// <summary>One default address a user: making one the default makes the others not.</summary>
        private static void MakeDefault(this Store store, Address address)
        {
            foreach (var other in store.Seed.addresses.Where(a => a.userId == address.userId))
                other.isDefault = other == address;
        }

        public static void MapAddressRoutes(this WebApplication app, Store store)
        {
            app.MapGet("/myAddresses", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.Seed.addresses.Where(a => a.userId == user.userId).OrderBy(a => a.addressId).Select(a => a.ToApi()).ToList())));

            // The first address a user saves becomes the default one.
            app.MapPost("/userAddress", (HttpContext context, List<Address> body) => store.WithUser(context, user =>
            {
                if (body == null || body.Count == 0 || !body.All(IsComplete))
                    return Invalid();
                var added = new List<Address>();
                foreach (var item in body)
                {
                    var address = new Address { addressId = store.NextId(store.Seed.addresses, a => a.addressId), userId = user.userId };
                    address.CopyFrom(item);
                    store.Seed.addresses.Add(address);
                    if (item.isDefault || !store.Seed.addresses.Any(a => a.userId == user.userId && a.isDefault))
                        store.MakeDefault(address);
                    added.Add(address);
                }
                return Results.Json(added.Select(a => a.ToApi()).ToList(), statusCode: 201);
            }));

            app.MapPut("/userAddress/{id:int}", (HttpContext context, int id, Address body) => store.WithUser(context, user =>
            {
                var address = store.Find(user, id);
                if (address == null)
                    return NotFound();
                if (!IsComplete(body))
                    return Invalid();
                address.CopyFrom(body);
                if (body.isDefault)
                    store.MakeDefault(address);
                return Results.Json(address.ToApi());
            }));

            app.MapDelete("/userAddress/{id:int}", (HttpContext context, int id) => store.WithUser(context, user =>
            {
                var address = store.Find(user, id);
                if (address == null)
                    return NotFound();
                store.Seed.addresses.Remove(address);
                return Results.Ok();
            }));

            app.MapPut("/userAddress/default/{id:int}", (HttpContext context, int id) => store.WithUser(context, user =>
            {
                var address = store.Find(user, id);
                if (address == null)
                    return NotFound();
                store.MakeDefault(address);
                return Results.Ok();
            }));
        }
    }
}
