/*
 * Describes a location with its code, web URL, enabled flag and list of sites, each site being a
 * name with optional coordinates.
 */
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Location
{
	public class Location
	{
        public int LocationId
        {
            get; set;
        }

        public string ShortDescription
        {
            get; set;
        }

        public string WebUrl
        {
            get; set;
        }

        public string Code
        {
            get; set;
        }

        public bool Enabled
        {
            get; set;
        }
        /// <summary>
        /// Held as a string, not a bool like Enabled.
        /// </summary>
        public string CanOrder
        {
            get; set;
        }
        public List<Site> Sites
        {
            get; set;
        }
    }

    public class Site
    {
        public string Name { get; set; }
        /// <summary>
        /// Coordinates are nullable floats, so a site may have no position.
        /// </summary>
        public float? Longitude { get; set; }
        public float? Latitude { get; set; }
    }
}
