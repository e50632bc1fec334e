/*
 * Response model for a user's details that also inherits from ChupacabraError, mapping camelCase
 * JSON to PascalCase properties. Ids are long, and the created and updated stamps are
 * DateTimeOffset so their offset is kept. Several fields, including ActivateCode and
 * ChangedPasswordAt, are object, so any JSON token type is accepted. UserRole, declared here,
 * holds one role row for a user and is used by GetUserInfo, not by this class.
 */
using Newtonsoft.Json;
using System;

namespace Evvoto.Chupacabra.Models.Response
{
    public class GetUserResponse : ChupacabraError
    {
        [JsonProperty("userId")]
        public long UserId { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("userTypeId")]
        public long UserTypeId { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("dateOfBirth")]
        public object DateOfBirth { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("lastChangedPassword")]
        public object LastChangedPassword { get; set; }

        /// <summary>
        /// Object here but DateTime in GetUserInfo, so a null value does not stop deserialization
        /// of this class.
        /// </summary>
        [JsonProperty("changedPasswordAt")]
        public object ChangedPasswordAt { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("locked")]
        public bool Locked { get; set; }

        [JsonProperty("allowContact")]
        public bool AllowContact { get; set; }

        [JsonProperty("allowContactDate")]
        public object AllowContactDate { get; set; }

        [JsonProperty("forcePasswordChange")]
        public bool ForcePasswordChange { get; set; }

        [JsonProperty("activateCode")]
        public object ActivateCode { get; set; }

        [JsonProperty("activated")]
        public bool Activated { get; set; }

        [JsonProperty("agreedTerms")]
        public bool AgreedTerms { get; set; }

        [JsonProperty("createdBy")]
        public long CreatedBy { get; set; }

        [JsonProperty("updatedBy")]
        public long UpdatedBy { get; set; }

        /// <summary>
        /// DateTimeOffset keeps the offset given in the JSON instead of converting to a DateTime.
        /// </summary>
        [JsonProperty("createdAt")]
        public DateTimeOffset CreatedAt { get; set; }

        [JsonProperty("updatedAt")]
        public DateTimeOffset UpdatedAt { get; set; }
    }

    public class UserRole
    {
        [JsonProperty("userRoleId")]
        public int UserRoleId { get; set; }

        [JsonProperty("userId")]
        public int UserId { get; set; }

        [JsonProperty("roleId")]
        public int RoleId { get; set; }

        /// <summary>
        /// Plain DateTime, unlike the DateTimeOffset stamps of GetUserResponse.
        /// </summary>
        [JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }
    }
}
