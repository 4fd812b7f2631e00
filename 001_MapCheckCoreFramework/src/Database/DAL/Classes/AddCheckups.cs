/*
 * Stores and reads AddCheckup rows in the SQLite file at Path, with one short-lived connection per
 * call. Each synchronous method opens a connection through Database.GetConnetcion, does one
 * operation and disposes it. Each Async method only runs its synchronous twin on the thread pool.
 * Calling SetPath sends every later call to the new file, because no connection is kept between
 * calls.
 */
using MapCheck.Core.Framework.DomainModel;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MapCheck.Core.Framework.Database.DAL.Classes
{
    public class AddCheckups
    {
        #region Fields

        public string Path { get; private set; }

        #endregion

        #region Constructors

        public AddCheckups(string path)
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

        /// <summary>
        /// Runs Inser on a thread pool thread, so concurrent calls each open their own connection,
        /// and the task's result is the Id that Inser returns.
        /// </summary>
        public Task<int> InserAsync(AddCheckup model)
        {
            return Task.Run(() => Inser(model));
        }

        /// <summary>
        /// Returns the Id that the insert gave the model.
        /// </summary>
        public int Inser(AddCheckup model)
        {
            using (var db = Database.GetConnetcion(Path))
            {
                db.Insert(model);

                // Insert sets the auto-increment Id on the model itself.
                return model.Id;
            }
        }
        #endregion

        #region Update

        public Task UpdateAsync(AddCheckup checkup)
        {

            return Task.Run(() =>
            {
                Update(checkup);
            });
        }

        public void Update(AddCheckup model)
        {
            using (var db = Database.GetConnetcion(Path))
            {
                db.Update(model);
            }
        }

        #endregion

        #region Get

        public Task<List<AddCheckup>> GetListAsync()
        {
            return Task.Run(() => GetList());
        }

        public List<AddCheckup> GetList()
        {
            using (var db = Database.GetConnetcion(Path))
            {
                // ToList runs the query inside the using block; returning the deferred table query
                // instead would make it read from a connection that is already disposed.
                return db.Table<AddCheckup>().ToList();
            }
        }

        public Task<AddCheckup> GetByIdAsync(int id)
        {
            return Task.Run(() => GetById(id));
        }

        public AddCheckup GetById(int id)
        {
            using (var db = Database.GetConnetcion(Path))
            {
                // Yields null when no row has this Id, so callers must check the result before
                // using it.
                return db.Table<AddCheckup>().FirstOrDefault(_ => _.Id == id);
            }
        }
        #endregion
    }
}
