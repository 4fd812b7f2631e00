/*
 * Creates the SQLite schema in the file at Path and holds one data-access object per group of
 * tables, each built with that same path. The constructor runs CreateTable for every model type
 * first and builds the accessors only afterwards, so the tables exist by the time the accessors
 * are created. No connection is pooled here: GetConnetcion returns a new connection on every call,
 * and callers dispose it.
 */
using MapCheck.Core.Framework.Database.DAL.Classes;
using MapCheck.Core.Framework.DomainModel;

using SQLite;

using System;

namespace MapCheck.Core.Framework.Database.DAL
{
    public class Database
    {
        #region Fields

        public Users User;
        public Issues Issue;
        public Settings Setting;
        public Projects Project;
        public AddIssues AddIssue;
        public AddCheckups AddCheckup;
        public UpdatedIssues UpdatedIssues;
        public string Path { get; private set; }

        #endregion

        #region Contructors


        public Database(string databasePath)
        {
            Path = databasePath;
            // Init must run after Path is set, because both table creation and the accessor
            // constructors read Path.
            Init();
        }

        #endregion

        #region Init

        private void Init()
        {
            InitDatabaseTable();
            InitClasses();
        }

        #endregion

        #region InitClasses

        private void InitClasses()
        {
            User = new Users(Path);
            Issue = new Issues(Path);
            Setting = new Settings(Path);
            Project = new Projects(Path);

            AddIssue = new AddIssues(Path);
            AddCheckup = new AddCheckups(Path);

            UpdatedIssues = new UpdatedIssues(Path);
        }

        #endregion

        #region Init tables

        private void InitDatabaseTable()
        {
            using (var db = GetConnetcion(Path))
            {
                // CreateTable creates each table only when it is absent, so running this on every
                // construction keeps the rows already stored.
                db.CreateTable<User>();
                db.CreateTable<Setting>();
                db.CreateTable<Status>();
                db.CreateTable<Issue>();
                db.CreateTable<CheckupIssue>();
                db.CreateTable<Project>();
                db.CreateTable<UploadPhoto>();
                db.CreateTable<AddIssue>();
                db.CreateTable<AddCheckup>();
                db.CreateTable<UpdateIssue>();

            }
        }
        #endregion

        #region Get SqlConnection

        public static SQLiteConnection GetConnetcion(string path)
        {
            // Create makes the file if it is missing. A BusyTimeout of one minute (0 days, 0
            // hours, 1 minute, 0 seconds) lets a call wait that long on a locked database before
            // it fails.
            return new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache)
            {
                BusyTimeout = new TimeSpan(0, 0, 1, 0)
            };
        }
        #endregion
    }
}
