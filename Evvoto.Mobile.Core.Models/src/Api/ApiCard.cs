/*
 * Flat data holder for a card: type, enabled flag, expiry, points and amount as doubles, and audit
 * fields.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api

{
    public class ApiCard
    {
        public int cardId { get; set; }
        public string data { get; set; }
        public int cardTypeId { get; set; }
        public bool enabled { get; set; }
        public DateTime expires { get; set; }
        public double points { get; set; }
        public double amount { get; set; }
        /// <summary>
        /// Creator and updater ids are nullable here, so a null value can be held instead of zero.
        /// </summary>
        public int? createdBy { get; set; }
        public int? updatedBy { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime updatedAt { get; set; }
    }

}
