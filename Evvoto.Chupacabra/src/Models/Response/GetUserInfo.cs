/*
 * Response model for a user's details, read from camelCase JSON into PascalCase properties:
 * identity, profile, password and account flags, audit ids and timestamps, and the user's roles.
 * It uses int ids and DateTime stamps where GetUserResponse uses long and DateTimeOffset, and it
 * adds the UserRoles array.
 */
using System;

namespace Evvoto.Chupacabra.Models.Response
{
    /// <summary>
    /// Get User Info Response Model
    /// </summary>
    public class GetUserInfo
    {
        [Newtonsoft.Json.JsonProperty("userId")]
        public int UserId { get; set; }

        [Newtonsoft.Json.JsonProperty("login")]
        public string Login { get; set; }

        [Newtonsoft.Json.JsonProperty("userTypeId")]
        public int UserTypeId { get; set; }

        [Newtonsoft.Json.JsonProperty("firstName")]
        public string FirstName { get; set; }

        [Newtonsoft.Json.JsonProperty("lastName")]
        public string LastName { get; set; }

        /// <summary>
        /// Typed as object, so the runtime type of the deserialized value varies with the JSON, and
        /// callers must check it before use.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("dateOfBirth")]
        public object DateOfBirth { get; set; }

        [Newtonsoft.Json.JsonProperty("gender")]
        public string Gender { get; set; }

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }

        [Newtonsoft.Json.JsonProperty("lastChangedPassword")]
        public object LastChangedPassword { get; set; }

        /// <summary>
        /// Non-nullable DateTime: a JSON null here makes Newtonsoft raise an error instead of
        /// leaving a default.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("changedPasswordAt")]
        public DateTime ChangedPasswordAt { get; set; }

        [Newtonsoft.Json.JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [Newtonsoft.Json.JsonProperty("locked")]
        public bool Locked { get; set; }

        [Newtonsoft.Json.JsonProperty("allowContact")]
        public bool AllowContact { get; set; }

        [Newtonsoft.Json.JsonProperty("allowContactDate")]
        public object AllowContactDate { get; set; }

        /// <summary>
        /// Plain bool, whereas ApiUser has it nullable; a missing value reads false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("forcePasswordChange")]
        public bool ForcePasswordChange { get; set; }

        [Newtonsoft.Json.JsonProperty("activateCode")]
        public string ActivateCode { get; set; }

        [Newtonsoft.Json.JsonProperty("activated")]
        public bool Activated { get; set; }

        [Newtonsoft.Json.JsonProperty("agreedTerms")]
        public bool AgreedTerms { get; set; }

        [Newtonsoft.Json.JsonProperty("createdBy")]
        public int CreatedBy { get; set; }

        [Newtonsoft.Json.JsonProperty("updatedBy")]
        public int UpdatedBy { get; set; }

        [Newtonsoft.Json.JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }

        [Newtonsoft.Json.JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Elements are UserRole records, declared with GetUserResponse.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("userRoles")]
        public UserRole[] UserRoles { get; set; }
    }
}
