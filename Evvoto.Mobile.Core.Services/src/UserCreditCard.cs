/*
 * SQLite row for a user's saved payment card, keyed by CardId, holding display details, tokens,
 * and default and deleted flags; CacheService stores and reads it through its generic Save and
 * Get.
 */
using System;
using SQLite;

namespace Evvoto.Mobile.Core.Services
{
    public class UserCreditCard
    {
        [PrimaryKey]
        public int CardId { get; set; }

        public int UserId { get; set; }

        public string CardToken { get; set; }

        public string LastDigits { get; set; }

        public string CardType { get; set; }

        public bool IsDefault { get; set; }

        public string ConsumerReference { get; set; }

        public string ConsumerToken { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }
    }
}
