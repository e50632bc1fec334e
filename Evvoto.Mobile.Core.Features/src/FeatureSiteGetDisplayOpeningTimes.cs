/*
 * Turns site opening times into display lines of the form "<day> from <start> to <end>", one per
 * entry in input order. The day name is looked up through I18NPortable's Translate. It keeps no
 * state and calls no services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using I18NPortable;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureSiteGetDisplayOpeningTimes : IFeatureGetSiteDisplayTimes
    {
        public FeatureSiteGetDisplayOpeningTimes() { }

        public List<string> Execute(List<ApiSiteTime> times)
        {
            var displayedTimes = new List<string>();

            foreach (var siteTime in times)
            {
                // For dayOfWeek 3 with startTime 08:00 and endTime 17:00, this gives the
                // translated Tuesday text followed by " from 08:00 to 17:00". The words "from" and
                // "to" are not translated.
                displayedTimes.Add($"{FormatDate(siteTime.dayOfWeek)} from {siteTime.startTime} to {siteTime.endTime}");
            }

            return displayedTimes;
        }

        string FormatDate(int dayOfWeek)
        {
            // Monday is the starting value, so any dayOfWeek not listed below, including 2 and 0,
            // gives Monday.
            string date = "DayOfWeek.Monday".Translate();
            switch (dayOfWeek)
            {
                case 3:
                    date = "DayOfWeek.Tuesday".Translate();
                    break;
                case 4:
                    date = "DayOfWeek.Wednesday".Translate();
                    break;
                case 5:
                    date = "DayOfWeek.Thursday".Translate();
                    break;
                case 6:
                    date = "DayOfWeek.Friday".Translate();
                    break;
                case 7:
                    date= "DayOfWeek.Saturday".Translate();
                    break;
                case 1:
                    date = "DayOfWeek.Sunday".Translate();
                    break;
            }
            return date;
        }
    }
}
