/*
 * Persists JSON text in a local SQLite file as key/value rows with optional expiry and tag, and
 * also offers generic row storage for other tables such as saved cards. Every database call runs
 * inside one static lock, so all instances of the service take turns on their connections. Reads
 * delete rows whose expiry has passed and return the default in their place, while Vacuum removes
 * the rest in bulk. GetOrFetchLatest and GetAndFetchLatest layer a remote fetch over Get, Set and
 * Delete: fetched strings are stored first and then read back through Get, so callers receive the
 * deserialized stored copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.Services
{
    public class CacheService : ICacheService
    {
        #region Lock

        /// <summary>
        /// Static, so it is shared by every CacheService instance; it only orders calls made
        /// through this class.
        /// </summary>
        private static readonly object Locker = new object();

        #endregion

        /// <summary>
        /// Held for the service's lifetime; the FullMutex flag also makes SQLite serialize calls on
        /// this one connection.
        /// </summary>
        private readonly SQLiteConnection _db;

        public CacheService()
        {
            // The file lives in the app's private data directory, so cached rows survive restarts.
            string dbPath = Path.Combine(FileSystem.AppDataDirectory, "newbrsdb.db3");
            // Opens the file, creating it if absent, with an encryption key; the false argument
            // stores DateTime values as text in the millisecond format given rather than as ticks.
            _db = new SQLiteConnection(new SQLiteConnectionString(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false, key: "DATABASE_KEY_PLACEHOLDER", dateTimeStringFormat: "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff"));

            // Any failure while creating the tables is treated as an unusable file: it is deleted
            // and recreated empty, which discards all cached entries and saved cards.
            try
            {
                // create the tables (cache)
                _db.CreateTable<CacheItem>();
                // CreateTable leaves an existing table and its rows in place, so constructing the
                // service again keeps stored data.
                _db.CreateTable<UserCreditCard>();
            }
            catch (Exception)
            {
                if (File.Exists(dbPath))
                {
                    File.Delete(dbPath);
                }

                // Reassigning the readonly field is allowed inside a constructor; the new
                // connection opens a fresh file with the same settings.
                _db = new SQLiteConnection(new SQLiteConnectionString(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false, key: "DATABASE_KEY_PLACEHOLDER", dateTimeStringFormat: "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff"));

                // create the tables
                _db.CreateTable<CacheItem>();
                _db.CreateTable<UserCreditCard>();
            }
           
        }

        #region Cache methods

        /// <summary>
        /// Returns retrieved value or null if key does not exist or has expired
        /// </summary>
        public T Get<T>(string key, T defaultValue = default)
        {
            // Validation happens before the lock is taken, so a bad key throws ArgumentException
            // without touching the database.
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("Key cannot be null or empty string", nameof(key));

            CacheItem item;
            lock (Locker)
            {
                // The lookup and the expiry check share one lock, so another thread can't replace
                // the row between reading it and deleting it.
                item = _db.Table<CacheItem>().FirstOrDefault(x => x.Key.Equals(key));
                // A null ExpiresAt means the row never expires; for example, a row with ExpiresAt
                // 10:00 UTC read at 10:01 UTC is deleted here and the default is returned.
                if (item != null && (item.ExpiresAt != null && item.ExpiresAt < DateTimeOffset.UtcNow))
                {
                    _db.Delete<CacheItem>(key);
                    item = null;
                }
            }

            // A missing or just-expired key yields the caller's defaultValue, not an exception.
            if (item is null) return defaultValue;

            try
            {
                // Deserialization runs outside the lock; a stored value that does not parse as T
                // is rethrown wrapped, unlike GetByTag, which substitutes default.
                return JsonConvert.DeserializeObject<T>(item.Value);
            }
            catch (Exception e)
            {
                throw new Exception("Database error:", e);
            }
        }

        /// <summary>
        /// Returns an iEnumerable of all retrieved values by a given tag or null if key does not exist or has expired
        /// </summary>
        public IEnumerable<T> GetByTag<T>(string tag)
        {
            if (string.IsNullOrEmpty(tag)) throw new ArgumentException("Tag cannot be null or empty string", nameof(tag));

            lock (Locker)
            {
                // The query is only built here and runs when the loop enumerates it, still inside
                // the lock.
                TableQuery<CacheItem> items = _db.Table<CacheItem>().Where(x => x.Tag == tag);
                var listT = new List<T>();
                foreach (var item in items)
                {
                    // Same expiry rule as Get: expired rows are deleted and left out, so the list
                    // can be shorter than the number of tagged rows.
                    if (item.ExpiresAt != null && item.ExpiresAt < DateTimeOffset.UtcNow)
                    {
                        _db.Delete<CacheItem>(item.Key);
                        continue;
                    }

                    try
                    {
                        listT.Add(JsonConvert.DeserializeObject<T>(item.Value));
                    }
                    catch (Exception)
                    {
                        // A row that fails to deserialize still adds an entry, default(T), so the
                        // result has one item per unexpired row.
                        listT.Add(default);
                    }
                }

                // An unknown tag gives an empty list, never null.
                return listT;
            }
        }

        /// <summary>
        /// Creates or updates a cached key with a given value or stores a value in the cache
        /// </summary>
        public void Set(string key, string value, DateTimeOffset? expiresAt = null,
            string tag = null, DateTimeOffset? lastUpdate = null)
        {
            // Both key and value must be non-empty; the value is expected to be JSON text that Get
            // later deserializes.
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("Key cannot be null or empty string", nameof(key));
            if (string.IsNullOrEmpty(value)) throw new ArgumentException("value cannot be null. Use Delete(key) method if you want to remove it from cache", nameof(value));

            lock (Locker)
            {
                // The lookup and the insert or update happen under the same lock, so two
                // concurrent Set calls for a new key can't both insert it.
                CacheItem item = _db.Table<CacheItem>().FirstOrDefault(x => x.Key == key);
                if (item is null) // key does not exist
                {
                    // Expiry is normalized to UTC, so 12:00+01:00 is stored as 11:00+00:00, the
                    // same instant that later comparisons against DateTimeOffset.UtcNow use.
                    item = new CacheItem
                    {
                        Key = key,
                        Value = value,
                        ExpiresAt = expiresAt == null ? (DateTimeOffset?)null : expiresAt.Value.ToUniversalTime(),
                        Tag = tag
                    };
                    _db.Insert(item);
                }
                else // the key exist and has a value: update
                {
                    // An existing row is overwritten as a whole: passing no tag or expiry clears
                    // whatever tag or expiry it had before.
                    item.Tag = tag;
                    item.Value = value;
                    item.ExpiresAt = expiresAt == null ? (DateTimeOffset?)null : expiresAt.Value.ToUniversalTime();
                    item.LastUpdate = lastUpdate;
                    _db.Update(item);
                }
            }
        }

        /// <summary>
        /// Removes an item from the cache with a given key
        /// </summary>
        public bool Delete(string key)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("key cannot be null or empty string", nameof(key));

            lock (Locker)
            {
                // Deletes by primary key and returns false when no row had that key.
                return (_db.Delete<CacheItem>(key) > 0);
            }
        }

        /// <summary>
        /// Removes all added item in the cache with a given tag
        /// </summary>
        public bool DeleteByTag(string tag)
        {
            if (string.IsNullOrEmpty(tag)) throw new ArgumentException("tag cannot be null or empty string", nameof(tag));

            lock (Locker)
            {
                // Returns true only if at least one row carried the tag.
                return (_db.Table<CacheItem>().Delete(x => x.Tag == tag) > 0);
            }
        }

        /// <summary>
        /// Removes all added item in the cache
        /// </summary>
        public bool DeleteAll()
        {
            lock (Locker)
            {
                // Clears only the cache table; UserCreditCard rows in the same file are kept.
                return (_db.DeleteAll<CacheItem>() > 0);
            }
        }

        /// <summary>
        /// Deletes all expired items currently in cache
        /// </summary>
        public bool Vacuum()
        {
            lock (Locker)
            {
                // The comparison runs as SQL, so rows with a null ExpiresAt never match and are
                // kept; the result is true when at least one expired row was removed.
                return (_db.Table<CacheItem>().Delete(x => x.ExpiresAt < DateTimeOffset.UtcNow) > 0);
            }

        }

        /// <summary>
        /// Retrieves a cached key if exists and is not expired. Otherwise execute the given fetchFunc
        /// </summary>
        /// <param name="key"> (string): Key of the value to retrieve from the cache</param>
        /// <param name="fetchFunc">(Func<Task<string>>): If the key is not in the cache, this method will be called</param>
        /// <param name="expiresAt">(DateTimeOffset?): Relative date from when the cache item will expire</param>
        /// <param name="tag">(String): Tag to help grouping keys for quick removal call</param>
        /// <param name="lastUpdate">(DateTimeOffset?) Last time this object was fetched from API </param>
        /// <returns>Value with key T from cache or Func method</returns>
        public async Task<T> GetOrFetchLatest<T>(string key, Func<Task<string>> fetchFunc, DateTimeOffset? expiresAt = null, string tag = "", DateTimeOffset? lastUpdate = null)
        {
            // Any non-null cached value is returned without calling fetchFunc.
            T value = Get(key, default(T));

            if (value != null)
            {
                return value;
            }


            // fetchFunc returns raw JSON text; a null or empty result removes any stored copy
            // instead of caching it.
            string x = await fetchFunc();
            if (string.IsNullOrEmpty(x))
            {
                Delete(key);
            }
            else
            {
                // Stores the fresh text with the given expiry, tag and lastUpdate before it is
                // read back.
                Set(key, x, expiresAt, tag, lastUpdate);
            }

            // Reading back through Get deserializes the stored text, so an empty fetch returns
            // default(T) and text that does not parse as T throws.
            return Get(key, default(T));
        }

        /// <param name="key"> (string): Key of the value to retrieve from the cache</param>
        /// <param name="fetchFunc">(Func<Task<string>>): If the key is not in the cache, this method will be called</param>
        /// <param name="expiresAt">(DateTimeOffset?): Relative date from when the cache item will expire</param>
        /// <param name="nullFetchInvalidatesCache">(bool) If True deletes cache item if fetching API returns null, otherwise it sets cache to previous value</param>
        /// <returns>If any cache item found, emits it</returns>
        public IObservable<T> GetAndFetchLatest<T>(string key, Func<Task<string>> fetchFunc,
            DateTimeOffset? expiresAt = null, bool nullFetchInvalidatesCache = true)
        {
            // The cache read runs on the thread pool and emits only when a value exists, so a miss
            // produces no item.
            var obsValueCache = Task.Run(() => Get<T>(key, default)).ToObservable().Where(x => x != null);
            // fetchFunc is invoked right away when this method is called, not on subscription, so
            // the request starts even if nothing subscribes.
            var obsValueFetch = fetchFunc.Invoke().ToObservable().Do(x =>
            {
                // A null fetch deletes the key only when nullFetchInvalidatesCache is true;
                // otherwise the old entry stays and the Get below emits it again.
                if (x != null) Set(key, x, expiresAt: expiresAt);
                else if (nullFetchInvalidatesCache) Delete(key);
            }).Select(x => Get<T>(key, default));

            // Concat emits the cached value, if any, first and then the refreshed one; the
            // ReplaySubject with RefCount shares one run among concurrent subscribers and replays
            // earlier items to later ones.
            return Observable.Concat(obsValueCache, obsValueFetch).Multicast(new System.Reactive.Subjects.ReplaySubject<T>()).RefCount();
        }

        #endregion

        #region SQLite ORM methods

        /// <summary>
        /// Gets a list of entities
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>IReadOnlyList of Type</returns>
        public List<T> Get<T>() where T : class, new()
        {
            List<T> entities = new List<T>();
            lock (Locker)
            {
                // Returns every row of T's table; the table must already exist, and the
                // constructor creates only the CacheItem and UserCreditCard tables.
                entities = _db.Table<T>().ToList();
            }
            return entities ?? new List<T>();
        }

        /// <summary>
        /// Gets a single iem by id
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public T Get<T>(int id) where T : class, new()
        {
            lock (Locker)
            {
                // Find looks up by primary key and returns null when no row matches.
                return _db.Find<T>(id);
            }
        }

        /// <summary>
        /// Inserts or Replaces an entitiy
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns>Result bool</returns>
        /// <exception cref="System.ArgumentException">Thrown when insertion value is null</exception>
        public bool Save<T>(T value)
        {
            if (value == null) throw new ArgumentException("User credit card can not be null", nameof(value));

            lock (Locker)
            {
                // InsertOrReplace keys on the type's primary key, so saving an object with an
                // existing key overwrites the whole row; returns true when a row was written.
                return (_db.InsertOrReplace(value) > 0);
            }
        }

        /// <summary>
        /// Deletes an entity
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns>Result bool</returns>
        /// <exception cref="System.ArgumentException">Thrown when value value is null</exception>
        public bool Delete<T>(T value)
        {
            if (value == null) throw new ArgumentException("User credit card can not be null", nameof(value));

            lock (Locker)
            {
                // Matches on the object's primary key, ignoring its other property values; returns
                // true when a row was removed.
                return (_db.Delete(value) > 0);
            }
        }

        #endregion

    }
}
