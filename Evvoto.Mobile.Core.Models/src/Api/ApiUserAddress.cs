namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Delivery address of a user.
    /// </summary>
    public class ApiUserAddress
    {
        public int addressId { get; set; }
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
    }
}
