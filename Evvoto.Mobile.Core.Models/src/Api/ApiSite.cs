using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Site of a location, with its opening and ordering times per day.
    /// </summary>
    public class ApiSite
    {
        public int siteId { get; set; }
        public int tenantId { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string postCode { get; set; }
        public string telephone { get; set; }
        public bool enabled { get; set; }
        public int locationId { get; set; }
        /// <summary>
        /// Coordinates are nullable, as in ApiLocation; a site without them still deserializes.
        /// </summary>
        public float? latitude { get; set; }
        public float? longitude { get; set; }
        public string detail { get; set; }
        public string imageUrl { get; set; }
        public bool collection { get; set; }
        public bool delivery { get; set; }
        public int createdBy { get; set; }
        public int updatedBy { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime updatedAt { get; set; }
        public List<ApiSiteTime> siteTimes { get; set; }
    }

    /// <summary>
    /// Opening and ordering times of a site for one day (dayOfWeek 1-7, Sunday is 7); the times
    /// arrive as strings. interval is the slot length in minutes.
    /// </summary>
    public class ApiSiteTime
    {
        public int dayOfWeek { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string startTimeOrdering { get; set; }
        public string endTimeOrdering { get; set; }
        public int interval { get; set; }
        public int maxItems { get; set; }
    }
}
