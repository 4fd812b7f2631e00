/*
 * Keeps key and value settings in the SQLite Setting table and raises ChangeSetting after each
 * insert, update or remove. The event carries the key and the row read back from the database, so
 * subscribers see the stored value, or null after a remove. InsertOrReplace reads the key first
 * and then chooses Insert or Update; each step opens its own connection.
 */
using MapCheck.Core.Framework.DomainModel;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MapCheck.Core.Framework.Database.DAL.Classes
{
    public class Settings
    {
        public string Path { get; private set; }

        /// <summary>
        /// Starts with an empty delegate, so it can be raised without a null check when nothing is
        /// subscribed.
        /// </summary>
        public event EventHandler<SettingEventArgs> ChangeSetting = delegate { };

        public Settings(string path)
        {
            SetPath(path);
        }

        public void SetPath(string path)
        {
            Path = path;
        }

        public Task InsertOrReplaceAsync(string key, string value)
        {
            return Task.Run(() =>
            {
                InsertOrReplace(key, value);
            });
        }

        public void InsertOrReplace(string key, string value)
        {
            Setting setting = Get(key);
            if (setting == null)
            {
                Insert(new Setting { Key = key, Value = value });
            }
            else
            {
                setting.Value = value;
                Update(setting);
            }
        }

        public Task UpdateAsync(Setting setting)
        {
            return Task.Run(() =>
            {
                Update(setting);
            });
        }

        public void Update(Setting setting)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // Matches the row by primary key. If the row no longer exists nothing is updated,
                // yet ChangeSetting still fires, with a null Setting.
                conn.Update(setting);
            }

            ChangeDataSetting(setting.Key);
        }

        public Task InsertAsync(Setting setting)
        {
            return Task.Run(() =>
            {
                Insert(setting);
            });
        }

        public void Insert(Setting setting)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                conn.Insert(setting);
            }

            ChangeDataSetting(setting.Key);
        }

        public Task<Setting> GetAsync(string key)
        {
            return Task.Run(() =>
            {
                return Get(key);
            });
        }

        public Setting Get(string key)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                return conn.Table<Setting>().FirstOrDefault(_ => _.Key == key);
            }
        }
        public Task RemoveAsync(string key)
        {
            return Task.Run(() =>
            {
                Remove(key);
            });
        }
        public void Remove(string key)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // Removing a key that has no row deletes nothing, but ChangeSetting is still
                // raised with a null Setting.
                conn.Execute("DELETE FROM Setting WHERE Key = ?", key);
            }

            ChangeDataSetting(key);
        }

        /// <summary>
        /// Reads the row again after the write so the event reports what is stored. Handlers run on
        /// the calling thread, which is a pool thread when the call came through an Async method.
        /// </summary>
        private void ChangeDataSetting(string key)
        {
            var setting = Get(key);
            ChangeSetting(this, new SettingEventArgs { Setting = setting, Key = key });
        }
    }

    /// <summary>
    /// Event data: Key is always the key that was written or removed, and Setting is null when that
    /// key has no row.
    /// </summary>
    public class SettingEventArgs
    {
        public string Key { get; set; }
        public Setting Setting { get; set; }
    }
}
