/*
 * User record sent to the API, covering login, profile, address, contact preferences, password
 * state, account flags and audit stamps; the contact choices are a list of ApiUserContactMethod
 * entries declared below.
 */
using System;
using System.Collections.Generic;

namespace Evvoto.Chupacabra.Models.Request
{
    public class ApiUser
    {

        public int userId { get; set; }

        public string login { get; set; }

        public int userTypeId { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        public string addressLine1 { get; set; }

        public string addressLine2 { get; set; }

        /// <summary>
        /// Nullable, so a missing city id stays null while the free-text city may still be given.
        /// </summary>
        public int? cityId { get; set; }

        public string city { get; set; }

        public string postcode { get; set; }

        public DateTime? dateOfBirth { get; set; }

        public string gender { get; set; }

        public string email { get; set; }

        public string mobilePhone { get; set; }

        public DateTime? lastChangedPassword { get; set; }

        public DateTime? changedPasswordAt { get; set; }

        public bool enabled { get; set; }

        public bool locked { get; set; }

        public bool allowContact { get; set; }

        public DateTime? allowContactDate { get; set; }

        /// <summary>
        /// Nullable unlike the other account flags, so null can mean not set, apart from false.
        /// </summary>
        public bool? forcePasswordChange { get; set; }

        public string activateCode { get; set; }

        public bool activated { get; set; }

        public bool agreedTerms { get; set; }

        public List<ApiUserContactMethod> contactMethods { get; set; }

        public int createdBy { get; set; }

        public int updatedBy { get; set; }

        /// <summary>
        /// Not nullable: if never set it holds default(DateTime), midnight on 1 January of year 1.
        /// </summary>
        public DateTime createdAt { get; set; }

        public DateTime updatedAt { get; set; }
    }

    public class ApiUserContactMethod
    {
        public int contactMethodId { get; set; }

        public bool enabled { get; set; }
    }
}
