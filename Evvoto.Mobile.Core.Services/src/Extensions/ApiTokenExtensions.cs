/*
 * Copies an app token into the backend token response, mapping the snake_case fields one to one
 * onto the PascalCase properties.
 */
using Evvoto.Chupacabra.Models.Response;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Services.Extensions
{
    public static class ApiTokenExtensions
    {
        public static GetTokenResponse ToChupacabra(this ApiToken token)
        {
            return new GetTokenResponse
            {
                AccessToken = token.access_token,
                ExpiresIn = token.expires_in,
                RefreshToken = token.refresh_token,
                TokenType = token.token_type
            };
        }
    }
}
