// Stands in for the app's back end: the state that server keeps (accounts, tokens, the catalogue tables,
// and what the app sends), seeded from the JSON files under stubs/Server/data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calrorio.DataConnection.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calrorio.Server
{
    /// <summary>A user with its password; a child also has its parent and, for a class, an access code.</summary>
    public sealed class Account
    {
        public User user;
        public string password;
        public string parentId;
        public string accessCode;
    }

    sealed class Session
    {
        public string access, refresh, userId;
    }

    sealed class Store
    {
        public readonly object Lock = new object();
        /// <summary>The catalogue tables by route name, typed as the model's own classes.</summary>
        public readonly Dictionary<string, object[]> Tables = new Dictionary<string, object[]>();
        public readonly DateTime CatalogueDate;
        public readonly string[] SeededPopular;
        public readonly string BooksFolder;
        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<Session> Sessions = new List<Session>();
        public readonly List<Notification> Notifications;
        public readonly List<BookReadingData> Readings = new List<BookReadingData>();
        public readonly List<JObject> GameResults = new List<JObject>();
        public readonly List<BookUserData> BookUserData = new List<BookUserData>();
        public readonly Dictionary<string, List<JObject>> ClassLogs = new Dictionary<string, List<JObject>>();
        public readonly Dictionary<string, int> Recoveries = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        int nextId = 100;

        static readonly Dictionary<string, Type> tableTypes = new Dictionary<string, Type>
        {
            ["books"] = typeof(Book[]), ["faq"] = typeof(Faq[]), ["badges"] = typeof(Badge[]), ["shelves"] = typeof(Shelf[]),
            ["subscriptionPackages"] = typeof(SubscriptionPackage[]), ["taxonomies"] = typeof(Taxonomy[]), ["terms"] = typeof(Term[]),
            ["tutorialSlides"] = typeof(TutorialSlide[]), ["config"] = typeof(ConfigData[]), ["uiTexts"] = typeof(UIText[]),
            ["avatars"] = typeof(Avatar[]),
        };
        public static IEnumerable<string> TableNames => tableTypes.Keys;

        public Store(string dataFolder)
        {
            string cataloguePath = Path.Combine(dataFolder, "catalogue.json");
            var catalogue = JObject.Parse(File.ReadAllText(cataloguePath));
            CatalogueDate = File.GetLastWriteTimeUtc(cataloguePath);
            foreach (var (name, type) in tableTypes)
                Tables[name] = ((Array)(catalogue[name] ?? new JArray()).ToObject(type)).Cast<object>().ToArray();
            SeededPopular = catalogue["popular"]?.ToObject<string[]>() ?? new string[0];
            BooksFolder = Path.Combine(dataFolder, "books");

            var accounts = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "accounts.json")));
            foreach (JObject a in accounts["accounts"])
            {
                var user = (JObject)a["user"];
                Accounts.Add(new Account
                {
                    user = (User)user.ToObject(UserType((string)user["type"])),
                    password = (string)a["password"],
                    parentId = (string)a["parentId"],
                    accessCode = (string)a["accessCode"]
                });
            }
            Notifications = accounts["notifications"].ToObject<List<Notification>>();
        }

        public static Type UserType(string type) => type?.ToLower() switch
        {
            "child" => typeof(Child),
            "teacher" => typeof(Teacher),
            _ => typeof(Adult)
        };

        public string NextId() => (nextId++).ToString();
        public Book[] Books => Tables["books"].Cast<Book>().ToArray();
        public Account Find(string id) => Accounts.FirstOrDefault(a => a.user.id == id);
        public Account FindByName(string name) =>
            name == null ? null : Accounts.FirstOrDefault(a => string.Equals(a.user.username, name, StringComparison.OrdinalIgnoreCase));
        public IEnumerable<Account> ChildrenOf(string parentId) => Accounts.Where(a => a.parentId == parentId);

        public Session Issue(string userId)
        {
            var s = new Session { access = Guid.NewGuid().ToString("N"), refresh = Guid.NewGuid().ToString("N"), userId = userId };
            Sessions.Add(s);
            return s;
        }

        /// <summary>A refresh token is spent once: the old pair is dropped and a new one issued.</summary>
        public Session Refresh(string refreshToken)
        {
            var old = Sessions.FirstOrDefault(s => refreshToken != null && s.refresh == refreshToken);
            if (old == null || Find(old.userId) == null) return null;
            Sessions.Remove(old);
            return Issue(old.userId);
        }

        public Account ByAccessToken(string token) =>
            Find(Sessions.FirstOrDefault(s => token != null && s.access == token)?.userId);

        public void Remove(Account account)
        {
            string id = account.user.id;
            Accounts.Remove(account);
            Sessions.RemoveAll(s => s.userId == id);
            Readings.RemoveAll(r => r.userId == id);
            BookUserData.RemoveAll(d => d.userId == id);
            GameResults.RemoveAll(g => (string)g["userId"] == id);
            Notifications.RemoveAll(n => n.userId == id);
        }

        /// <summary>Books by how often they were read here; the seeded list breaks ties and fills in.</summary>
        public string[] Popular()
        {
            var counts = Readings.GroupBy(r => r.bookId).ToDictionary(g => g.Key, g => g.Count());
            return Books.Select(b => b.id)
                .Where(id => counts.ContainsKey(id) || SeededPopular.Contains(id))
                .OrderByDescending(id => counts.GetValueOrDefault(id))
                .ThenBy(id => Array.IndexOf(SeededPopular, id) is int i && i >= 0 ? i : int.MaxValue)
                .ToArray();
        }

        public string Config(string key) => Tables["config"].Cast<ConfigData>().FirstOrDefault(c => c.key == key)?.value;
    }
}
