/*
 * Forgot-password body holding one email, serialised under the JSON name email.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class PostForgotPassword
    {
        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }
    }
}
