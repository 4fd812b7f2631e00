/*
 * Runs the core's local store against a new database file for each test and checks both the rows
 * the accessors return and the events they raise. Every test gets its own instance and so its own
 * file, which Dispose deletes. The issue tests seed rows the way the update service stores them: a
 * lowercased subject, filter columns and the JSON of an API issue model, whose custom fields 33
 * and 34 hold the coordinates that the distance sort reads. The other tests cover the user,
 * setting and project tables and the three outgoing queues.
 */
using MapCheck.Core.Framework.Database.DAL;
using MapCheck.Core.Framework.Database.DAL.Classes;
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Core.Framework.Helpers;
using MapCheck.Core.Framework.Helpers.Models;

using Newtonsoft.Json;

using CustomFieldItem = MapCheck.Core.Framework.Api.Models.CustomFieldItem;
using IssueModel = MapCheck.Core.Framework.Api.Models.IssueModel;
using ModelItem = MapCheck.Core.Framework.Api.Models.ModelItem;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Xunit;

namespace MapCheck.Tests.Core
{
    /// <summary>
    /// The core's local store on a temporary database file; every accessor closes its own connection.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A new GUID in each file name keeps one test's rows out of another's, since xUnit builds
        /// a new instance for every test.
        /// </summary>
        private readonly string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mapcheck-" + Guid.NewGuid().ToString("N") + ".db3");
        private readonly Database db;

        public DatabaseTests()
        {
            db = new Database(path);
        }

        public void Dispose()
        {
            // Deleting the file depends on no connection still being open, which is why the test's
            // own raw connection is disposed in a using block.
            File.Delete(path);
        }

        [Fact]
        public async Task User_InsertUpdateRemove_RaiseUserChangedWithRowReadBack()
        {
            var seen = new List<User>();
            db.User.UserChanged += (s, u) => seen.Add(u);

            // The first event reports the inserted row, "pw/4".
            await db.User.InserAsync(new User { UserId = 7, Login = "ivanov", Password = "pw", RoleId = 4 });
            var id = db.User.Get().Id;
            // Update matches by primary key: a model without Id changes no row.
            await db.User.UpdateAsync(new User { UserId = 7, Login = "ivanov", Password = "pw", RoleId = 8 });
            // The real Id comes from the stored row, so this update hits that row and the event
            // reports "new/7".
            await db.User.UpdateAsync(new User { Id = id, UserId = 7, Login = "ivanov", Password = "new", RoleId = 7 });
            await db.User.RemoveAsync();

            // The second entry is still "pw/4" because the event carries the row read back from
            // the store, not the model passed in.
            Assert.Equal(new[] { "pw/4", "pw/4", "new/7" }, seen.Take(3).Select(u => u.Password + "/" + u.RoleId));
            // Removing the user raises the event with null.
            Assert.Null(seen[3]);
            Assert.Null(await db.User.GetAsync());
        }

        [Fact]
        public void Setting_InsertOrReplaceKeepsOneRow_RemoveRaisesNullSetting()
        {
            var seen = new List<SettingEventArgs>();
            db.Setting.ChangeSetting += (s, e) => seen.Add(e);

            db.Setting.InsertOrReplace("SettingLoadSend", "True");
            db.Setting.InsertOrReplace("SettingLoadSend", "False");
            // A separate connection counts rows directly, so the test proves replace-by-key rather
            // than trusting the accessor's Get.
            using (var conn = Database.GetConnetcion(path))
            {
                Assert.Equal(1, conn.Table<Setting>().Count(s => s.Key == "SettingLoadSend"));
            }

            Assert.Equal("False", db.Setting.Get("SettingLoadSend").Value);
            db.Setting.Remove("SettingLoadSend");

            Assert.Equal(new[] { "True", "False" }, seen.Take(2).Select(e => e.Setting.Value));
            // The removal event still names the key, but its Setting is null.
            Assert.Equal("SettingLoadSend", seen[2].Key);
            Assert.Null(seen[2].Setting);
            Assert.Null(db.Setting.Get("SettingLoadSend"));
        }

        /// <summary>
        /// The expected value is one less than the smallest stored id, or -1 when none is below
        /// zero: empty gives -1, {5, 0} gives 0-1 = -1, and {5, -3} gives -4.
        /// </summary>
        [Theory]
        [InlineData(-1)]
        [InlineData(-1, 5, 0)]
        [InlineData(-4, 5, -3)]
        public void Issue_GetLastId_RunsDownwardBelowZero(int expected, params int[] stored)
        {
            foreach (var id in stored)
            {
                db.Issue.InsertOrReplace(new Issue { Id = id, UserId = 1 });
            }

            Assert.Equal(expected, db.Issue.GetLastId());
        }

        /// <summary>
        /// Cached issues of user 1 (plus one of user 2 and one without JSON), stored as the update
        /// service stores them.
        /// </summary>
        private void SeedIssues()
        {
            // The arguments are id, subject, status, project name, assignee id, ToRemoveToday,
            // last checkup date, IsUpdate and latitude.
            AddIssue(1, "Двор Ленина 5", 1, "Север", 5, false, new DateTime(2024, 3, 1), false, "55.751");
            AddIssue(2, "Арбат 10", 2, "Юг", 12, true, new DateTime(2024, 3, 3), false, "55.70");
            AddIssue(3, "Берег ленина", 1, "Юг", 5, true, null, true, "55.76");
            AddIssue(-1, "Вокзал", 1, "Север", 5, false, new DateTime(2024, 3, 2), false, "55.90");
            // This row belongs to user 2, so it must never show up in user 1's lists even though
            // its subject matches "ленина".
            AddIssue(4, "Ленина 1", 1, "Юг", 5, true, null, false, "55.75", userId: 2);
            // This row has no JSON, and none of the expected lists or counts include it.
            db.Issue.InsertOrReplace(new Issue { Id = 6, UserId = 1, SubjectLower = "пусто", StatusId = 1 });
        }

        private void AddIssue(int id, string subject, int status, string project, int assignee, bool export, DateTime? last, bool isUpdate, string lat, int userId = 1)
        {
            var model = new IssueModel
            {
                Id = id,
                Subject = subject,
                Progect = new ModelItem { Id = 1, Name = project },
                Status = new ModelItem { Id = status },
                AssignedTo = new ModelItem { Id = assignee, Name = "Исполнитель" },
                ToRemoveToday = export,
                CustomFields = new List<CustomFieldItem> { new CustomFieldItem { Id = 33, Value = lat }, new CustomFieldItem { Id = 34, Value = "37.60" } }
            };
            // Because the subject is stored lowercased, the uppercase filter "ЛЕНИНА" still
            // matches issues 1 and 3.
            db.Issue.InsertOrReplace(new Issue { Id = id, UserId = userId, SubjectLower = subject.ToLower(), Json = JsonConvert.SerializeObject(model), StatusId = status, LastCheckupDate = last, IsUpdate = isUpdate });
        }

        private static string Ids(IEnumerable<Issue> list)
        {
            return string.Join(",", list.Select(i => i.Id));
        }

        /// <summary>
        /// With status -1 no status filter applies. A numeric filter matches the id, export
        /// compares ToRemoveToday, and offline keeps the negative id -1 together with issue 3,
        /// which has IsUpdate set. In the last row, only issue 3 passes all five filters.
        /// </summary>
        [Theory]
        [InlineData(-1, "ЛЕНИНА", null, null, null, false, "1,3")]
        [InlineData(-1, "3", null, null, null, false, "3")]
        [InlineData(-1, null, "Юг", null, null, false, "2,3")]
        [InlineData(-1, null, null, "false", null, false, "-1,1")]
        [InlineData(-1, null, null, null, "12", false, "2")]
        [InlineData(2, null, null, null, null, false, "2")]
        [InlineData(-1, null, null, null, null, true, "-1,3")]
        [InlineData(1, "ленина", "Юг", "true", "5", false, "3")]
        public async Task Issue_GetListAll_AppliesFilters(int status, string filter, string project, string export, string assignee, bool offline, string expected)
        {
            SeedIssues();

            var list = await db.Issue.GetListAllAsync(1, status, filter, null, project, offline, assignee, 4, export);

            Assert.Equal(expected, Ids(list));
        }

        /// <summary>
        /// With no sort the list is in ascending id order. The alphabet sort follows Cyrillic order
        /// (Арбат, Берег, Вокзал, Двор). The date sort puts issue 3, which has no date, first and
        /// then runs from March 1 to 3. The distance sort orders latitude gaps of .001, .01, .05
        /// and .15.
        /// </summary>
        [Theory]
        [InlineData("", "-1,1,2,3")]
        [InlineData(":desc", "3,2,1,-1")]
        [InlineData("SortAlphabet", "2,3,-1,1")]
        [InlineData("SortLastCheckupDate", "3,1,-1,2")]
        [InlineData("SortDistance", "1,3,2,-1")]
        public void Issue_GetListAll_Sorts(string sort, string expected)
        {
            SeedIssues();

            // The LatLonModel is the reference point the distance sort measures from.
            var list = db.Issue.GetListAll(1, -1, "", sort, model: new LatLonModel { Latitude = 55.75, Longitude = 37.60 });

            Assert.Equal(expected, Ids(list));
        }

        [Fact]
        public void Issue_GetListAll_DistanceSortPutsAnIssueWithoutCoordinatesLast()
        {
            SeedIssues();
            // This issue has no latitude, and the distance sort is expected to place it after
            // every located issue.
            AddIssue(7, "Без координат", 1, "Юг", 5, false, null, false, null);

            var list = db.Issue.GetListAll(1, -1, "", "SortDistance", model: new LatLonModel { Latitude = 55.75, Longitude = 37.60 });

            Assert.Equal("1,3,2,-1,7", Ids(list));
        }

        /// <summary>
        /// These are the same filters as the list test. For example, export "true" with assignee 12
        /// leaves only issue 2.
        /// </summary>
        [Theory]
        [InlineData("ленина", null, null, null, false, 2)]
        [InlineData("2", null, null, null, false, 1)]
        [InlineData(null, "Юг", null, null, false, 2)]
        [InlineData(null, null, "true", "12", false, 1)]
        [InlineData(null, null, null, null, true, 2)]
        public void Issue_GetCountByStatus_CountsFilteredRows(string filter, string project, string export, string assignee, bool offline, int expected)
        {
            SeedIssues();

            Assert.Equal(expected, db.Issue.GetCountByStatus(1, -1, filter, project, export, assignee, offline));
        }

        [Fact]
        public void Issue_SetAllVisibleType_HidesAndShowsCachedRows()
        {
            SeedIssues();
            var before = db.Issue.GetById(1);

            // Called with its default argument, this hides every cached row from the list.
            db.Issue.SetAllVisibleType();
            Assert.Empty(db.Issue.GetListAll(1, -1));

            db.Issue.SetAllVisibleType(VisibleType.Visible);
            var after = db.Issue.GetById(1);
            Assert.Equal("-1,1,2,3", Ids(db.Issue.GetListAll(1, -1)));
            // Hiding and then showing rows changes only their visibility, so the cached JSON and
            // checkup date survive.
            Assert.Equal((before.Json, before.LastCheckupDate), (after.Json, after.LastCheckupDate));
        }

        [Fact]
        public async Task Project_ListedPerUser_RemoveAllClearsEveryUser()
        {
            await db.Project.InsertOrReplaceAsync(new Project { Id = 10, UserId = 1, Name = "Север" });
            await db.Project.InsertOrReplaceAsync(new Project { Id = 11, UserId = 2, Name = "Юг" });
            // The same Id and UserId replace the earlier row rather than adding a second one.
            await db.Project.InsertOrReplaceAsync(new Project { Id = 10, UserId = 1, Name = "Север-2" });

            Assert.Equal("Север-2", Assert.Single(await db.Project.GetListAsync(1)).Name);

            // The removal is not limited to one user: both user 1's and user 2's projects are gone
            // afterwards.
            await db.Project.RemoveAllAsync();
            Assert.Empty(db.Project.GetList(1));
            Assert.Empty(db.Project.GetList(2));
        }

        [Fact]
        public async Task AddIssue_Queue_InsertReturnsNewId_UpdateAndRemoveByKey()
        {
            // InsertAsync returns the id the store assigns, which later calls use as the key.
            var first = await db.AddIssue.InsertAsync(new AddIssue { Json = "{\"a\":1}" });
            var second = await db.AddIssue.InsertAsync(new AddIssue { Json = "{\"a\":2}" });

            var item = db.AddIssue.GetById(second);
            item.SendType = (int)SendType.ErrorSend;
            await db.AddIssue.UpdateAsync(item);
            // Removal matches by Id alone, so a model without Json is enough.
            await db.AddIssue.RemoveAsync(new AddIssue { Id = first });

            var left = Assert.Single(await db.AddIssue.GetAsync());
            // The assert shows that SendType.ErrorSend is stored as 2.
            Assert.Equal((second, "{\"a\":2}", 2), (left.Id, left.Json, left.SendType));
            Assert.Null(db.AddIssue.GetById(first));
        }

        [Fact]
        public async Task AddCheckup_Queue_InsertReturnsNewId_UpdateByKey()
        {
            var first = await db.AddCheckup.InserAsync(new AddCheckup { Json = "{\"c\":1}" });
            var second = db.AddCheckup.Inser(new AddCheckup { Json = "{\"c\":2}" });

            await db.AddCheckup.UpdateAsync(new AddCheckup { Id = first, Json = "{\"c\":1}", SendType = (int)SendType.Send });

            // Ids rise by one per insert, whether the call is synchronous or asynchronous.
            Assert.Equal(first + 1, second);
            Assert.Equal(1, (await db.AddCheckup.GetByIdAsync(first)).SendType);
            // The list comes back in insertion order, and SendType.Send is stored as 1.
            Assert.Equal(new[] { 1, 0 }, (await db.AddCheckup.GetListAsync()).Select(c => c.SendType));
            // Looking up an id that was never inserted returns null.
            Assert.Null(db.AddCheckup.GetById(second + 1));
        }

        [Fact]
        public async Task UpdatedIssue_Queue_OneRowPerIssue_RemoveById()
        {
            await db.UpdatedIssues.InsertOrReplaceAsync(new UpdateIssue { Id = 3, Json = "old" });
            // Replacing by issue Id keeps one queued row per issue, so only "new" remains for
            // issue 3.
            await db.UpdatedIssues.InsertOrReplaceAsync(new UpdateIssue { Id = 3, Json = "new", SendType = 2 });
            await db.UpdatedIssues.InsertOrReplaceAsync(new UpdateIssue { Id = 5, Json = "other" });

            Assert.Equal("new", (await db.UpdatedIssues.GetByIdAsync(3)).Json);

            await db.UpdatedIssues.RemoveByIdAsync(3);
            Assert.Equal(5, Assert.Single(await db.UpdatedIssues.GetListAsync()).Id);
        }
    }
}
