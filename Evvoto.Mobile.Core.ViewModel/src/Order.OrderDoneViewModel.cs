/*
 * Holds display values for a finished order or booking as plain settable properties with no logic.
 * It carries the date both as a string and as a DateTime value.
 */
using System;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class OrderDoneViewModel
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Token { get; set; }

        public string Date { get; set; }

        public string Currency { get; set; }

        public string Amount { get; set; }

        public bool IsBooking { get; set; }

        public DateTime DateTime { get; set; }

        public string LocationName { get; set; }

        public string SiteName { get; set; }

        public string DeliveryMethod { get; set; }
    }
}
