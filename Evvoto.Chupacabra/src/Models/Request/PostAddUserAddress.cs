/*
 * Request body for adding a user address: default flag, name, two address lines, city, postcode,
 * country, land and mobile phones, and notes.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class PostAddUserAddress
    {
        public bool isDefault { get; set; }
        public string name { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string city { get; set; }
        public string postcode { get; set; }
        public string country { get; set; }
        public string landPhone { get; set; }
        public string mobilePhone { get; set; }
        public string notes { get; set; }
    }
}
