using Newtonsoft.Json;
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Allergen record for one product.
    /// </summary>
    public class ApiAllergen
    {
        /// <summary>
        /// Gets the product id
        /// </summary>
        /// <value>The product id.</value>
        [JsonProperty("productId")]
        public long ProductId { get; set; }
        /// <summary>
        /// Gets the allergen id;
        /// </summary>
        /// <value>The allergen id.</value>
        [JsonProperty("allergenId")]
        public long AllergenId { get; set; }
        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets the contains description.
        /// </summary>
        /// <value>The contains description.</value>
        [JsonProperty("containsDescription")]
        public string ContainsDescription { get; set; }

        /// <summary>
        /// Gets whether the product contains the allergen.
        /// </summary>
        /// <value>The contains flag.</value>
        [JsonProperty("contains")]
        public bool Contains { get; set; }

        /// <summary>
        /// Gets the created by.
        /// </summary>
        /// <value>The created by.</value>
        [JsonProperty("createdBy")]
        public long CreatedBy { get; set; }
        /// <summary>
        /// Gets the updated by.
        /// </summary>
        /// <value>The updated by.</value>
        [JsonProperty("updatedBy")]
        public long UpdatedBy { get; set; }
        /// <summary>
        /// Gets the created at.
        /// </summary>
        /// <value>The created at.</value>
        [JsonProperty("createdAt")]
        public DateTimeOffset CreatedAt { get; set; }
        /// <summary>
        /// Gets the updated at.
        /// </summary>
        /// <value>The updated at.</value>
        [JsonProperty("updatedAt")]
        public DateTimeOffset UpdatedAt { get; set; }
    }
}
