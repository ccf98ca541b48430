using System;
using System.Linq;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Calrorio.Tests.Helpers;
using Xunit;
using static Calrorio.DataConnection.Translations;

namespace Calrorio.Tests
{
    /// <summary>The client's account, catalogue and sync calls against the server stand-in.</summary>
    public class ServerTests : ServerTest
    {
        static IAccountEndpoint Accounts => EndpointProvider.AccountEndpoint;

        [Fact]
        public void RegisteredAdultGetsMeAndLogsInOnlyWithItsPassword()
        {
            var (adult, email) = RegisterAdult("secret1");
            Assert.IsType<Adult>(adult);
            Assert.Equal("Pat", Account(Accounts.GetMe).user.name);
            Assert.Equal(ErrorCode.ConflictError, Fails(fail => Accounts.RegisterAdult((u, c) => { }, fail, new Adult { type = "Adult", username = email, name = "Sam" }, "other1")));

            Accounts.SetTokens(null, null);
            Assert.Equal(ErrorCode.Unauthorized, Fails(fail => Accounts.GetMe((u, c) => { }, fail)));
            Assert.Equal(ErrorCode.Unauthorized, Fails(fail => Accounts.Login((u, c) => { }, fail, email, "wrong")));
            Assert.Equal(adult.id, Account((ok, fail) => Accounts.Login(ok, fail, email, "secret1")).user.id);
            Assert.NotNull(Accounts.GetToken());
        }

        [Fact]
        public void RefreshTokenIssuesANewPairOnce()
        {
            Account((ok, fail) => Accounts.Login(ok, fail, "teacher@school.example", "teach123"));
            string oldAccess = Accounts.GetToken(), oldRefresh = Accounts.GetRefreshToken();
            Accounts.SetTokens(null, oldRefresh);
            Do(Accounts.RefreshToken);
            Assert.NotEqual(oldAccess, Accounts.GetToken());
            Assert.IsType<Teacher>(Account(Accounts.GetMe).user);

            Accounts.SetTokens(null, oldRefresh);
            Assert.Equal(ErrorCode.Unauthorized, Fails(fail => Accounts.RefreshToken(() => { }, fail)));
        }

        [Fact]
        public void ChildIsAddedEditedAndDeleted()
        {
            RegisterAdult();
            string name = "kid" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var child = Get<Child>((ok, fail) => Accounts.ReigsterChild(ok, fail, new Child { type = "Child", username = name, name = "Kim", birthyear = 2017 }, "kidpass"));
            Assert.Equal(ErrorCode.ConflictError, Fails(fail => Accounts.ReigsterChild(c => { }, fail, new Child { username = name, name = "Kay" }, "x1")));

            child.name = "Kimi";
            Assert.Equal("Kimi", Get<Child>((ok, fail) => Accounts.SaveMyChild(ok, fail, child, null)).name);
            Assert.Equal("Kimi", Account(Accounts.GetMe).children.Single().name);

            Do((ok, fail) => Accounts.DeleteChild(ok, fail, child.id));
            Assert.Empty(Account(Accounts.GetMe).children);
        }

        [Fact]
        public void AccessCodeLogsInTheClassChild()
        {
            var child = Account((ok, fail) => Accounts.LoginWithAccessCode(ok, fail, "CLASS-MIA")).user;
            Assert.IsType<Child>(child);
            Assert.Equal("Mia", child.name);
            Assert.Equal(child.id, Account(Accounts.GetMe).user.id);
            Assert.Equal(ErrorCode.Unauthorized, Fails(fail => Accounts.LoginWithAccessCode((u, c) => { }, fail, "NO-SUCH-CODE")));
        }

        [Fact]
        public void PasswordRecoveryKnowsOnlyRegisteredAddresses()
        {
            var (_, email) = RegisterAdult();
            Do((ok, fail) => Accounts.PasswordRecovery(ok, fail, email));
            Assert.Equal(405, (int)Fails(fail => Accounts.PasswordRecovery(() => { }, fail, "nobody@home.example")));
        }

        [Fact]
        public void CatalogueAndPopularIdsArrive()
        {
            var books = Get<Book[]>((ok, fail) => EndpointProvider.BooksEndpoint.GetItems((list, lang) => ok(list), fail, Lang.en));
            Assert.Contains(books, b => b.isFree);
            Assert.Contains(books, b => !b.isFree);
            var terms = Get<Term[]>((ok, fail) => EndpointProvider.TermEndpoint.GetItems((list, lang) => ok(list), fail, Lang.en));
            Assert.All(books.SelectMany(b => b.terms), id => Assert.Contains(terms, t => t.id == id));
            var popular = Get<string[]>((ok, fail) => EndpointProvider.PopularBooksEndpoint.GetItems((list, lang) => ok(list), fail, Lang.en));
            Assert.NotEmpty(popular);
            Assert.All(popular, id => Assert.Contains(books, b => b.id == id));
            Get<DateTime>(EndpointProvider.BooksEndpoint.GetLatestUpdate);
        }

        [Fact]
        public void BookDownloadIsTheBookFolderPackedAsBkr()
        {
            byte[] Download()
            {
                BkrEndpoint.Remove("b1");
                BkrEndpoint.StartDownloadBkr("b1");
                Pump(() => !BkrEndpoint.IsDownloading("b1"));
                byte[] bytes = null;
                BkrEndpoint.GetResult("b1", d => bytes = d.data, (m, c) => Assert.Equal(ErrorCode.Unauthorized, c));
                return bytes;
            }
            Assert.Null(Download());
            Account((ok, fail) => Accounts.LoginWithAccessCode(ok, fail, "CLASS-MIA"));
            using var unpacked = new System.IO.MemoryStream();
            new System.IO.Compression.GZipStream(new System.IO.MemoryStream(Download()), System.IO.Compression.CompressionMode.Decompress).CopyTo(unpacked);
            Assert.Contains("book.xml", System.Text.Encoding.Unicode.GetString(unpacked.ToArray()));
        }

        [Fact]
        public void ReadingSessionReturnsInTheChildsStatistics()
        {
            RegisterAdult();
            var child = Get<Child>((ok, fail) => Accounts.ReigsterChild(ok, fail, new Child { username = "r" + Guid.NewGuid().ToString("N"), name = "Rae" }, "kidpass"));
            var session = new BookReadingData { bookId = "b1", startedAt = DateTime.Now, duration = 1300, pagesVisited = new[] { 1, 2, 3, 4 }, lastPageVisited = 4 };
            Do((ok, fail) => EndpointProvider.ReadBookEndpoint.SendData(ok, fail, new[] { session }, child.id));

            var stats = Account(Accounts.GetMe).children.Single().statistics;
            Assert.Equal(1300, stats.totalReadTime);
            Assert.Equal(1300, stats.todayReadTime);
            Assert.Equal(1, stats.currentStreak);
            Assert.Equal(10, stats.totalTokenCount);
        }

        [Fact]
        public void NotificationMarkedReadStaysRead()
        {
            var (adult, _) = RegisterAdult();
            Do((ok, fail) => EndpointProvider.NotificationEndpoint.SendData(ok, fail, new Notification { userId = adult.id, message = "Time to read" }));
            Notification[] Mine() => Get<Notification[]>((ok, fail) => EndpointProvider.NotificationEndpoint.GetItems((list, lang, user) => ok(list), fail, Lang.en));

            var sent = Mine().Single();
            Assert.False(sent.read);
            Do((ok, fail) => EndpointProvider.NotificationEndpoint.ReadNotifications(ok, fail, new[] { sent.id }, adult.id));
            Assert.True(Mine().Single().read);
        }
    }
}
