/*
 * Describes a location with its contact links, coordinates, audit fields and list of sites.
 * Several yes/no flags arrive as strings rather than bools.
 */
using System.Collections.Generic;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiLocation
    {
        public int locationId { get; set; }
        public string code { get; set; }
        public string shortDescription { get; set; }
        public string longDescription { get; set; }
        public string webUrl { get; set; }
        public string canOrder { get; set; } // Should really be bool  1 = true | 0 = false
        public string enabled { get; set; } // Should really be bool  1 = true | 0 = false
        /// <summary>
        /// latitude and longitude are nullable floats, so a location without a position keeps null.
        /// A float keeps only about seven significant digits.
        /// </summary>
        public float? latitude { get; set; }
        public float? longitude { get; set; }
        public string buildingEnable { get; set; } // Should really be bool? 1 = true | 0 = false | null = (unknown)
        public string phone { get; set; }
        public string contactUrl { get; set; }
        public string otherUrl { get; set; }
        public int createdBy { get; set; }
        public int updatedBy { get; set; }
        public System.DateTime createdAt { get; set; }
        public System.DateTime updatedAt { get; set; }
        /// <summary>
        /// Sites stays null unless it is filled, so callers must check it before iterating.
        /// </summary>
        public List<ApiSite> Sites { get; set; }

    }

}
