/*
 * Checks the core's read calls against expectations derived from the fixture's JSON seed rather
 * than hard-coded lists. The calls covered are sign-in, paged projects, filtered and paged issue
 * lists, issues inside a map rectangle, a single issue and the address geocoder. Each test picks
 * its account with SetUser before calling. The issue tests filter the seed's issues with the rules
 * they expect the server to apply, then compare id order as well as content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MapCheck.Tests.Api
{
    /// <summary>
    /// The core's read calls against the stand-in server; every expectation is computed from the seed.
    /// </summary>
    public class ApiReadTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;
        private readonly ApiClient api = new ApiClient();

        public ApiReadTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Each seeded issue is raw JSON with id, subject, status, project, assigned, remove and a
        /// fields object keyed by custom field id as a string.
        /// </summary>
        private IEnumerable<JToken> SeedIssues => server.Seed["issues"];

        private JToken SeedUser(string login) => server.Seed["users"].First(u => (string)u["login"] == login);

        [Theory]
        [InlineData(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, HttpStatusCode.OK)]
        [InlineData(ServerFixture.CrewLogin, ServerFixture.CrewPassword, HttpStatusCode.OK)]
        [InlineData(ServerFixture.InspectorLogin, "wrong", HttpStatusCode.Unauthorized)]
        public void SignInChecksThePassword(string login, string password, HttpStatusCode expected)
        {
            // A fresh install has no stored user, so the login request carries only its own header.
            api.SetUser(null, null);

            var result = api.User.GetUserInfo(login, password);

            Assert.Equal(expected, result.StatusCod);
            if (expected == HttpStatusCode.OK)
            {
                Assert.Equal((int)SeedUser(login)["id"], result.User.Id);
                Assert.Equal((string)SeedUser(login)["role"], result.RoleId);
            }
            else
                Assert.Null(result.User);
        }

        [Fact]
        public void ProjectsArePagedUntilTheTotal()
        {
            api.SetUser(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
            var list = new List<ProjectModel>();
            IssueProjectsModel page;
            // The sync's loop, with a page smaller than the seed's project list.
            do
            {
                // The offset is the count already gathered and the page size is 4, so requests go
                // out at 0, 4, 8 and so on until the server's Count no longer exceeds what was
                // collected.
                page = api.Project.GetProgects(list.Count, 4);
                Assert.Equal(HttpStatusCode.OK, page.StatusCod);
                list.AddRange(page.Progects);
            }
            while (page.Count > list.Count);

            // Ids are compared in order, so paging must neither skip nor repeat a project and must
            // keep the seed's order.
            Assert.Equal(server.Seed["projects"].Select(p => (int)p["id"]), list.Select(p => p.Id));
            Assert.Contains(list, p => p.Parent?.Id == 2);
            Assert.Contains(list, p => p.CustomFields.Any(f => f.Id == 18));
        }

        [Theory]
        [InlineData(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 0, "ЛЕНИНА", -1, null, null)]
        [InlineData(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 1, null, 3, null, null)]
        [InlineData(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, -1, "107", -1, null, null)]
        [InlineData(ServerFixture.CrewLogin, ServerFixture.CrewPassword, -1, null, -1, "17", "true")]
        public void IssueListFilters(string login, string password, int status, string filter, int projectId, string assignTo, string export)
        {
            api.SetUser(login, password);
            var userId = (int)SeedUser(login)["id"];
            // Mirrors the filtering expected of the server. A status of 0 or below means any
            // status, and projectId -1 means any project. An all-digit filter matches the id
            // exactly, while other text is a case-insensitive subject search. A non-null assignTo
            // keeps issues assigned to the signed-in user, and a non-null export keeps only issues
            // whose remove flag is true. So filter "107" keeps issue 107 alone, while the
            // capitalised word in the first case still matches mixed-case subjects.
            var expected = SeedIssues.Where(i => status <= 0 || (int)i["status"] == status)
                .Where(i => filter == null || (filter.All(char.IsDigit) ? (string)i["id"] == filter : ((string)i["subject"]).Contains(filter, StringComparison.OrdinalIgnoreCase)))
                .Where(i => projectId == -1 || (int)i["project"] == projectId)
                .Where(i => assignTo == null || (int?)i["assigned"] == userId)
                .Where(i => export == null || (bool)i["remove"])
                .Select(i => (int)i["id"]).ToList();

            var result = api.Issue.GetListIssues(25, 1, status, filter, null, projectId, assignTo, export);

            Assert.Equal(HttpStatusCode.OK, result.StatusCod);
            // Guards against a seed in which the expected list is empty, where the comparisons
            // below would pass trivially.
            Assert.NotEmpty(expected);
            Assert.Equal(expected, result.Issues.Select(i => i.Id));
            Assert.Equal(expected.Count, result.Paginator.IssuesCount);
            // The region prefix must be stripped from every listed subject;
            // IssueByIdCarriesTheEditorsFields checks the same for a single issue.
            Assert.All(result.Issues, i => Assert.DoesNotContain("респ Башкортостан, ", i.Subject));
        }

        [Theory]
        [InlineData(null)]
        [InlineData(":desc")]
        public void IssueListPages(string sort)
        {
            api.SetUser(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
            var ids = new List<int>();
            var page = 1;
            IssuesModel result;
            do
            {
                result = api.Issue.GetListIssues(25, page, -1, sort: sort);
                Assert.Equal(page, result.Paginator.PageNumber);
                Assert.True(result.Issues.Count <= 25);
                ids.AddRange(result.Issues.Select(i => i.Id));
                page = result.Paginator.PageNumber + 1;
            }
            while (page <= result.Paginator.PageCount);

            var all = SeedIssues.Select(i => (int)i["id"]).OrderBy(i => i).ToList();
            // Two pages of at most 25 means the seed holds between 26 and 50 issues; with ":desc"
            // the ids must come back in exactly reverse order.
            Assert.Equal(2, result.Paginator.PageCount);
            Assert.Equal(sort == null ? all : all.AsEnumerable().Reverse(), ids);
        }

        [Theory]
        [InlineData(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, "")]
        [InlineData(ServerFixture.CrewLogin, ServerFixture.CrewPassword, "&assigned_to_id=17")]
        [InlineData(ServerFixture.CrewLogin, ServerFixture.CrewPassword, "&assigned_to_id=me")]
        public void IssuesInAnArea(string login, string password, string assignTo)
        {
            api.SetUser(login, password);
            var user = SeedUser(login);
            // Fields 33 and 34 carry latitude and longitude as text with a dot decimal, so they
            // are parsed with the invariant culture.
            double Field(JToken i, string id) => double.Parse((string)i["fields"][id], System.Globalization.CultureInfo.InvariantCulture);
            // The call passes spans of 0.02 and 0.04 degrees, and the expectation keeps issues
            // within 0.01 and 0.02 of the centre, so the spans are read as the rectangle's full
            // height and width.
            var expected = SeedIssues.Where(i => Math.Abs(Field(i, "33") - 54.73) <= 0.01 && Math.Abs(Field(i, "34") - 55.95) <= 0.02)
                .Where(i => assignTo == "" || (int?)i["assigned"] == (int)user["id"])
                .Select(i => (int)i["id"]).ToList();

            var result = api.Issue.GetListIssueByGeoPosition(54.73, 55.95, 0.02, 0.04, assignTo);

            Assert.Equal(HttpStatusCode.OK, result.StatusCod);
            Assert.NotEmpty(expected);
            Assert.Equal(expected, result.Items.Select(i => i.Id));
            Assert.Equal(new[] { (int)user["role"] }, result.UserRoles);
        }

        [Fact]
        public void IssueByIdCarriesTheEditorsFields()
        {
            api.SetUser(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
            var seed = SeedIssues.First(i => ((string)i["subject"]).StartsWith("респ Башкортостан, "));

            var result = api.Issue.GetIssueById((int)seed["id"]);

            Assert.Equal(HttpStatusCode.OK, result.StatusCod);
            Assert.Equal(((string)seed["subject"]).Replace("респ Башкортостан, ", ""), result.IssueAttachments.Subject);
            foreach (var id in new[] { 21, 25, 26, 30, 41, 50 })
                Assert.Equal((string)seed["fields"][id.ToString()], (string)result.IssueAttachments.CustomFields.Single(f => f.Id == id).Value);
            Assert.Empty(result.IssueAttachments.Attachments);
            // An unknown id comes back as InternalServerError here, unlike the NotFound that the
            // update call reports.
            Assert.Equal(HttpStatusCode.InternalServerError, api.Issue.GetIssueById(99999).StatusCod);
        }

        [Fact]
        public async Task AddressLookupGivesTheNearestAddresses()
        {
            var address = server.Seed["addresses"].First();
            // The point is offset slightly from a seeded address, so the lookup must pick the
            // nearest one rather than match exactly; a point far from every seeded address yields
            // an empty list.
            var lat = (double)address["lat"] + 0.0001;
            var lon = (double)address["lon"] - 0.0001;

            var result = await Geocoder.GetAdressByCoordinate(lat, lon);

            Assert.Equal((string)address["value"], result.Adresses.First().Value);
            Assert.Equal((string)address["fias"], result.Adresses.First().Data.FiasId);
            Assert.Equal((string)address["street"], result.Adresses.First().Data.Street);
            Assert.Empty((await Geocoder.GetAdressByCoordinate(10, 10)).Adresses);
        }
    }
}
