/*
 * Reads and writes the Issue table of a local SQLite database at Path, opening and disposing a new
 * connection on each call. Each Async method runs its synchronous twin on the thread pool with
 * Task.Run. The list and count queries start from a filter on UserId and append SQL clauses; user
 * text goes in as ? arguments, often as LIKE patterns over each issue's raw JSON. GetLastId hands
 * out negative ids, and the isEditOffline filter selects those rows plus the rows with IsUpdate
 * set.
 */
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Core.Framework.Enums;
using MapCheck.Core.Framework.Helpers;
using MapCheck.Core.Framework.Helpers.Models;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MapCheck.Core.Framework.Database.DAL.Classes
{
    public class Issues
    {
        /// <summary>
        /// The database path passed to Database.GetConnetcion on every call. SetPath affects only
        /// calls made after it.
        /// </summary>
        public string Path { get; private set; }

        public Issues(string path)
        {
            SetPath(path);
        }

        public void SetPath(string path)
        {
            Path = path;
        }

        public Task InsertOrReplaceAsync(Issue model)
        {
            return Task.Run(() =>
            {
                InsertOrReplace(model);
            });
        }

        public void InsertOrReplace(Issue model)
        {
            // Matches on the table's primary key: an existing row with that key is replaced,
            // otherwise a new row is inserted.
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                conn.InsertOrReplace(model);
            }
        }

        public Task<int> GetLastIdAsync()
        {
            return Task.Run(() =>
            {
                return GetLastId();
            });
        }

        public int GetLastId()
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // Gives the next unused negative id. With ids {5, 12} the minimum is 5, so the
                // result is -1. With {-3, 7} the minimum is -3, so the result is -4. An empty
                // table gives 0 and so -1.
                int minId = conn.Table<Issue>().Select(t => t.Id).DefaultIfEmpty(0).Min();
                return minId >= 0 ? -1 : minId - 1;
            }
        }

        public Task<List<Issue>> GetListAsync(int userId, int limit, int offset, int statusId, string filter = null, string sort = null, string projectName = null, bool isEditOffline = false, string filtesAssignTo = null, int userRole = 0, string filerExport = null)
        {
            return Task.Run(() =>
            {
                return GetList(userId, limit, offset, statusId, filter, sort, projectName, isEditOffline, filtesAssignTo, userRole, filerExport);
            });
        }

        public List<Issue> GetList(int userId, int limit, int offset, int statusId, string filter = null, string sort = null, string projectName = null, bool isEditOffline = false, string filtesAssignTo = null, int userRole = 0, string filerExport = null)
        {
            List<Issue> list;
            // userId is an int and is concatenated directly. Only the filter, project and export
            // strings are bound as ? arguments.
            var query = "SELECT * FROM Issue WHERE UserId == " + userId;
            var args = new List<object>();
            // An all-digit filter matches the issue number, as the server's search does.
            bool isNum = IsDigitsOnly(filter);
            if (!string.IsNullOrEmpty(filter))
            {
                if (isNum)
                {
                    query += " AND Id = ?";
                    args.Add(filter);
                }
                else
                {
                    query += " AND SubjectLower LIKE ?";
                    // The filter is lowercased to match SubjectLower, so "Pump" becomes the
                    // pattern %pump% and matches anywhere in the subject.
                    args.Add("%" + filter.ToLower() + "%");
                }
            }

            if (!string.IsNullOrEmpty(projectName))
            {
                query += " AND Json LIKE ?";
                // The project name is matched as a substring of the whole stored JSON, so it
                // matches wherever the name appears in the issue, not only in its project field.
                args.Add("%" + projectName + "%");
            }

            if (!string.IsNullOrEmpty(filerExport))
            {
                query += " AND Json LIKE ?";
                // Matches the literal text "to_remove_today": followed by the value. With
                // filerExport "true" the pattern is %"to_remove_today":true%, so it matches only
                // JSON written with no space after the colon.
                args.Add("%\"to_remove_today\":" + filerExport + "%");
            }

            // A statusId of -1 means any status.
            query += statusId == -1 ? string.Empty : " AND StatusId = " + statusId;
            // In offline-edit mode only rows with negative ids from GetLastId, or rows marked
            // IsUpdate, are kept.
            query += isEditOffline ? " AND (Id < 0 OR IsUpdate = true)" : string.Empty;
            // The contractor role always sorts by last checkup date, whatever sort is passed; any
            // other non-empty sort gives newest id first.
            if (userRole == (int)Role.Contractor)
            {
                query += " ORDER BY LastCheckupDate";
            }
            else if (!string.IsNullOrEmpty(sort))
            {
                query += " ORDER BY ID DESC";
            }
            // Uses SQLite's "LIMIT offset, count" form: offset 40 with limit 20 returns rows 41 to
            // 60 of the ordered result.
            query += " LIMIT " + offset + ", " + limit;
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                list = conn.Query<Issue>(query, args.ToArray());
            }

            // Rows with empty Json are dropped after paging, so a page can hold fewer than limit
            // rows even when more rows follow.
            return list.Where(a => !(string.IsNullOrEmpty(a.Json))).ToList();
        }

        public Task<List<Issue>> GetListAllAsync(int userId, int statusId, string filter = null, string sort = null, string projectName = null, bool isEditOffline = false, string filtesAssignTo = null, int userRole = 0, string filerExport = null, LatLonModel model = null)
        {
            return Task.Run(() =>
            {
                return GetListAll(userId, statusId, filter, sort, projectName, isEditOffline, filtesAssignTo, userRole, filerExport, model);
            });
        }

        /// <summary>
        /// Reads all visible issues (VisibleType.Visible) for the user with no paging, using the
        /// same filters as GetList plus an assignee filter.
        /// </summary>
        public List<Issue> GetListAll(int userId, int statusId, string filter = null, string sort = null, string projectName = null, bool isEditOffline = false, string filtesAssignTo = null, int userRole = 0, string filerExport = null, LatLonModel model = null)
        {
            List<Issue> list;
            var query = "SELECT * FROM Issue WHERE UserId == " + userId + " AND VisibleType = " + (int)VisibleType.Visible;
            var args = new List<object>();
            bool isNum = IsDigitsOnly(filter);
            if (!string.IsNullOrEmpty(filter))
            {
                if (isNum)
                {
                    query += " AND Id = ?";
                    args.Add(filter);
                }
                else
                {
                    query += " AND SubjectLower LIKE ?";
                    args.Add("%" + filter.ToLower() + "%");
                }
            }

            if (!string.IsNullOrEmpty(projectName))
            {
                query += " AND Json LIKE ?";
                args.Add("%" + projectName + "%");
            }

            if (!string.IsNullOrEmpty(filerExport))
            {
                query += " AND Json LIKE ?";
                args.Add("%\"to_remove_today\":" + filerExport + "%");
            }

            query += statusId == -1 ? string.Empty : " AND StatusId = " + statusId;
            if (!string.IsNullOrEmpty(filtesAssignTo))
            {
                query += " AND Json LIKE ?";
                // With filtesAssignTo "7" the pattern is %"assigned_to":{"id":7%, which also
                // matches assignee ids that start with 7, such as 70.
                args.Add("%\"assigned_to\":{\"id\":" + filtesAssignTo + "%");
            }

            query += isEditOffline ? " AND (Id < 0 OR IsUpdate = true)" : string.Empty;
            // A null or unknown sort adds no ORDER BY, so SQLite returns rows in its own order.
            // "SortDistance" is applied in memory after the query.
            switch (sort)
            {
                case ":desc":
                    query += " ORDER BY ID DESC";
                    break;
                case "SortAlphabet":
                    query += " ORDER BY SubjectLower";
                    break;
                case "SortLastCheckupDate":
                    query += " ORDER BY LastCheckupDate";
                    break;
            }

            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                list = conn.Query<Issue>(query, args.ToArray());
            }

            var filterList = list.Where(a => !(string.IsNullOrEmpty(a.Json))).ToList();

            // Sorting by distance needs that sort key and both coordinates in model; otherwise the
            // list keeps its query order.
            if (sort == "SortDistance" && model != null)
            {
                if (model.Latitude != null)
                {
                    if (model.Longitude != null)
                    {
                        foreach (var item in filterList)
                        {
                            var obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Api.Models.IssueModel>(item.Json);
                            // The Lat and Lon custom fields are read as latitude and longitude in
                            // invariant culture, so a dot is the decimal mark. An issue without
                            // both of them has no distance and goes to the end of the list.
                            var lat = obj.CustomFields?.FirstOrDefault(a => a.Id == (int)CustomFields.Lat)?.Value?.ToString();
                            var lon = obj.CustomFields?.FirstOrDefault(a => a.Id == (int)CustomFields.Lon)?.Value?.ToString();
                            if (string.IsNullOrEmpty(lat) || string.IsNullOrEmpty(lon))
                            {
                                item.Distance = double.MaxValue;
                                continue;
                            }
                            // double.Parse throws on text that is not a number, and that exception
                            // ends the whole call.
                            var loc = new Location(double.Parse(lat, CultureInfo.InvariantCulture), double.Parse(lon, CultureInfo.InvariantCulture));
                            // Xamarin.Essentials computes the distance from the given point in
                            // kilometres. The value is stored on the item so the OrderBy below can
                            // use it.
                            var distance = Location.CalculateDistance(new Location((double)model.Latitude, (double)model.Longitude), loc, DistanceUnits.Kilometers);
                            item.Distance = distance;
                        }

                        // OrderBy is stable, so issues at equal distance keep their query order.
                        // This includes every issue set to double.MaxValue.
                        filterList = filterList.OrderBy(a => a.Distance).ToList();
                    }
                }
            }

            return filterList;
        }

        public Task<Issue> GetByIdAsync(int id)
        {
            return Task.Run(() =>
            {
                return GetById(id);
            });
        }

        public Issue GetById(int id)
        {
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // Returns null when no row has this id.
                return conn.Table<Issue>().FirstOrDefault(_ => _.Id == id);
            }
        }

        public Task<int> GetCountByStatusAsync(int userId, int statusId, string filter = null, string project = null, string filterExport = null, string filtesAssignTo = null, bool isEditOffline = false)
        {
            return Task.Run(() =>
            {
                return GetCountByStatus(userId, statusId, filter, project, filterExport, filtesAssignTo, isEditOffline);
            });
        }

        /// <summary>
        /// Counts matching issues by loading the full rows and counting them in memory. The status
        /// is not applied.
        /// </summary>
        public int GetCountByStatus(int userId, int statusId, string filter = null, string project = null, string filterExport = null, string filtesAssignTo = null, bool isEditOffline = false)
        {
            string query = "SELECT * FROM Issue WHERE UserId == " + userId;
            var args = new List<object>();
            bool isNum = IsDigitsOnly(filter);
            if (!string.IsNullOrEmpty(filter))
            {
                if (isNum)
                {
                    query += " AND Id = ?";
                    args.Add(filter);
                }
                else
                {
                    query += " AND SubjectLower LIKE ?";
                    args.Add("%" + filter.ToLower() + "%");
                }
            }

            if (!string.IsNullOrEmpty(project))
            {
                query += " AND Json LIKE ?";
                args.Add("%" + project + "%");
            }

            if (!string.IsNullOrEmpty(filterExport))
            {
                query += " AND Json LIKE ?";
                args.Add("%\"to_remove_today\":" + filterExport + "%");
            }

            if (!string.IsNullOrEmpty(filtesAssignTo))
            {
                query += " AND Json LIKE ?";
                args.Add("%\"assigned_to\":{\"id\":" + filtesAssignTo + "%");
            }

            query += isEditOffline ? " AND (Id < 0 OR IsUpdate = true)" : string.Empty;
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                return conn.Query<Issue>(query, args.ToArray()).Count;
            }
        }

        /// <summary>
        /// Установить видимость таблицы
        /// </summary>
        public void SetAllVisibleType(VisibleType visibleType = VisibleType.Invisible)
        {
            List<Issue> list;
            using (SQLite.SQLiteConnection conn = Database.GetConnetcion(Path))
            {
                // Each row is copied with only VisibleType changed and then written back with
                // InsertOrReplace. Any Issue column left out of this copy would be written back
                // with its default value.
                list = conn.Table<Issue>().Select(a => new Issue { Id = a.Id, AddedId = a.AddedId, IsUpdate = a.IsUpdate, Json = a.Json, LastCheckupDate = a.LastCheckupDate, StatusId = a.StatusId, SubjectLower = a.SubjectLower, UserId = a.UserId, VisibleType = (int)visibleType }).ToList();
            }

            if (list != null)
            {
                foreach (var item in list)
                {
                    // Each item opens its own connection and runs its own write; the rows are not
                    // written in one shared transaction.
                    InsertOrReplace(item);
                }
            }
        }

        /// <summary>
        /// Only the ASCII digits 0 to 9 count, so "12a" or "-5" are searched as subject text. Null
        /// or empty input returns false, and the callers then skip filtering.
        /// </summary>
        public static bool IsDigitsOnly(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }

            return true;
        }
    }
}
