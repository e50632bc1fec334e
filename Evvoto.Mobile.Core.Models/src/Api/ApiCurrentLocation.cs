/*
 * Records which location a user currently has, with its timestamps.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiCurrentLocation
	{
		public int userId { get; set; }
		public int locationId { get; set; }
		public DateTime createdAt { get; set; }
		public DateTime updatedAt { get; set; }
	}
}
