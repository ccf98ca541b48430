/*
 * Checks what the dashboard's queries give for a parent and child made on the test server.
 * ParentWithChild registers the adult and one child, sends reading sessions, waits until all are
 * sent and refreshes the users. OpenDashboard then builds the app scene with an extra Dashboard
 * screen from BuildDashboard and opens it through the navigator. BuildDashboard binds one
 * StringPresenter to each query name and adds a Settings object with four toggles; Field and Items
 * read query results back through PresenterSourceManager. The childId and settings fields carry
 * state from these helpers to the assertions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Calrorio.App.UI;
using Calrorio.DataConnection;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;
using Calrorio.Start;
using Calrorio.Tests.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStub;
using Xunit;
using static Calrorio.DataConnection.Translations;

namespace Calrorio.Tests
{
    using BookReadingData = Calrorio.DataConnection.Model.BookReadingData;
    using PresenterNotification = Calrorio.DataConnection.Presenter.Notification;

    /// <summary>J41–J46: the dashboard screen's queries, a parent with a child, against the server stand-in.</summary>
    public class DashboardTests : ServerTest
    {
        /// <summary>
        /// Each name becomes a child object of the screen and the query of a StringPresenter, and
        /// Field and Items look results up under the same names.
        /// </summary>
        static readonly string[] queries = { "DashboardActiveStatistics", "DashboardBadges", "NotificationsOwn", "NotificationsChild", "Faq", "DashboardChildren", "DashboardAccount", "DashboardProfileDetails", "ActiveUser" };
        /// <summary>
        /// Set by BuildDashboard, and set again whenever OpenDashboard rebuilds the scene, as after
        /// the restart in the settings test.
        /// </summary>
        Settings settings;
        /// <summary>
        /// Set by ParentWithChild; tests that use it call that helper first.
        /// </summary>
        string childId;

        /// <summary>Screen "Dashboard" as the scene holds it: a presenter per query, and the settings with their toggles.</summary>
        void BuildDashboard(Transform canvas)
        {
            var screen = Scenes.Object("Dashboard", canvas).AddComponent<PresenterScreen>();
            screen.presenterTabs = new List<PresenterTab>();
            foreach (var query in queries)
            {
                var presenter = Scenes.Object(query, screen.transform);
                presenter.SetActive(true);
                presenter.AddComponent<Text>();
                // Only the id field is bound on each presenter; the tests read the query's other
                // fields directly through Field.
                presenter.AddComponent<StringPresenter>().stringSource = new PresenterPropertyProperty { queryMethodName = query, fieldName = "id" };
            }
            var settingsObject = Scenes.Object("Settings", screen.transform);
            settings = settingsObject.AddComponent<Settings>();
            settings.UISoundsToogle = Toggle(settingsObject.transform);
            settings.AutoNarrationToogle = Toggle(settingsObject.transform);
            settings.TextHighlightToogle = Toggle(settingsObject.transform);
            settings.PageTurnToggle = Toggle(settingsObject.transform);
            // The object is turned on only after its four toggles are assigned, so Settings
            // becomes active with all of them in place.
            settingsObject.SetActive(true);
        }

        static CalrorioToggle Toggle(Transform parent)
        {
            var go = Scenes.Object("Toggle", parent);
            go.AddComponent<Button>();
            var toggle = go.AddComponent<CalrorioToggle>();
            // Lets a click turn the toggle off as well as on, which the settings test's clicks
            // rely on.
            toggle.mCanToggleOff = true;
            foreach (var root in new[] { "mRootNormal", "mRootActive" })
                typeof(CalrorioToggle).GetField(root, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(toggle, Scenes.Object(root, go.transform));
            go.SetActive(true);
            return toggle;
        }

        static void Click(GameObject go)
        {
            // A pointer click sent straight to the object's click handlers through ExecuteEvents,
            // with no raycast; it carries EventSystem.current.
            var click = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(go, click, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>Scene "app" with the dashboard screen; the dashboard opened through the navigator.</summary>
        void OpenDashboard()
        {
            Scenes.MoreScreens = BuildDashboard;
            // The builder is set only for this build and cleared in finally, so a failing build
            // cannot leave it for a later build, such as the restart in the settings test.
            try { Scenes.BuildApp(); } finally { Scenes.MoreScreens = null; }
            // Waits until the app has moved past FirstScreen before the dashboard is requested.
            Pump(() => PresenterNavigator.GetActivePresenterScreen() is PresenterScreen s && s.name != "FirstScreen");
            PresenterNavigator._OpenScreen("Dashboard");
            // The wait also needs IsLoaded, because the tests read query data right after; the two
            // extra frames follow it.
            Pump(() => PresenterNavigator.GetActivePresenterScreen()?.name == "Dashboard" && PresenterNavigator.GetActivePresenterScreen().IsLoaded);
            Host.RunFrames(2);
        }

        /// <summary>
        /// index lists the position at each nested list level; it is empty for a single result, as
        /// in Field&lt;string&gt;(q, "currentStreak").
        /// </summary>
        static T Field<T>(string query, string field, params int[] index) => PresenterSourceManager.GetSourceData<T>(query, index.ToList(), field);
        /// <summary>
        /// The whole list a list query gives, read at the top level with no index.
        /// </summary>
        static List<IUIModel> Items(string query) => PresenterSourceManager.GetSourceList(query, new List<int>());

        /// <summary>A fresh parent with its child Rae; reading sessions of the child sent, days back from today.</summary>
        void ParentWithChild(params (int daysAgo, string book, int[] pages)[] sessions)
        {
            RegisterAndLogIn();
            // The child is registered with birth year 2017, which the profile test below expects
            // to see as "2017".
            Answer<RegisteredState>(cb => Users.RegisterChild(new Child { type = "Child", username = NewName(), name = "Rae", birthyear = 2017 }, "kidpass", cb));
            childId = Users.GetMyChildren().Single().id;
            foreach (var (daysAgo, book, pages) in sessions) // back to back, while the earlier sends are still in flight
                DatabaseTables.bookReadingDataTable.SendData(new BookReadingData { userId = childId, bookId = book, startedAt = DateTime.Now.AddDays(-daysAgo), duration = 1300, pagesVisited = pages, lastPageVisited = pages.Last() });
            // Waits until no session is left unsent, so the refresh below sees all of them.
            Pump(() => DatabaseTables.bookReadingDataTable.GetNotSent().Length == 0);
            // A forced refresh of the users, whose result supplies the child's statistics checked
            // next.
            Answer<TableState>(cb => Users.RefreshTable(s => cb(s, null), true));
            Assert.Equal(1300 * sessions.Length, Users.GetMyChildren().Single().statistics?.totalReadTime ?? 0); // each session stored once
        }

        /// <summary>
        /// Two days ago and yesterday in b1, today in b2 with pages 0 to 14; three sessions of 1300
        /// each, 3900 in all.
        /// </summary>
        static readonly (int, string, int[])[] threeDays = { (2, "b1", new[] { 0, 1 }), (1, "b1", new[] { 2 }), (0, "b2", Enumerable.Range(0, 15).ToArray()) };

        [Fact]
        public void StatisticsOfTheChildReflectTheSessionsSent()
        {
            ParentWithChild(threeDays);
            OpenDashboard();
            const string q = "DashboardActiveStatistics";
            // Three reading days in a row make a streak of 3; today's one session of 1300 seconds,
            // about 21.7 minutes, shows as 22, and the total of 3900 seconds, 65 minutes, shows as
            // 1 h 5 m.
            Assert.Equal("3 " + TranslationManager._GetTranslation("days_text"), Field<string>(q, "currentStreak"));
            Assert.True(Field<bool>(q, "twoDayStreak"));
            Assert.Equal("22 " + TranslationManager._GetTranslation("mins"), Field<string>(q, "todayReadTime"));
            Assert.Equal("1 h 5 m", Field<string>(q, "totalReadTime"));
            Assert.Equal("25", Field<string>(q, "totalTokenCount"));

            Users.SwitchUser(childId); // the child's own daily goal and streak
            // Reloading the active screen after the switch makes ActiveUser answer for the child.
            PresenterNavigator.GetActivePresenterScreen().Load(null, null);
            Assert.Equal(3, Field<int>("ActiveUser", "dayStreak"));
            Assert.Equal(1f, Field<float>("ActiveUser", "dailyGoalPercentage"));
            Assert.Equal(25, Field<int>("ActiveUser", "tokens"));
        }

        /// <summary>Queues a session of the child that is not sent yet, as while offline.</summary>
        void Unsent(DateTime startedAt, string book) =>
            DatabaseTables.bookReadingDataTable.SendData(new BookReadingData { userId = childId, bookId = book, startedAt = startedAt, duration = 1300, pagesVisited = new[] { 0 }, lastPageVisited = 0 }, false);

        [Fact]
        public void UnsentSessionsOfOneDayKeepTheStreakAndOnesOfABookNoLongerListedEarnNothing()
        {
            ParentWithChild();
            Process.Online(false);
            Unsent(DateTime.Now.AddDays(-1), "b1");
            Unsent(DateTime.Now, "b1");
            // A second unsent session on the same day must leave today's streak progress where the
            // first put it.
            float progress = DatabaseTables.statisticsProvider.TodayStreakProgress(childId);
            Unsent(DateTime.Now, "b1");
            Assert.Equal(progress, DatabaseTables.statisticsProvider.TodayStreakProgress(childId));

            // A session of the book "gone" adds no time: the total stays at the three b1 sessions,
            // 3 × 1300 = 3900.
            Unsent(DateTime.Now, "gone");
            Assert.Equal(3 * 1300, DatabaseTables.statisticsProvider.GetStatistics(childId).totalReadTime);
        }

        [Fact]
        public void ALaterDayAndWeekStartTheirTotalsFromZero()
        {
            ParentWithChild((0, "b2", Enumerable.Range(0, 15).ToArray()));
            Assert.True(Users.GetMyChildren().Single().statistics.thisWeekTokenCount > 0);
            Process.Online(false);
            // Moving the clock 14 days ahead puts the new session in a later day and week: today's
            // and this week's time are that one session of 1300, and both token counts are 0,
            // since the earlier reading is two weeks back.
            StatisticProvider.Now = DateTime.Now.AddDays(14);
            Unsent(StatisticProvider.Now, "b1");
            var statistic = DatabaseTables.statisticsProvider.GetStatistics(childId);
            Assert.Equal((1300f, 1300f), (statistic.todayReadTime, statistic.thisWeekReadTime));
            Assert.Equal((0, 0), (statistic.thisWeekTokenCount, statistic.lastWeekTokenCount));
        }

        [Fact]
        public void BadgesShowEarnedFirstAndTheStreakBadgeForTheStreakReached()
        {
            ParentWithChild(threeDays);
            OpenDashboard();
            var badges = Items("DashboardBadges").Cast<Calrorio.DataConnection.Presenter.Badge>().ToList();
            // The claimed bg2 comes before the unclaimed bg1, and totalBadges counts only the
            // claimed one; the streak badge reached after three days is bg3.
            Assert.Equal(new[] { ("bg2", true), ("bg1", false) }, badges.Select(b => (b.id, b.claimed)));
            Assert.Equal("1", Field<string>("DashboardActiveStatistics", "totalBadges"));
            Assert.Equal("bg3", DatabaseTables.statisticsProvider.GetStreakBadge(childId).id);
        }

        [Fact]
        public void NotificationsListNewestFirstAndMarkedReadStayRead()
        {
            ParentWithChild();
            string me = Users.GetLoggedInUser().id;
            foreach (var (user, message) in new[] { (me, "older"), (me, "newer"), (childId, "for Rae") })
            {
                DatabaseTables.notificationTable.SendNotification(new Calrorio.DataConnection.Model.Notification { userId = user, message = message });
                // Runs frames for 0.05 seconds between sends, so each notification gets its own
                // creation time and the newest-first order is defined.
                Host.RunUntil(() => false, 0.05); // distinct creation times
            }
            // The forced refresh is repeated on each pump pass until the downloaded table holds
            // both of the parent's notifications and the child's one.
            Pump(() => Answer<TableState>(cb => DatabaseTables.notificationTable.RefreshTable(s => cb(s, null), true)).state == TableState.Downloaded && DatabaseTables.notificationTable.GetUserNotifications(me, Lang.en).Length == 2 && DatabaseTables.notificationTable.GetUserNotifications(childId, Lang.en).Length == 1);
            OpenDashboard();
            // Placeholder entries are skipped, so only real messages are compared.
            string[] Messages(string q) => Items(q).Cast<PresenterNotification>().Where(n => !n.isPlaceholder).Select(n => n.message).ToArray();
            Assert.Equal(new[] { "newer", "older" }, Messages("NotificationsOwn"));
            Assert.Equal(new[] { "for Rae" }, Messages("NotificationsChild"));

            var dashboard = PresenterNavigator.GetActivePresenterScreen().gameObject.AddComponent<Calrorio.DataConnection.Presenter.CustomScripts.Dashboard>();
            var newest = PresenterNavigator.GetActivePresenterScreen().transform.Find("NotificationsOwn").GetComponent<StringPresenter>();
            // Index 0 at list depth 1 points the presenter at the newest entry, "newer", which is
            // then deleted.
            newest.listIndexes = new List<int> { 0 };
            newest.stringSource.listDepth = 1;
            dashboard.OnDeleteNotificationOwn(newest);
            // Waits until the screen has reloaded and no unread "newer" is left in the table.
            Pump(() => PresenterNavigator.GetActivePresenterScreen()?.IsLoaded == true && DatabaseTables.notificationTable.SelectItems(n => n.message == "newer" && !n.read, null).Length == 0);
            Assert.Equal(new[] { "older" }, Messages("NotificationsOwn"));
            // Once the server's copy comes back, "newer" must be marked read and still be absent
            // after a reload.
            DatabaseTables.notificationTable.RefreshTable(s => { }, true); // the server's list again, with its read flag
            Pump(() => DatabaseTables.notificationTable.SelectItems(n => n.message == "newer", null).SingleOrDefault()?.read == true);
            PresenterNavigator.GetActivePresenterScreen().Load(null, null);
            Assert.Equal(new[] { "older" }, Messages("NotificationsOwn"));

            // Rae opens the library twice today: the second visit brings the read-streak reminder, 20 minutes to go.
            Users.SwitchUser(childId);
            foreach (var screen in new[] { "Library", "Library", "Dashboard" }) PresenterNavigator._OpenScreen(screen);
            Pump(() => PresenterNavigator.GetActivePresenterScreen()?.name == "Dashboard" && PresenterNavigator.GetActivePresenterScreen().IsLoaded);
            // The translated reminder with its {min} placeholder set to 20.
            Assert.Contains(TranslationManager._GetTranslation("notification_read_streak").Replace("{min}", "20"), Messages("NotificationsOwn"));
        }

        [Fact]
        public void ReadWithNobodyLoggedInIsIgnored()
        {
            // With nobody logged in, Read must neither throw nor leave a notification listed for
            // user "2".
            DatabaseTables.notificationTable.Read("n1");
            Assert.Empty(DatabaseTables.notificationTable.GetUserNotifications("2", Lang.en));
        }

        [Fact]
        public void FaqGroupsQuestionsByCategory()
        {
            // The FAQ table fills over frames, so the dashboard is opened only once it has
            // entries.
            Pump(() => DatabaseTables.faqTable.GetAll().Length > 0);
            OpenDashboard();
            var categories = Items("Faq").Cast<FaqCategory>().ToList();
            // Account comes before Reading, and the Reading category holds a single question.
            Assert.Equal(new[] { "Account", "Reading" }, categories.Select(c => c.title));
            Assert.Equal("Can we read offline?", ((FaqItem)categories[1].items.Single()).question);
        }

        [Fact]
        public void ChildrenAccountAndProfileShowTheRegisteredData()
        {
            ParentWithChild();
            OpenDashboard();
            var child = (Profile)Items("DashboardChildren").Single();
            // The child's birth year comes back as text, and the only child is marked first.
            Assert.Equal(("Rae", childId, "2017", true), (child.name, child.id, child.birthYear, child.isFirst));
            Assert.Equal(("Pat", true), (Field<string>("DashboardAccount", "name"), Field<bool>("DashboardAccount", "adult")));
            Assert.Equal(Users.GetLoggedInUser().username, Field<string>("DashboardAccount", "username"));
            Assert.Equal(("Rae", true), (Field<string>("DashboardProfileDetails", "name"), Field<bool>("DashboardProfileDetails", "dashboardActive")));
        }

        [Fact]
        public void SettingsTogglesChangeTheSettingsAndSoundsSurviveSaveAndLoad()
        {
            OpenDashboard();
            // UI sounds start on; one click turns them off in both the settings database and Main.
            Assert.True(settings.UISoundsToogle.Value);
            Click(settings.UISoundsToogle.gameObject);
            Assert.False(DatabaseTables.settingsDatabase.UiSounds);
            Assert.False(Calrorio.App.Main.Instance.SoundsEnabled);
            Click(settings.AutoNarrationToogle.gameObject);
            // Turning narration off also turns text highlight and page turning off and makes the
            // highlight toggle non-interactive.
            Assert.Equal((false, false, false), (BookSettings.Narration, BookSettings.TextHighlight, BookSettings.TurnPage));
            Assert.False(settings.TextHighlightToogle.Interactable);

            // Saving to disk, clearing the host and starting again rebuilds everything from the
            // saved files, and the sound setting must come back off.
            DatabaseTables.SaveToDisk();
            Host.Clear();
            Start();
            Assert.False(DatabaseTables.settingsDatabase.UiSounds);
            OpenDashboard();
            Assert.Equal((false, false, false), (settings.UISoundsToogle.Value, settings.AutoNarrationToogle.Value, BookSettings.TurnPage));
            Click(settings.AutoNarrationToogle.gameObject); // narration back on brings back the stored choices
            // Text highlight and page turning return as they were stored, and resume reading is on
            // as well.
            Assert.Equal((true, true, true), (BookSettings.TextHighlight, BookSettings.TurnPage, BookSettings.ResumeReading));
        }
    }
}
