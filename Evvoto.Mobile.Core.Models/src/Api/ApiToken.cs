namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// OAuth token; the snake_case names are the JSON keys. expires_in is a lifetime in seconds.
    /// </summary>
    public class ApiToken
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public int expires_in { get; set; }
        public string token_type { get; set; }
    }
}
