/*
 * Stores AddIssue rows in the SQLite file at Path and supports insert, read, update and delete.
 * Every synchronous method opens a fresh connection through Database.GetConnetcion and disposes it
 * before returning. The Async variants only wrap those calls in Task.Run. SetPath changes the file
 * that all later calls use.
 */
using MapCheck.Core.Framework.DomainModel;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MapCheck.Core.Framework.Database.DAL.Classes
{
    public class AddIssues
    {
        #region Fields

        public string Path { get; private set; }

        #endregion

        #region Constructors

        public AddIssues(string path)
        {
            SetPath(path);
        }

        #endregion

        #region Recreate

        public void SetPath(string path)
        {
            Path = path;
        }

        #endregion

        #region Add

        public Task<int> InsertAsync(AddIssue model)
        {
            return Task.Run(() => Insert(model));
        }

        public int Insert(AddIssue model)
        {
            using (var db = Database.GetConnetcion(Path))
            {
                db.Insert(model);
                // The returned Id comes from the last row yielded by enumerating the table after
                // the insert, not from the model passed in.
                return db.Table<AddIssue>().LastOrDefault().Id;
            }
        }
        #endregion

        #region Get

        public Task<List<AddIssue>> GetAsync()
        {
            return Task.Run(() => Get());
        }

        public List<AddIssue> Get()
        {
            using (var db = Database.GetConnetcion(Path))
            {
                // ToList materialises the rows before the connection is disposed at the end of the
                // using block.
                return db.Table<AddIssue>().ToList();
            }
        }

        public Task<AddIssue> GetByIdAsync(int id)
        {

            return Task.Run(() => GetById(id));
        }

        public AddIssue GetById(int id)
        {
            using (var db = Database.GetConnetcion(Path))
            {
                // Returns null when no row's Id equals id.
                return db.Table<AddIssue>().FirstOrDefault(_ => _.Id == id);
            }
        }
        #endregion

        #region Update

        public Task UpdateAsync(AddIssue issue)
        {

            return Task.Run(() =>
            {
                Update(issue);
            });
        }

        public void Update(AddIssue issue)
        {
            using (var db = Database.GetConnetcion(Path))
            {
                // Update writes every mapped column of the row whose primary key equals issue.Id,
                // so any field left unset on issue overwrites the stored value.
                db.Update(issue);
            }
        }

        #endregion

        #region Remove

        public Task RemoveAsync(AddIssue issue)
        {
            return Task.Run(() =>
            {
                Remove(issue);
            });
        }

        public void Remove(AddIssue issue)
        {
            using (var db = Database.GetConnetcion(Path))
            {
                // Delete matches on the primary key, so only issue.Id decides which row is
                // removed; the other fields are not compared.
                db.Delete(issue);
            }
        }
        #endregion
    }
}
