/*
 * Drives the app's user, catalogue, book download, reading-data and notification code through
 * DatabaseTables against the server that the ServerTest base runs. Answer turns each
 * callback-style call into a (state, code) pair, so one assertion checks both the outcome and the
 * HTTP status. Pump waits on state that fills in the background. Most tests start from
 * RegisterAndLogIn, which logs in an adult and returns the address it used, so a test can register
 * its own children or reuse that address.
 */
using System;
using System.Linq;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.Tests.Helpers;
using Xunit;
using static Calrorio.DataConnection.Translations;

namespace Calrorio.Tests
{
    using BookReadingData = Calrorio.DataConnection.Model.BookReadingData; // with 004 referenced, a bare one is the reader's
    /// <summary>The app's account, catalogue and sync jobs through DatabaseTables against the server stand-in.</summary>
    public class ServerTests : ServerTest
    {
        [Fact]
        public void AdultRegistersAndLogsInOnlyWithItsPassword()
        {
            string email = RegisterAndLogIn("secret1");
            Assert.IsType<Adult>(Users.GetLoggedInUser());
            Assert.Equal("Pat", Users.GetLoggedInUser().name);
            // Registering the same address again is refused with Error and 409, the HTTP conflict
            // status, even with another name and password.
            Assert.Equal((RegisteredState.Error, 409L), Answer<RegisteredState>(cb => Users.RegisterAdult(new Adult { type = "Adult", username = email, name = "Sam" }, "other1", cb)));

            // A wrong password is refused with 401 and also ends the earlier session, so the state
            // falls back to LoginNeeded with no user.
            Assert.Equal((LoginState.Error, 401L), Answer<LoginState>(cb => Users.Login(cb, email, "wrong")));
            Assert.Equal(LoginState.LoginNeeded, Users.GetLoginState());
            Assert.Null(Users.GetLoggedInUser());
        }

        [Fact]
        public void StoredLoginRefreshesItsTokenAtTheNextStart()
        {
            // The teacher account already exists on the server, since it logs in without
            // registering; SaveToDisk writes the login so the next Start can load it.
            Assert.Equal(LoginState.LoggedIn, Answer<LoginState>(cb => Users.Login(cb, "teacher@school.example", "Teach123")).state);
            // Both tokens are kept so the test can show that the next start swapped them for new
            // ones.
            string access = EndpointProvider.AccountEndpoint.GetToken(), refresh = EndpointProvider.AccountEndpoint.GetRefreshToken();
            DatabaseTables.SaveToDisk();

            // With a stored login, Start sends a token refresh straight away, so InnerState is
            // TokenUpdateSent before anything is pumped.
            Start();
            Assert.Equal(UsertableInnerState.TokenUpdateSent, Users.InnerState);
            LoginState? state = null;
            // IsLoggedIn answers through its callback only once the refresh has settled, so the
            // test pumps until state is set.
            Users.IsLoggedIn(s => state = s);
            Pump(() => state != null);
            Assert.Equal(LoginState.LoggedIn, state);
            Assert.IsType<Teacher>(Users.GetLoggedInUser());
            Assert.NotEqual(access, EndpointProvider.AccountEndpoint.GetToken());
            Assert.NotEqual(refresh, EndpointProvider.AccountEndpoint.GetRefreshToken());
        }

        [Fact]
        public void ChildIsAddedEditedAndDeleted()
        {
            RegisterAndLogIn();
            var child = new Child { type = "Child", username = NewName(), name = "Kim", birthyear = 2017 };
            Assert.Equal(RegisteredState.Registered, Answer<RegisteredState>(cb => Users.RegisterChild(child, "kidpass", cb)).state);
            // Registering the same child object a second time is refused with 409, so exactly one
            // child exists for Single below.
            Assert.Equal((RegisteredState.Error, 409L), Answer<RegisteredState>(cb => Users.RegisterChild(child, "kidpass", cb)));
            var added = Users.GetMyChildren().Single();

            added.name = "Kimi";
            // The forced RefreshTable downloads the children again, so the name check reads the
            // server's copy and not the local edit.
            Assert.Equal(SavedState.Saved, Answer<SavedState>(cb => Users.SaveChild(added, null, cb)).state);
            Assert.Equal(TableState.Downloaded, Answer<TableState>(cb => Users.RefreshTable(s => cb(s, null), true)).state);
            Assert.Equal("Kimi", Users.GetMyChildren().Single().name);

            // The child is gone locally right after the delete, and the forced refresh shows the
            // server does not bring it back.
            Assert.Equal(DeleteState.Deleted, Answer<DeleteState>(cb => Users.DeleteChild(added.id, cb)).state);
            Assert.Empty(Users.GetMyChildren());
            Answer<TableState>(cb => Users.RefreshTable(s => cb(s, null), true));
            Assert.Empty(Users.GetMyChildren());
        }

        [Fact]
        public void AccessCodeLogsInTheClassChild()
        {
            // An unknown access code is refused with 401, while a known class code logs in a child
            // who is also the active user.
            Assert.Equal((LoginState.Error, 401L), Answer<LoginState>(cb => Users.LoginWithAccessToken(cb, "NO-SUCH-CODE")));
            Assert.Equal(LoginState.LoggedIn, Answer<LoginState>(cb => Users.LoginWithAccessToken(cb, "CLASS-MIA")).state);
            Assert.IsType<Child>(Users.GetLoggedInUser());
            Assert.Equal("Mia", Users.GetActiveUser().name);
        }

        [Fact]
        public void PasswordRecoveryKnowsOnlyRegisteredAddresses()
        {
            string email = RegisterAndLogIn();
            // A registered address gets RecoverySent with no status code; an unknown one gets
            // Error with 405.
            Assert.Equal((RecoveryState.RecoverySent, null), Answer<RecoveryState>(cb => Users.PasswordRecovery(cb, email)));
            Assert.Equal((RecoveryState.Error, 405L), Answer<RecoveryState>(cb => Users.PasswordRecovery(cb, "nobody@home.example")));
        }

        [Fact]
        public void CatalogueAndPopularIdsArriveInTheTables()
        {
            // The catalogue arrives after start without any call from the test, so it pumps until
            // both popular ids and terms are present.
            Pump(() => DatabaseTables.popularBooksTable.GetItems().Length > 0 && DatabaseTables.termTable.GetAll().Length > 0);
            var books = DatabaseTables.bookTable.GetAll();
            Assert.Contains(books, b => b.isFree);
            Assert.Contains(books, b => !b.isFree);
            // Every term id of every book must resolve in termTable, and every popular id must
            // resolve in bookTable.
            Assert.All(books.SelectMany(b => b.terms), id => Assert.NotNull(DatabaseTables.termTable.GetById(id)));
            Assert.All(DatabaseTables.popularBooksTable.GetItems(), id => Assert.NotNull(DatabaseTables.bookTable.GetById(id)));
        }

        [Fact]
        public void BookDownloadIsTheBookFolderPackedAsBkr()
        {
            // Remove clears any earlier result so each call downloads again; on failure GetResult
            // calls the error callback, which must carry Unauthorized, and bytes stays null.
            byte[] Download()
            {
                BkrEndpoint.Remove("b1");
                BkrEndpoint.StartDownloadBkr("b1");
                Pump(() => !BkrEndpoint.IsDownloading("b1"));
                byte[] bytes = null;
                BkrEndpoint.GetResult("b1", d => bytes = d.data, (m, c) => Assert.Equal(ErrorCode.Unauthorized, c));
                return bytes;
            }
            // Logged out, the download fails; after the class code login the same call returns
            // data.
            Assert.Null(Download());
            Answer<LoginState>(cb => Users.LoginWithAccessToken(cb, "CLASS-MIA"));
            using var unpacked = new System.IO.MemoryStream();
            // The downloaded bytes are gzip; once unpacked, the stream is searched for the name
            // book.xml.
            new System.IO.Compression.GZipStream(new System.IO.MemoryStream(Download()), System.IO.Compression.CompressionMode.Decompress).CopyTo(unpacked);
            Assert.True(unpacked.ToArray().AsSpan().IndexOf(System.Text.Encoding.Unicode.GetBytes("book.xml")) >= 0); // names are UTF-16 among binary files
        }

        [Fact]
        public void ReadingSessionReturnsInTheChildsStatistics()
        {
            RegisterAndLogIn();
            Answer<RegisteredState>(cb => Users.RegisterChild(new Child { type = "Child", username = NewName(), name = "Rae" }, "kidpass", cb));
            string childId = Users.GetMyChildren().Single().id;
            // One session of 1300 for the child is sent; the server folds it into the child's
            // statistics, which reach the children table later, so the test pumps until
            // totalReadTime is positive.
            DatabaseTables.bookReadingDataTable.SendData(new BookReadingData { userId = childId, bookId = "b1", startedAt = DateTime.Now, duration = 1300, pagesVisited = new[] { 1, 2, 3, 4 }, lastPageVisited = 4 });

            Pump(() => Users.GetMyChildren().Single().statistics?.totalReadTime > 0);
            var stats = Users.GetMyChildren().Single().statistics;
            Assert.Equal(1300, stats.totalReadTime);
            Assert.Equal(1300, stats.todayReadTime);
            Assert.Equal(1, stats.currentStreak);
            Assert.Equal(10, stats.totalTokenCount);
        }

        [Fact]
        public void NotificationMarkedReadStaysReadAfterARefresh()
        {
            RegisterAndLogIn();
            string me = Users.GetLoggedInUser().id;
            var notifications = DatabaseTables.notificationTable;
            // Forces a download of the notification table and returns the state its callback
            // reports.
            TableState Refresh() => Answer<TableState>(cb => notifications.RefreshTable(s => cb(s, null), true)).state;
            notifications.SendNotification(new Notification { userId = me, message = "Time to read" });
            // Refreshes until the notification just sent shows up as the single one for this user.
            Pump(() => Refresh() == TableState.Downloaded && notifications.GetUserNotifications(me, Lang.en).Length == 1);

            string id = notifications.GetUserNotifications(me, Lang.en).Single().id;
            // Read hides the notification from GetUserNotifications at once, and the pump then
            // waits until SelectItems finds no row with that id either.
            notifications.Read(id);
            Assert.Empty(notifications.GetUserNotifications(me, Lang.en));
            Pump(() => notifications.SelectItems(n => n.id == id, null).Length == 0);
            TableState? overlapping = null;
            notifications.RefreshTable(s => overlapping = s, true); // every caller of an overlapping refresh is told
            // This refresh overlaps the one started just above, and both callbacks must report
            // Downloaded; afterwards the row is back, marked read, and still not listed.
            Assert.Equal(TableState.Downloaded, Refresh());
            Assert.Equal(TableState.Downloaded, overlapping);
            Assert.True(notifications.SelectItems(n => n.id == id, null).Single().read);
            Assert.Empty(notifications.GetUserNotifications(me, Lang.en));
        }
    }
}
