/*
 * Token request body whose three values, written as username, password and grant_type, are set
 * once by the constructor since each setter is private.
 */
using Newtonsoft.Json;

namespace Evvoto.Chupacabra.Models.Request
{
    public class GetTokenRequest
    {
        [JsonProperty("username")]
        public string UserName { get; private set; }

        [JsonProperty("password")]
        public string Password { get; private set; }

        [JsonProperty("grant_type")]
        public string GrantType { get; private set; }

        public GetTokenRequest(string userName, string password, string grantType)
        {
            UserName = userName;
            Password = password;
            GrantType = grantType;
        }
    }
}
