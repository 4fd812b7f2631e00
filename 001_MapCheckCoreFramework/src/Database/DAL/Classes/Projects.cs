/*
 * Stores projects in the Project table of the local SQLite database at Path, opening a new
 * connection on each call, and every synchronous method has a Task.Run wrapper. GetList returns
 * only the given user's projects, while RemoveAll clears the table for all users.
 */
using MapCheck.Core.Framework.DomainModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MapCheck.Core.Framework.Database.DAL.Classes
{
    public class Projects
    {
        public string Path { get; private set; }

        public Projects(string path)
        {
            SetPath(path);
        }

        public void SetPath(string path)
        {
            Path = path;
        }

        public Task InsertOrReplaceAsync(Project model)
        {
            return Task.Run(() =>
            {
                InsertOrReplace(model);
            });
        }

        public void InsertOrReplace(Project model)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // Matches on the Project table's primary key, so saving a project whose key is
                // already stored overwrites that row.
                conn.InsertOrReplace(model);
            }
        }

        public Task RemoveAllAsync()
        {
            return Task.Run(() =>
            {
                RemoveAll();
            });
        }

        public void RemoveAll()
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // Deletes every row, whatever the user, with no condition.
                conn.Execute("DELETE FROM Project");
            }
        }

        public Task<List<Project>> GetListAsync(int userId)
        {
            return Task.Run(() =>
            {
                return GetList(userId);
            });
        }

        public List<Project> GetList(int userId)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // sqlite-net turns this Where into a SQL WHERE on UserId. The result is an empty
                // list, not null, when the user has no projects.
                return conn.Table<Project>().Where(_ => _.UserId == userId).ToList();
            }
        }
    }
}
