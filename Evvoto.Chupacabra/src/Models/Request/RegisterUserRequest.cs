/*
 * Sign-up body with login, password, name, email, birth date, gender, city, postcode, mobile,
 * contact consent and terms agreement, and a list of ApiUserContactMethod choices.
 */
using System.Collections.Generic;

namespace Evvoto.Chupacabra.Models.Request
{
    public class RegisterUserRequest
    {
        public string login { get; set; }

        public bool allowContact { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        public string email { get; set; }

        /// <summary>
        /// Plain string here, while ApiUser holds the birth date as DateTime?.
        /// </summary>
        public string dateOfBirth { get; set; }

        public string city { get; set; }

        public string gender { get; set; }

        public int? cityId { get; set; }

        public string postcode { get; set; }

        public string mobilePhone { get; set; }

        public string password { get; set; }

        public List<ApiUserContactMethod> contactMethods { get; set; }

        public bool agreedTerms { get; set; }
    }
}
