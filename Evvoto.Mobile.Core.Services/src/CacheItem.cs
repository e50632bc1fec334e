/*
 * SQLite row for one cache entry: a string key, JSON text value, optional expiry and update times,
 * and an optional tag that groups entries for bulk removal.
 */
using System;
using SQLite;

namespace Evvoto.Mobile.Core.Services
{
    public class CacheItem
    {
        [PrimaryKey]
        public string Key { get; set; }

        [Indexed]
        public DateTimeOffset? ExpiresAt { get; set; }

        [Indexed]
        public string Tag { get; set; }

        public string Value { get; set; }

        [Indexed]
        public DateTimeOffset? LastUpdate { get; set; }
    }
}
