using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Sign-up form of a new user; dateOfBirth is text and cityId is null when only the city name
    /// is known.
    /// </summary>
    public class ApiRegisterUserRequest
    {
        public string login { get; set; }
        public string password { get; set; }
        public string email { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string dateOfBirth { get; set; }
        public string gender { get; set; }
        public string city { get; set; }
        public int? cityId { get; set; }
        public string postcode { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string mobilePhone { get; set; }
        public bool allowContact { get; set; }
        public bool agreedTerms { get; set; }
        public List<ApiUserContactMethod> contactMethods { get; set; }
    }
}
