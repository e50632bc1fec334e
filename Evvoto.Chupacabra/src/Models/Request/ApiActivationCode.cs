/*
 * Request body carrying only the email address for an activation code.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class ApiActivationCode
    {
        public string email { get; set; }
    }
}
