/*
 * Password change body mapping OldPassword and NewPassword to the JSON names oldPassword and
 * newPassword.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class PostChangePassword
    {
        [Newtonsoft.Json.JsonProperty("oldPassword")]
        public string OldPassword { get; set; }

        [Newtonsoft.Json.JsonProperty("newPassword")]
        public string NewPassword { get; set; }
    }
}
