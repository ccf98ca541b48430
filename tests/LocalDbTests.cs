/*
 * Tests the local tables against a loopback HTTP server that answers by path with two books, one
 * popular id and one config row. Each start sets CALRORIO_API_BASE, restarts the static state and
 * initializes the tables as a new process would, so data saved to disk before a restart is what
 * the next start reads back. Dispose clears the base and goes back online before the base disposal
 * runs.
 */
using System;
using System.Linq;
using Calrorio.DataConnection.LocalDb;
using Calrorio.Tests.Helpers;
using Xunit;

namespace Calrorio.Tests
{
    public class LocalDbTests : EngineTest
    {
        /// <summary>
        /// b1 has a terms array and b2 has none, so both book shapes pass through parsing.
        /// </summary>
        const string Books = "[{\"id\":\"b1\",\"title\":\"Owl\",\"terms\":[\"t1\"]},{\"id\":\"b2\",\"title\":\"Fox\"}]";
        const string Config = "[{\"id\":\"c1\",\"key\":\"days_book_is_new\",\"value\":\"3\"}]";

        static (int, string) Catalogue(Loopback.Received r)
        {
            var path = r.Path.Replace("/api/mobile/", "");
            // The fixed latestUpdate date is the cached one; a later date from another server
            // makes a refresh download again.
            if (path.EndsWith("latestUpdate")) return (200, "{\"result\":\"2026-01-02T00:00:00\"}");
            if (path == "books/popular") return (200, "{\"result\":{\"popularBookIds\":[\"b2\"]}}");
            if (path == "books") return (200, "{\"result\":{\"list\":" + Books + "}}");
            if (path == "config") return (200, "{\"result\":{\"list\":" + Config + "}}");
            return (200, "{\"result\":{\"list\":[]}}");
        }

        static void Start(Loopback server)
        {
            // Without a server, server?.BaseUrl is null and the base becomes just api/.
            Environment.SetEnvironmentVariable("CALRORIO_API_BASE", server?.BaseUrl + "api/");
            Process.Restart();
            DatabaseTables.Initialize();
        }

        void CacheTheCatalogueOnDisk()
        {
            using var server = new Loopback(Catalogue);
            Start(server);
            // Waits for both the books and the popular ids before saving, so the disk copy holds
            // the whole catalogue.
            Pump(() => DatabaseTables.bookTable.GetAll().Length == 2 && DatabaseTables.popularBooksTable.GetItems().Length == 1);
            DatabaseTables.SaveToDisk();
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("CALRORIO_API_BASE", null);
            Process.Online(true);
            base.Dispose();
        }

        [Fact]
        public void TablesRefreshFromServerAndComeBackFromDiskOffline()
        {
            CacheTheCatalogueOnDisk();

            Process.Online(false);
            // Offline and with no server, the tables can only come from the disk copy written
            // earlier.
            Start(null);
            Assert.Equal(new[] { "Fox", "Owl" }, DatabaseTables.bookTable.GetAll().Select(b => b.title).OrderBy(t => t));
            Assert.Equal("b2", DatabaseTables.popularBooksTable.GetItems().Single());
            TableState? state = null;
            // The state is asserted without pumping, so an offline refresh must report
            // TableState.Local synchronously.
            DatabaseTables.bookTable.RefreshTable(s => state = s, true);
            Assert.Equal(TableState.Local, state);
        }

        [Fact]
        public void ADownloadThatFailedIsTriedAgainOnTheNextRefresh()
        {
            CacheTheCatalogueOnDisk();

            int downloads = 0;
            // The later date forces a books download. downloads counts every books request, and
            // only the first gets a 404.
            using var newer = new Loopback(r => r.Path.EndsWith("latestUpdate") ? (200, "{\"result\":\"2026-03-01T00:00:00\"}")
                : r.Path.EndsWith("/books") && downloads++ == 0 ? (404, "{}") : Catalogue(r));
            Start(newer);
            TableState? state = null;
            DatabaseTables.bookTable.RefreshTable(s => state = s, true);
            Pump(() => state != null);
            Assert.Equal(1, downloads);

            state = null;
            // A second refresh must request books again, so the failed download was not recorded
            // as done.
            DatabaseTables.bookTable.RefreshTable(s => state = s, true);
            Pump(() => state != null);
            Assert.Equal(2, downloads);
        }

        [Fact]
        public void ConfigFallsBackToDefaultsWhereTheServerHasNoRow()
        {
            using var server = new Loopback(Catalogue);
            Start(server);
            // The server sends only days_book_is_new. age_to_form_steps must come from defaults,
            // and an unknown key gives null for strings and an empty array for ints.
            Pump(() => DatabaseTables.configDataTable.GetAll().Length == 1);
            var config = DatabaseTables.configDataTable;
            Assert.Equal(3, config.GetInt("days_book_is_new"));
            Assert.Equal(new[] { 7, 10, 12 }, config.GetIntArray("age_to_form_steps"));
            Assert.Null(config.GetString("no_such_key"));
            Assert.Empty(config.GetIntArray("no_such_key"));
        }

        [Fact]
        public void AppSettingsSurviveSaveAndLoad()
        {
            Process.Online(false);
            Start(null);
            // Only TurnPage and WifiDownloadOnly change. AutoNarration is never set and must still
            // read true after the reload.
            DatabaseTables.settingsDatabase.TurnPage = false;
            DatabaseTables.settingsDatabase.WifiDownloadOnly = true;
            DatabaseTables.SaveToDisk();

            Start(null);
            Assert.False(DatabaseTables.settingsDatabase.TurnPage);
            Assert.True(DatabaseTables.settingsDatabase.WifiDownloadOnly);
            Assert.True(DatabaseTables.settingsDatabase.AutoNarration);
        }
    }
}
