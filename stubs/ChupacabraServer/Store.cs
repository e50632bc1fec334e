// Stand-in for the Chupacabra backend: its in-memory state and the checks every route shares.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public string clientId { get; set; }
        public string clientSecret { get; set; }
        public int tokenLifetimeSeconds { get; set; }
        public string passwordPattern { get; set; }
        public List<User> users { get; set; } = new List<User>();
        public List<ContactMethodType> contactMethods { get; set; } = new List<ContactMethodType>();
        public List<City> cities { get; set; } = new List<City>();
    }

    public class ContactMethodType
    {
        public int contactMethodId { get; set; }
        public string contactMethodDescription { get; set; }
    }

    public class City
    {
        public int cityId { get; set; }
        public string cityName { get; set; }
    }

    public class ContactMethod
    {
        public int contactMethodId { get; set; }
        public bool enabled { get; set; }
    }

    public class User
    {
        public int userId { get; set; }
        public string login { get; set; }
        public string password { get; set; }
        public int userTypeId { get; set; } = 1;
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public int? cityId { get; set; }
        public string city { get; set; }
        public string postcode { get; set; }
        public DateTime? dateOfBirth { get; set; }
        public string gender { get; set; }
        public string email { get; set; }
        public string mobilePhone { get; set; }
        public bool enabled { get; set; } = true;
        public bool locked { get; set; }
        public bool allowContact { get; set; }
        public bool activated { get; set; } = true;
        public string activateCode { get; set; }
        public bool agreedTerms { get; set; }
        public List<ContactMethod> contactMethods { get; set; } = new List<ContactMethod>();
        public DateTime createdAt { get; set; } = DateTime.UtcNow;
        public DateTime updatedAt { get; set; } = DateTime.UtcNow;

        /// <summary>The user as GET /currentuser answers it: everything but the password.</summary>
        public object ToApi() => new
        {
            userId, login, userTypeId, firstName, lastName, addressLine1, addressLine2, cityId, city, postcode,
            dateOfBirth, gender, email, mobilePhone, enabled, locked, allowContact, activated, agreedTerms,
            contactMethods, createdAt, updatedAt
        };
    }

    public partial class Store
    {
        private class Grant
        {
            public int UserId;
            public DateTime Expires;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Grant> _accessTokens = new Dictionary<string, Grant>();
        private readonly Dictionary<string, int> _refreshTokens = new Dictionary<string, int>();

        public Seed Seed { get; private set; }
        public List<User> Users => Seed.users;
        public object Lock => _lock;

        public static Store Load(string path)
        {
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path));
            return new Store { Seed = seed };
        }

        public static IResult Error(int status, string code, string message)
            => Results.Json(new[] { new { code, message } }, statusCode: status);

        /// <summary>Plays the mail server: what the backend would e-mail is printed instead.</summary>
        public static void Mail(string to, string text) => Console.WriteLine($"[mail] to {to}: {text}");

        public int NextId<T>(IEnumerable<T> items, Func<T, int> id) => items.Select(id).DefaultIfEmpty(0).Max() + 1;

        public User FindUser(string login)
            => Users.FirstOrDefault(u => u.enabled && string.Equals(u.login, login, StringComparison.OrdinalIgnoreCase));

        /// <summary>Basic scheme: base64(clientId:clientSecret) of this stand-in's own client.</summary>
        public bool IsClient(HttpContext context)
        {
            var header = context.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic ", StringComparison.Ordinal))
                return false;
            try
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                return pair == Seed.clientId + ":" + Seed.clientSecret;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public IResult WithClient(HttpContext context, Func<IResult> action)
            => IsClient(context) ? action() : Error(401, "INVALID_CLIENT", "Client credentials are not valid");

        /// <summary>Bearer scheme: an access token this stand-in issued and that has not expired.</summary>
        public IResult WithUser(HttpContext context, Func<User, IResult> action)
        {
            var header = context.Request.Headers.Authorization.ToString();
            User user = null;
            lock (_lock)
            {
                if (header.StartsWith("Bearer ", StringComparison.Ordinal)
                    && _accessTokens.TryGetValue(header.Substring(7).Trim(), out var grant)
                    && grant.Expires > DateTime.UtcNow)
                    user = Users.FirstOrDefault(u => u.userId == grant.UserId && u.enabled);
                if (user != null)
                    return action(user);
            }
            return Error(401, "SERVER_ERROR", "Failed to authenticate oAuth token");
        }

        public object IssueToken(User user)
        {
            var access = Guid.NewGuid().ToString("N");
            var refresh = Guid.NewGuid().ToString("N");
            _accessTokens[access] = new Grant { UserId = user.userId, Expires = DateTime.UtcNow.AddSeconds(Seed.tokenLifetimeSeconds) };
            _refreshTokens[refresh] = user.userId;
            return new { access_token = access, refresh_token = refresh, expires_in = Seed.tokenLifetimeSeconds, token_type = "Bearer" };
        }

        public object Refresh(string refreshToken)
        {
            if (refreshToken == null || !_refreshTokens.TryGetValue(refreshToken, out var userId))
                return null;
            _refreshTokens.Remove(refreshToken);
            var user = Users.FirstOrDefault(u => u.userId == userId && u.enabled);
            return user == null ? null : IssueToken(user);
        }

        public void RevokeTokens(int userId)
        {
            foreach (var key in _accessTokens.Where(t => t.Value.UserId == userId).Select(t => t.Key).ToList())
                _accessTokens.Remove(key);
            foreach (var key in _refreshTokens.Where(t => t.Value == userId).Select(t => t.Key).ToList())
                _refreshTokens.Remove(key);
        }

        public void ExpireAccessTokens()
        {
            lock (_lock)
                foreach (var grant in _accessTokens.Values)
                    grant.Expires = DateTime.MinValue;
        }
    }
}
