// Stands in for the app's back-end servers: the mobile API (`api/mobile/…`), its OAuth token calls
// (`api/oauth/token`), the class API logs (`classapi/…`) and the flash cards' speech scoring (`speech/score`), on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calrorio.Server
{
    public sealed partial class StandInServer : IDisposable
    {
        /// <summary>Billing answers refused unless a test sets this; no setting, date or option grants.</summary>
        public static bool BillingGrants;

        /// <summary>Speech scoring answers refused (an error status, as the scoring service reports a key it refuses) unless a test sets this.</summary>
        public static bool SpeechScoringAccepts;

        /// <summary>The setting CALRORIO_SERVER_PORT, 5080 when unset.</summary>
        public static int PortSetting => int.TryParse(Environment.GetEnvironmentVariable("CALRORIO_SERVER_PORT"), out int p) ? p : 5080;
        public static string DefaultDataFolder => Path.Combine(AppContext.BaseDirectory, "ServerData");

        readonly WebApplication app;
        readonly Store store;
        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}/";

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
        static readonly JsonSerializer serializer = JsonSerializer.Create(settings);
        /// <summary>Fields a client may not set on its own account.</summary>
        static readonly string[] serverOwned = { "id", "type", "subscription", "statistics", "badges", "studentDatas", "trialStarted", "hasSchoolSubscription", "schoolSubscriptionExpirationTime" };

        /// <summary>Starts the stand-in on 127.0.0.1:port (0 picks a free port) with the data files of dataFolder.</summary>
        public static StandInServer Start(int port, string dataFolder) => new StandInServer(port, dataFolder);

        StandInServer(int port, string dataFolder)
        {
            store = new Store(dataFolder);
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            app = builder.Build();
            MapRoutes();
            MapScoring();
            app.Start();
            Port = new Uri(app.Urls.First()).Port;
        }

        /// <summary>Blocks until Ctrl+C or SIGTERM stops the server.</summary>
        public void WaitForShutdown() => app.WaitForShutdown();

        public void Dispose() => app.StopAsync().GetAwaiter().GetResult();

        record Call(HttpContext Ctx, Account Me, JObject Body, string Token)
        {
            public string Arg(string name) => (string)Ctx.Request.RouteValues[name];
            public string Str(string name) => (string)Body?[name] is string s && s.Trim() != "" ? s : null;
        }

        static IResult Json(object o, int status = 200) =>
            Results.Content(JsonConvert.SerializeObject(o, settings), "application/json", Encoding.UTF8, status);
        static IResult Ok(object result) => Json(new { result });
        static IResult List(IEnumerable<object> list) => Json(new { result = new { list } });
        static IResult Error(int status, string message) => Json(new { message }, status);

        /// <summary>Maps one route: the body is parsed (malformed → 400) and, when auth is asked, the bearer token must be known (→ 401).</summary>
        void Map(string method, string pattern, bool auth, Func<Call, IResult> handler)
        {
            app.MapMethods(pattern, new[] { method }, async (HttpContext ctx) =>
            {
                string text = (await new StreamReader(ctx.Request.Body).ReadToEndAsync()).Trim();
                JObject body = null;
                if (text != "" && text != "null")
                {
                    try { body = JObject.Parse(text); }
                    catch (JsonException) { return Error(400, "malformed body"); }
                }
                string header = ctx.Request.Headers.Authorization.ToString();
                string token = header.StartsWith("Bearer ") ? header.Substring(7) : ctx.Request.Headers["token"].ToString();
                lock (store.Lock)
                {
                    var me = store.ByAccessToken(token);
                    if (auth && me == null) return Error(401, "unknown or missing token");
                    return handler(new Call(ctx, me, body, token));
                }
            });
        }

        /// <summary>Wraps a child route: the caller must be the child or its parent.</summary>
        Func<Call, IResult> ForChild(Func<Call, Account, IResult> handler) => call =>
        {
            var child = store.Find(call.Arg("id"));
            if (child == null || !(child.user is Child) || (child != call.Me && child.parentId != call.Me.user.id))
                return Error(404, "no such child");
            return handler(call, child);
        };

        JObject UserJson(Account a, string accessToken = null)
        {
            if (a.user is Child child)
            {
                child.statistics = Statistics.For(store, child.id);
                child.badges = Statistics.Badges(store, child.id, child.statistics);
            }
            var json = JObject.FromObject(a.user, serializer);
            if (accessToken != null) json["accessToken"] = accessToken;
            return json;
        }

        IResult LoginAnswer(Account a)
        {
            var s = store.Issue(a.user.id);
            return Json(new { access_token = s.access, refresh_token = s.refresh, token_type = "Bearer", user = UserJson(a) });
        }

        /// <summary>Copies the client-settable fields of body onto the user; a taken user name answers taken (409, a child's save reads 422 as its name field), an empty name 422.</summary>
        IResult Apply(Account a, JObject body, int taken = 409)
        {
            if (body == null) return Error(400, "no body");
            string name = (string)body["username"];
            var other = store.FindByName(name);
            if (other != null && other != a) return Error(taken, "user name taken");
            if (body.ContainsKey("name") && string.IsNullOrWhiteSpace((string)body["name"])) return Error(422, "name is empty");
            var fields = (JObject)body.DeepClone();
            foreach (var key in serverOwned.Concat(new[] { "password", "oldPassword" })) fields.Remove(key);
            JsonConvert.PopulateObject(fields.ToString(), a.user, settings);
            if (body["password"] is JValue { Value: string password } && password != "") a.password = password;
            return null;
        }

        Account Create(Call call, Type type, string typeName, string parentId)
        {
            var fields = (JObject)call.Body.DeepClone();
            foreach (var key in serverOwned) fields.Remove(key);
            var user = (User)fields.ToObject(type);
            user.id = store.NextId();
            user.type = typeName;
            if (user is Teacher t) { t.trialStarted = false; t.hasSchoolSubscription = false; }
            var account = new Account { user = user, password = call.Str("password"), parentId = parentId };
            store.Accounts.Add(account);
            return account;
        }

        /// <summary>Null when the body names a user, password and name and the user name is free; else the error.</summary>
        IResult CheckNew(Call call)
        {
            if (call.Body == null) return Error(400, "no body");
            if (call.Str("username") == null || call.Str("password") == null || call.Str("name") == null) return Error(422, "username, password and name are required");
            return store.FindByName(call.Str("username")) != null ? Error(409, "user name taken") : null;
        }

        void MapRoutes()
        {
            // OAuth: login with user name (an adult's is its e-mail) and password; refresh with the refresh token.
            Map("POST", "/api/oauth/token", false, call =>
            {
                if (call.Str("username") == null || call.Str("password") == null) return Error(400, "username and password are required");
                var a = store.FindByName(call.Str("username"));
                return a == null || a.password != call.Str("password") ? Error(401, "wrong user name or password") : LoginAnswer(a);
            });
            Map("PUT", "/api/oauth/token", false, call =>
            {
                var s = store.Refresh(call.Str("refresh_token"));
                return s == null ? Error(401, "unknown refresh token") : Json(new { access_token = s.access, refresh_token = s.refresh, token_type = "Bearer", user = UserJson(store.Find(s.userId)) });
            });

            // The flash cards' speech scoring, refused unless a test set SpeechScoringAccepts: each word of the text is scored by the share of the recording's 16-bit samples that are not silence; none is NO_SPEECH.
            app.MapPost("/speech/score", async (HttpContext ctx) =>
            {
                if (!SpeechScoringAccepts) return Results.Json(new { status = "error", short_message = "error_key_invalid", detail_message = "the API key is refused" });
                var form = await ctx.Request.ReadFormAsync();
                using var audio = new MemoryStream();
                if (form.Files["user_audio_file"] is IFormFile file) await file.CopyToAsync(audio);
                var samples = audio.ToArray().Skip(44).Chunk(2).Where(b => b.Length == 2).Select(b => BitConverter.ToInt16(b)).ToArray();
                int score = samples.Length == 0 ? 0 : 100 * samples.Count(v => Math.Abs((int)v) > 300) / samples.Length;
                string text = form["text"].ToString();
                return Results.Json(new { status = "success", text_score = new { text, quality_score = score, fidelity_class = score == 0 ? "NO_SPEECH" : "CORRECT", word_score_list = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => new { word = w, quality_score = score }) } });
            });

            // Accounts.
            const string m = "/api/mobile/";
            Map("GET", m + "me", true, call => Ok(UserJson(call.Me, call.Token)));
            Map("GET", m + "children", true, call => List(store.ChildrenOf(call.Me.user.id).Select(c => UserJson(c)).ToList()));
            Map("POST", m + "accessCode", false, call =>
            {
                var a = store.Accounts.FirstOrDefault(x => x.accessCode != null && x.accessCode == call.Str("accessCode"));
                return a == null ? Error(401, "unknown access code") : Ok(UserJson(a, store.Issue(a.user.id).access));
            });
            Map("POST", m + "register", false, call =>
            {
                var type = call.Str("type")?.ToLower() ?? "adult";
                if (type == "child") return Error(422, "children are added by an adult");
                if (CheckNew(call) is IResult error) return error;
                var a = Create(call, Store.UserType(type), type == "teacher" ? "Teacher" : "Adult", null);
                return Ok(UserJson(a, store.Issue(a.user.id).access));
            });
            Map("POST", m + "children", true, call =>
            {
                if (call.Me.user is Child) return Error(403, "a child cannot add children");
                if (CheckNew(call) is IResult error) return error;
                var a = Create(call, typeof(Child), "Child", call.Me.user.id);
                ((Child)a.user).isFirstLogin = true;
                return Ok(UserJson(a));
            });
            Map("PUT", m + "me", true, call =>
            {
                if (call.Body?["password"] != null && call.Str("oldPassword") != call.Me.password) return Error(400, "old password is wrong");
                return Apply(call.Me, call.Body) ?? Ok(UserJson(call.Me));
            });
            Map("PUT", m + "child/{id}", true, ForChild((call, child) => Apply(child, call.Body, 422) ?? Ok(UserJson(child))));
            Map("DELETE", m + "child/{id}", true, ForChild((call, child) =>
            {
                if (child == call.Me) return Error(403, "a child cannot delete itself");
                store.Remove(child);
                return Ok(true);
            }));
            Map("POST", m + "passwordRecovery", false, call =>
            {
                var a = store.FindByName(call.Str("email"));
                if (a == null || a.user is Child) return Error(405, "no account with that address");
                int asked = store.Recoveries[a.user.username] = store.Recoveries.GetValueOrDefault(a.user.username) + 1;
                return asked > 3 ? Error(429, "too many requests") : Ok(true);
            });

            // Catalogue: each table and the date its data file was written.
            foreach (var name in Store.TableNames)
            {
                Map("GET", m + name, false, call => List(store.Tables[name]));
                Map("GET", m + name + "/latestUpdate", false, call => Ok(store.CatalogueDate.ToString("o")));
            }
            Map("GET", m + "books/popular", false, call => Ok(new { popularBookIds = store.Popular() }));
            Map("GET", m + "books/{id}/download", true, call =>
            {
                string folder = Path.Combine(store.BooksFolder, call.Arg("id"));
                if (!store.Books.Any(b => b.id == call.Arg("id")) || !Directory.Exists(folder)) return Error(404, "no such book");
                string file = Path.GetTempFileName();
                try
                {
                    TellarioCompresser.CompressDirectory(folder, file, null, null);
                    return Results.Bytes(File.ReadAllBytes(file), "application/octet-stream");
                }
                finally { File.Delete(file); }
            });

            // What a child does: book user data, reading sessions, game results.
            Map("GET", m + "child/{id}/bookUserData", true, ForChild((call, child) => List(store.BookUserData.Where(d => d.userId == child.user.id).ToList())));
            Map("POST", m + "child/{id}/bookUserData", true, ForChild((call, child) =>
            {
                var sent = call.Body?.ToObject<BookUserData>();
                if (sent?.bookId == null) return Error(422, "bookId is required");
                var old = store.BookUserData.FirstOrDefault(d => d.userId == child.user.id && d.bookId == sent.bookId);
                var saved = (old ?? new BookUserData { id = store.NextId() }).MergeValues(sent);
                saved.id = old?.id ?? saved.id;
                saved.userId = child.user.id;
                store.BookUserData.Remove(old);
                store.BookUserData.Add(saved);
                return Ok(saved);
            }));
            Map("POST", m + "child/{id}/readBook", true, ForChild((call, child) =>
            {
                if (!(call.Body?["results"] is JArray results)) return Error(422, "results are required");
                var sessions = results.ToObject<BookReadingData[]>();
                foreach (var r in sessions.OrderBy(r => r.startedAt))
                {
                    r.id = store.NextId(); r.userId = child.user.id;
                    // The child's data for the book follows its sessions: where it left off, the pages seen, the time spent.
                    var old = store.BookUserData.FirstOrDefault(d => d.userId == r.userId && d.bookId == r.bookId);
                    store.BookUserData.Remove(old);
                    store.BookUserData.Add((old ?? new BookUserData { id = store.NextId(), userId = r.userId, bookId = r.bookId }).MergeValues(new BookUserData
                    {
                        lastPageVisited = r.lastPageVisited,
                        pagesVisited = (old?.pagesVisited ?? new int[0]).Union(r.pagesVisited ?? new int[0]).OrderBy(p => p).ToArray(),
                        timeSpent = (old?.timeSpent ?? 0) + r.duration
                    }));
                }
                store.Readings.AddRange(sessions);
                return Ok(sessions.Length);
            }));
            Map("POST", m + "child/{id}/gamePlayResult", true, ForChild((call, child) =>
            {
                if (!(call.Body?["results"] is JArray results) || results.Any(r => r["gameTypeId"] == null)) return Error(422, "results with gameTypeId are required");
                foreach (JObject r in results) { r["id"] = store.NextId(); r["userId"] = child.user.id; store.GameResults.Add(r); }
                return Ok(results.Count);
            }));
            Map("GET", m + "child/{id}/gamePlayResults", true, ForChild((call, child) => List(store.GameResults.Where(g => (string)g["userId"] == child.user.id).ToList())));

            // Notifications: the caller's own and each child's; PUT marks read, POST adds.
            Func<Call, Account, IResult> notifications = (call, owner) => List(store.Notifications.Where(n => n.userId == owner.user.id).OrderByDescending(n => n.createdAt).ToList());
            Func<Call, Account, IResult> markRead = (call, owner) =>
            {
                var ids = call.Body?["notificationIds"]?.ToObject<string[]>();
                if (ids == null) return Error(422, "notificationIds are required");
                foreach (var n in store.Notifications.Where(n => n.userId == owner.user.id && ids.Contains(n.id))) n.read = true;
                return Ok(true);
            };
            Map("GET", m + "notifications", true, call => notifications(call, call.Me));
            Map("PUT", m + "notifications", true, call => markRead(call, call.Me));
            Map("GET", m + "child/{id}/notifications", true, ForChild(notifications));
            Map("PUT", m + "child/{id}/notifications", true, ForChild(markRead));
            Map("POST", m + "notifications", true, call =>
            {
                var n = call.Body?.ToObject<Notification>();
                if (n == null || string.IsNullOrWhiteSpace(n.message)) return Error(422, "message is required");
                var owner = store.Find(n.userId);
                n.userId = owner != null && (owner == call.Me || owner.parentId == call.Me.user.id) ? owner.user.id : call.Me.user.id;
                n.id = store.NextId();
                n.read = false;
                n.createdAt = DateTime.UtcNow;
                n.from ??= call.Me.user.name;
                store.Notifications.Add(n);
                return Ok(n);
            });

            // Billing: refused (402) unless a test set BillingGrants.
            Map("POST", m + "startTrial", true, call =>
            {
                if (!BillingGrants) return Error(402, "trial refused");
                if (call.Me.user is Teacher t) t.trialStarted = true;
                return Ok(call.Me.user.subscription = new Subscription { id = store.NextId(), expirationTime = DateTime.UtcNow.AddDays(14) });
            });
            var storeIds = new Dictionary<string, Func<SubscriptionPackage, string>> { ["ios"] = p => p.appStoreId, ["android"] = p => p.googlePlayId };
            foreach (var (shop, productId) in storeIds)
                Map("POST", m + "subscription/" + shop, true, call =>
                {
                    if (!BillingGrants) return Error(402, "receipt refused");
                    var package = store.Tables["subscriptionPackages"].Cast<SubscriptionPackage>()
                        .FirstOrDefault(p => productId(p) == call.Str("productId"));
                    if (package == null) return Error(422, "unknown product");
                    return Ok(call.Me.user.subscription = new Subscription { id = store.NextId(), subscriptionPackage = package, expirationTime = DateTime.UtcNow.AddMonths(1) });
                });

            // Class API logs (CustomAPI): stored as they arrive.
            Map("POST", "/classapi/{kind}/", false, call =>
            {
                string kind = call.Arg("kind");
                if (!new[] { "PurchaseLog", "LexileLog", "TeacherTrialLog" }.Contains(kind) || call.Body == null) return Error(404, "unknown log");
                if (!store.ClassLogs.TryGetValue(kind, out var log)) store.ClassLogs[kind] = log = new List<JObject>();
                log.Add(call.Body);
                return Ok(log.Count);
            });
        }
    }
}
