/*
 * Holds UpdateIssue rows in the local SQLite database. It can read one row by id, list all rows,
 * insert or replace a row, and delete a row by issue id. Each synchronous method opens and
 * disposes its own connection, and each Async method runs its twin on the thread pool.
 */
using MapCheck.Core.Framework.DomainModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MapCheck.Core.Framework.Database.DAL.Classes
{
    public class UpdatedIssues
    {
        public string Path { get; private set; }

        public UpdatedIssues(string path)
        {
            SetPath(path);
        }

        public void SetPath(string path)
        {
            Path = path;
        }

        public Task<UpdateIssue> GetByIdAsync(int id)
        {
            return Task.Run(() =>
            {
                return GetById(id);
            });
        }

        public UpdateIssue GetById(int id)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // Returns null when no row has this id.
                return conn.Table<UpdateIssue>().FirstOrDefault(_ => _.Id == id);
            }
        }

        public Task InsertOrReplaceAsync(UpdateIssue model)
        {
            return Task.Run(() =>
            {
                InsertOrReplace(model);
            });
        }

        public void InsertOrReplace(UpdateIssue model)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // A second save with the same primary key overwrites the first, so only one row
                // per key remains.
                conn.InsertOrReplace(model);
            }
        }

        public Task<List<UpdateIssue>> GetListAsync()
        {
            return Task.Run(() =>
            {
                return GetList();
            });
        }

        public List<UpdateIssue> GetList()
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // Reads the whole table, with no filter by user.
                return conn.Table<UpdateIssue>().ToList();
            }
        }

        public Task RemoveByIdAsync(int issueId)
        {
            return Task.Run(() =>
            {
                RemoveById(issueId);
            });
        }
        public void RemoveById(int issueId)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // The int id is concatenated into the SQL. Deleting an id that has no row changes
                // nothing and raises no error.
                conn.Execute("DELETE FROM UpdateIssue WHERE Id = " + issueId);
            }
        }
    }
}
