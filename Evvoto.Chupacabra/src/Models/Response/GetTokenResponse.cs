/*
 * Token response read from OAuth 2.0 style snake_case fields: access and refresh tokens, an
 * integer expires_in lifetime and the token type.
 */
using Newtonsoft.Json;

namespace Evvoto.Chupacabra.Models.Response
{
    public class GetTokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }
    }
}
