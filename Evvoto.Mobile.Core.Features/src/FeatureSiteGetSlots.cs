/*
 * Builds today's list of order times for a site. It picks today's entry from siteTimes, steps from
 * its ordering start to its ordering end by the entry's interval, and keeps only times later than
 * now plus minWaitTime. A null site, no site times or no entry for today gives an empty list.
 */
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureSiteGetSlots : IFeatureSiteGetSlots
	{
		public List<DateTime> Execute(ApiSite site, int minWaitTime)
		{
			var times = new List<DateTime>();
			if (site == null)
			{
				return times;
			}

			var siteTimes = site.siteTimes;
			if (siteTimes == null || !siteTimes.Any())
			{
				return times;
			}

			var dw = (int)DateTime.Now.DayOfWeek;
			// DayOfWeek counts Sunday as 0, so Sunday becomes 7 to fit the 1 = Monday numbering;
			// Saturday stays 6.
			var parsed = dw == 0 ? 7 : dw;
			//1 = Monday

			var siteTime = siteTimes.FirstOrDefault(x => x.dayOfWeek == parsed);

			if (siteTime != null)
			{
				var now = DateTime.Now;

				//Interval is null if comming from Application endpoint
				//15 is default time for use "intervall" normally
				if (siteTime.interval == 0)
				{
					siteTime.interval = 15;
				}

				// A string that fails to parse leaves the span at zero, which is midnight.
				TimeSpan.TryParse(siteTime.startTimeOrdering, out TimeSpan start);
				TimeSpan.TryParse(siteTime.endTimeOrdering, out TimeSpan end);

				var dubStart = new DateTime(now.Year, now.Month, now.Day, start.Hours, start.Minutes, start.Seconds);
				var dubEnd = new DateTime(now.Year, now.Month, now.Day, end.Hours, end.Minutes, end.Seconds);
				
				// The Day check stops the loop if a step rolls past midnight. With start 11:00,
				// end 12:00, interval 15, now 11:10 and minWaitTime 20, slots 11:00 to 11:45 are
				// walked and only 11:45 is later than 11:30.
				while (dubStart < dubEnd && dubStart.Day == dubEnd.Day)
				{
					if (dubStart > now.AddMinutes(minWaitTime))
					{
						times.Add(dubStart);
					}
					dubStart = dubStart.AddMinutes(siteTime.interval);
				}
			}

			return times;
		}
	}
}
