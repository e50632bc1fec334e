/*
 * Stores voucher redemption records in their own SQLite file, apart from the cache database. It
 * answers the admin service's queries for pending (unsettled) rows, for the rows of one card, and
 * for a lookup by voucher id and card. Every call holds a static lock shared by all instances.
 * Save stamps UpdatedAt and inserts or updates by Id; the two-minute recent-use check reads that
 * stamp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.Services
{
    public class EvoucherDatabase
    {
        #region Lock

        private static readonly object Locker = new object();

        #endregion

        private readonly SQLiteConnection _db;

        public EvoucherDatabase()
        {
            string dbPath = Path.Combine(FileSystem.AppDataDirectory, "evouchers.db3");
            _db = new SQLiteConnection(new SQLiteConnectionString(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false, key: "DATABASE_KEY_PLACEHOLDER", dateTimeStringFormat: "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff"));

            // If creating the table fails, the file is deleted and recreated empty, which loses
            // any unsettled redemptions it held.
            try
            {
                // create the tables (evoucher)
                _db.CreateTable<EvoucherItem>();
            }
            catch (Exception)
            {
                if (File.Exists(dbPath))
                {
                    File.Delete(dbPath);
                }

                _db = new SQLiteConnection(new SQLiteConnectionString(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false, key: "DATABASE_KEY_PLACEHOLDER", 
                    dateTimeStringFormat: "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff"));

                // create the tables
                _db.CreateTable<EvoucherItem>();
            }

        }

        public List<EvoucherItem> GetPending()
        {
            lock (Locker)
            {
                // Pending means BalanceUpdated is false; rows that hold an error message still
                // count.
                return _db.Table<EvoucherItem>().Where(x => !x.BalanceUpdated).ToList();
            }
        }

        public List<EvoucherItem> GetByCardId(int cardId)
        {
            lock (Locker)
            {
                return _db.Table<EvoucherItem>().Where(x => x.UserCardId == cardId).ToList();
            }
        }

        public EvoucherItem GetByIds(string id, int cardId)
        {
            lock (Locker)
            {
                // Matches only when both the voucher id and the card id agree, so the same id on
                // another card returns null.
                return _db.Table<EvoucherItem>().FirstOrDefault(x => x.Id.Equals(id) && x.UserCardId.Equals(cardId));
            }
        }

        public bool Save(EvoucherItem item)
        {
            // Stamped on every save, so saving a settlement result also counts as a recent update
            // for that card.
            item.UpdatedAt = DateTime.UtcNow;

            lock (Locker)
            {
                // Existence is checked by Id alone, so a row with the same Id is updated even if
                // its card differs.
                if (_db.Table<EvoucherItem>().FirstOrDefault(x => x.Id.Equals(item.Id)) == null)
                {
                    // not exist
                    return (_db.Insert(item) > 0);
                }
                else
                {
                    // does exists 
                    return (_db.Update(item) > 0);
                }
            }

        }

        public bool Delete(string id)
        {
            lock (Locker)
            {
                var existingItem = _db.Table<EvoucherItem>().FirstOrDefault(x => x.Id.Equals(id));

                // Returns false for an unknown id instead of throwing.
                if (existingItem == null) return false;

                return (_db.Delete(existingItem) > 0);
            }
        }

        public bool HasPending()
        {
            lock (Locker)
            {
                // Runs as an existence query, so it stops at the first unsettled row instead of
                // loading the list.
                return _db.Table<EvoucherItem>().Any(x => !x.BalanceUpdated);
            }
        }
    }
}
