/*
 * Keeps user rows in the SQLite User table. Get reads only the first row, or returns null when the
 * table is empty. Insert, Update and Remove each raise UserChanged afterwards with the row read
 * back through Get, so subscribers receive null after a remove. Update is private and runs only
 * through UpdateAsync.
 */
using MapCheck.Core.Framework.DomainModel;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MapCheck.Core.Framework.Database.DAL.Classes
{
    public class Users
    {
        public string Path { get; private set; }

        /// <summary>
        /// Starts with an empty delegate, so it can be raised without a null check when nothing is
        /// subscribed.
        /// </summary>
        public event EventHandler<User> UserChanged = delegate { };

        public Users(string path)
        {
            SetPath(path);
        }

        public void SetPath(string path)
        {
            Path = path;
        }

        public Task InserAsync(User user)
        {
            return Task.Run(() =>
            {
                Insert(user);
            });
        }

        public void Insert(User user)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // This is a plain insert, not a replace. After a second insert, Get returns
                // whichever row SQLite yields first, since its query has no ORDER BY.
                conn.Insert(user);
            }

            SendEventChangeDataUser();
        }

        public Task UpdateAsync(User user)
        {
            return Task.Run(() =>
            {
                Update(user);
            });
        }

        private void Update(User user)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                conn.Update(user);
            }

            SendEventChangeDataUser();
        }

        private void SendEventChangeDataUser()
        {
            var user = Get();
            // Handlers run on the calling thread, which is a pool thread when the call came
            // through an Async wrapper.
            UserChanged(this, user);
        }

        public Task<User> GetAsync()
        {
            return Task.Run(() =>
            {
                return Get();
            });
        }

        public User Get()
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                return conn.Table<User>().FirstOrDefault();
            }
        }

        public Task RemoveAsync()
        {
            return Task.Run(() =>
            {
                Remove();
            });
        }

        public void Remove()
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // Deletes every user row, not just the one Get returns.
                conn.Execute("DELETE FROM User ");
            }

            SendEventChangeDataUser();
        }
    }
}
