// Stands in for the app's servers: the inspections tracker API, the checkups API, the address
// suggestion service and the attachment downloads. Routes by path only (the client always sends the
// same Host header); the data is loaded from seed.json at start and kept in memory.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MapCheck.Server
{
    public class MapCheckServer
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the server with a fresh copy of the seed (seed.json beside the assembly).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            var app = builder.Build();
            var db = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true, IncludeFields = true });
            new MapCheckServer(db).Map(app);
            return app;
        }

        private const string Host = "https://inspections.example";
        private readonly Seed db;
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1);
        private readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, Attachment> attached = new Dictionary<string, Attachment>();
        private readonly List<Checkup> checkups = new List<Checkup>();

        private MapCheckServer(Seed db)
        {
            this.db = db;
        }

        private void Map(WebApplication app)
        {
            // One request at a time; every path but the geocoder's and the downloads needs a seed user.
            app.Use(async (ctx, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    if (ctx.Request.Path.StartsWithSegments("/suggestions") || ctx.Request.Path.StartsWithSegments("/attachments") || Caller(ctx.Request) != null)
                        await next();
                    else
                        ctx.Response.StatusCode = 401;
                }
                finally
                {
                    gate.Release();
                }
            });

            app.MapGet("/api_checkups/user_current_data.json", (HttpRequest r) =>
            {
                var u = Caller(r);
                return new { user = new { id = u.Id, firstname = u.FirstName, lastname = u.LastName, email = u.Email }, role = u.Role.ToString() };
            });

            app.MapGet("/projects.json", (int limit, int offset) => new
            {
                projects = db.Projects.Skip(offset).Take(limit).Select(p => new
                {
                    id = p.Id, name = p.Name, custom_fields = Fields(p.Fields), parent = p.Parent == null ? null : new { id = p.Parent.Value }
                }),
                total_count = db.Projects.Count
            });

            app.MapGet("/api_checkups_issues", (HttpRequest r) =>
            {
                var q = r.Query;
                var u = Caller(r);
                var list = db.Issues.AsEnumerable();
                // "*", and the "0" of the full download, mean every status.
                var status = q["status_id"].ToString();
                if (status != "" && status != "*" && status != "0")
                    list = list.Where(i => i.Status.ToString() == status);
                if (q["issue_id"].Count > 0)
                    list = list.Where(i => i.Id.ToString() == q["issue_id"]);
                if (q["subject"].Count > 0)
                    list = list.Where(i => i.Subject.Contains(q["subject"].ToString().TrimStart('~'), StringComparison.OrdinalIgnoreCase));
                if (q["project_id"].Count > 0)
                    list = list.Where(i => i.Project.ToString() == q["project_id"]);
                if (q["to_remove_today"] == "true")
                    list = list.Where(i => i.Remove);
                if (q["assigned_to_id"].Count > 0)
                    list = list.Where(i => i.Assigned == Assignee(q["assigned_to_id"], u));
                var all = (q["sort"].ToString().EndsWith(":desc") ? list.OrderByDescending(i => i.Id) : list.OrderBy(i => i.Id)).ToList();
                // The client sends the page size as "offset" and counts pages from 1.
                var size = int.TryParse(q["offset"], out var s) ? s : 25;
                var number = int.TryParse(q["page_number"], out var n) ? n : 1;
                return new
                {
                    issues = all.Skip((number - 1) * size).Take(size).Select(Json),
                    pagination = new { issues_count = all.Count, pages_count = (all.Count + size - 1) / size, page_number = number }
                };
            });

            // The issues inside the box around the point; the deltas are the box's full span.
            app.MapGet("/coordinate_issues", (HttpRequest r) =>
            {
                var q = r.Query;
                var u = Caller(r);
                var list = db.Issues.Where(i => Math.Abs(Number(i.Fields.GetValueOrDefault(33)) - Number(q["latitude"])) <= Number(q["latitudeDelta"]) / 2
                    && Math.Abs(Number(i.Fields.GetValueOrDefault(34)) - Number(q["longitude"])) <= Number(q["longitudeDelta"]) / 2);
                if (q["assigned_to_id"].Count > 0)
                    list = list.Where(i => i.Assigned == Assignee(q["assigned_to_id"], u));
                var items = list.Select(i => new { id = i.Id, subject = i.Subject, latitude = i.Fields[33], longitude = i.Fields[34], custom_fields = Fields(i.Fields) });
                return new { issues = items, user_role_id = new[] { u.Role } };
            });

            app.MapGet("/issues/{id:int}.json", (int id) =>
            {
                var i = db.Issues.FirstOrDefault(x => x.Id == id);
                return i == null ? Results.NotFound() : Results.Json(new { issue = Json(i) });
            });

            app.MapPost("/issues.json", async (HttpRequest r) =>
            {
                var b = (await JsonNode.ParseAsync(r.Body))?["issue"];
                var project = (int?)b?["project_id"] ?? 0;
                if (db.Projects.All(p => p.Id != project))
                    return Results.Json(new { errors = new[] { "Project is invalid" } }, statusCode: 422);
                var i = new Issue
                {
                    Id = db.Issues.Max(x => x.Id) + 1, Project = project,
                    Status = (int?)b["status_id"] ?? 1, Subject = (string)b["subject"] ?? "", Due = (string)b["due_date"]
                };
                // The outer custom fields win over their copy under issue.issue.
                Apply(i, b["custom_fields"] ?? b["issue"]?["custom_fields"], b["uploads"]);
                db.Issues.Add(i);
                return Results.Json(new { issue = Json(i) }, statusCode: 201);
            });

            app.MapPut("/issues/{id:int}.json", async (int id, HttpRequest r) =>
            {
                var i = db.Issues.FirstOrDefault(x => x.Id == id);
                if (i == null)
                    return Results.NotFound();
                var b = (await JsonNode.ParseAsync(r.Body))?["issue"];
                var status = (int?)b?["status_id"] ?? 0;
                i.Status = status > 0 ? status : (int?)b?["status"]?["id"] ?? i.Status;
                i.Subject = (string)b?["subject"] ?? i.Subject;
                i.Due = (string)b?["due_date"] ?? i.Due;
                Apply(i, b?["custom_fields"], b?["uploads"]);
                return Results.Ok();
            });

            app.MapPost("/uploads.json", async (HttpRequest r) =>
            {
                var bytes = new MemoryStream();
                await r.Body.CopyToAsync(bytes);
                if (bytes.Length == 0)
                    return Results.Json(new { errors = new[] { "File is empty" } }, statusCode: 422);
                var token = Guid.NewGuid().ToString("N");
                uploads[token] = bytes.ToArray();
                return Results.Json(new { upload = new { token } }, statusCode: 201);
            });

            app.MapGet("/attachments/download/{id:int}/{name}", (int id) => Download(id));
            app.MapGet("/attachments/thumbnail/{id:int}", (int id) => Download(id));

            // Cleanups and obstacle reports; a repeat of the same issue, event and time is refused.
            app.MapPost("/api_checkups/checkups.json", async (HttpRequest r) =>
            {
                var b = await JsonNode.ParseAsync(r.Body);
                var i = db.Issues.FirstOrDefault(x => x.Id.ToString() == b?["issue_id"]?.ToString());
                if (i == null)
                    return Results.Json(new { status = "error", error = "issue_not_found" }, statusCode: 404);
                var c = b["checkup"];
                var created = (string)c?["created_in_mobile"];
                var eventType = (string)c?["event_type"];
                if (checkups.Any(x => x.Issue == i && x.Event == eventType && x.Created == created))
                    return Results.Json(new { status = "error", error = "checkup_already_created" });
                var time = DateTime.TryParseExact(created, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? t : DateTime.UtcNow;
                i.LastCheckup = time.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                checkups.Add(new Checkup
                {
                    Issue = i, Event = eventType, Created = created, Latitude = (string)c?["latitude"], Longitude = (string)c?["longitude"],
                    Before = Attach(b["photo_before"]),
                    After = Attach(b["photo_after"]) ?? (b["barrier_attachments"] as JsonArray)?.Select(Attach).LastOrDefault(a => a != null)
                });
                return Results.Json(new { status = "ok" });
            });

            app.MapGet("/api_checkups/last_checkup/{id:int}", (int id) =>
            {
                var c = checkups.LastOrDefault(x => x.Issue.Id == id);
                if (c == null)
                    return Results.Json(new { status = "error", error = "checkup_not_found" }, statusCode: 404);
                return Results.Json(new
                {
                    status = "ok",
                    last_checkup = new
                    {
                        issue_id = id, latitude = c.Latitude, longitude = c.Longitude, created_date = c.Issue.LastCheckup,
                        url_image_before = Url(c.Before), url_image_after = Url(c.After)
                    }
                });
            });

            // The addresses within a kilometre of the point, nearest first.
            app.MapGet("/suggestions/api/4_1/rs/geolocate/address", (double lat, double lon) => new
            {
                suggestions = db.Addresses
                    .Select(a => (a, d: Math.Sqrt(Math.Pow((a.Lat - lat) * 111320, 2) + Math.Pow((a.Lon - lon) * 111320 * Math.Cos(lat * Math.PI / 180), 2))))
                    .Where(x => x.d <= 1000).OrderBy(x => x.d).Take(5).Select(x => new
                    {
                        value = x.a.Value,
                        data = new
                        {
                            city = x.a.City, settlement = x.a.Settlement, street = x.a.Street, area = x.a.Area, fias_id = x.a.Fias,
                            geo_lat = x.a.Lat.ToString(CultureInfo.InvariantCulture), geo_lon = x.a.Lon.ToString(CultureInfo.InvariantCulture)
                        }
                    })
            });
        }

        private User Caller(HttpRequest r)
        {
            var header = r.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic "))
                return null;
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':', 2);
            return db.Users.FirstOrDefault(u => u.Login == pair[0] && pair.Length == 2 && u.Password == pair[1]);
        }

        private static int? Assignee(string value, User caller)
        {
            return value == "me" ? caller.Id : int.Parse(value);
        }

        private static double Number(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN;
        }

        private IResult Download(int id)
        {
            var a = attached.Values.FirstOrDefault(x => x.Id == id);
            return a == null ? Results.NotFound() : Results.Bytes(a.Bytes);
        }

        private static string Url(Attachment a)
        {
            return a == null ? null : $"{Host}/attachments/download/{a.Id}/{Uri.EscapeDataString(a.Name)}";
        }

        private static object Fields(Dictionary<int, string> fields)
        {
            return fields.Select(f => new { id = f.Key, value = f.Value });
        }

        // Only the fields the app reads; the lists carry the attachments too, which the app ignores there.
        private object Json(Issue i)
        {
            return new
            {
                id = i.Id,
                project = new { name = db.Projects.First(p => p.Id == i.Project).Name },
                status_id = i.Status,
                status = new { id = i.Status, name = db.Statuses.GetValueOrDefault(i.Status) },
                assigned_to = i.Assigned == null ? null : new { id = i.Assigned },
                subject = i.Subject,
                due_date = i.Due,
                custom_fields = Fields(i.Fields),
                to_remove_today = i.Remove,
                last_checkup_time = i.LastCheckup,
                attachments = i.Files.Select(a => new { filesize = a.Bytes.Length, content_url = Url(a), thumbnail_url = $"{Host}/attachments/thumbnail/{a.Id}" })
            };
        }

        /// <summary>
        /// Sets custom field values by id (as strings) and turns upload tokens into attachments.
        /// </summary>
        private void Apply(Issue i, JsonNode fields, JsonNode files)
        {
            foreach (var f in (fields as JsonArray) ?? new JsonArray())
                i.Fields[(int)f["id"]] = f["value"]?.ToString() ?? "";
            foreach (var a in ((files as JsonArray) ?? new JsonArray()).Select(Attach))
                if (a != null && !i.Files.Contains(a))
                    i.Files.Add(a);
        }

        /// <summary>
        /// The attachment made from an upload token; the same token always gives the same one.
        /// </summary>
        private Attachment Attach(JsonNode upload)
        {
            var token = (string)upload?["token"];
            if (token == null || !uploads.ContainsKey(token))
                return null;
            if (!attached.TryGetValue(token, out var a))
                attached[token] = a = new Attachment { Id = attached.Count + 1, Name = (string)upload["filename"] ?? token, Bytes = uploads[token] };
            return a;
        }

        // The fields below are filled from seed.json.
#pragma warning disable CS0649
        private class Seed
        {
            public List<User> Users;
            public Dictionary<int, string> Statuses;
            public List<Project> Projects;
            public List<Issue> Issues;
            public List<Address> Addresses;
        }

        private class User
        {
            public int Id, Role;
            public string Login, Password, FirstName, LastName, Email;
        }

        private class Project
        {
            public int Id;
            public int? Parent;
            public string Name;
            public Dictionary<int, string> Fields = new Dictionary<int, string>();
        }

        private class Issue
        {
            public int Id, Project, Status;
            public int? Assigned;
            public string Subject, Due, LastCheckup;
            public bool Remove;
            public Dictionary<int, string> Fields = new Dictionary<int, string>();
            public List<Attachment> Files = new List<Attachment>();
        }

        private class Attachment
        {
            public int Id;
            public string Name;
            public byte[] Bytes;
        }

        private class Checkup
        {
            public Issue Issue;
            public string Event, Created, Latitude, Longitude;
            public Attachment Before, After;
        }

        private class Address
        {
            public string Value, City, Settlement, Street, Area, Fias;
            public double Lat, Lon;
        }
    }
}
