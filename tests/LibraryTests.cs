/*
 * Tests the library screens end to end against the local test server. Each test first calls Open,
 * which logs in either as a child with an access token or as a teacher with e-mail and password,
 * waits for the catalogue to reach the tables, builds the app with the extra test screens and
 * waits for the first screen. The test then opens screens through PresenterNavigator and checks
 * the presenter data, the local tables and the book user data the server holds. Dispose clears the
 * extra screens before the base disposal restarts all static state, so the next test builds a
 * fresh app.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.Presenter.CustomScripts;
using Calrorio.Start;
using Calrorio.Tests.Helpers;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Calrorio.Tests.Helpers.Library;

namespace Calrorio.Tests
{
    /// <summary>J17–J22 and J26: the library's screens loaded through the navigator, with the server stand-in.</summary>
    public class LibraryTests : ServerTest
    {
        /// <summary>
        /// The login answer is not checked here. The first Pump waits until book b4 and the promo
        /// config value are present, so screens built afterwards see a filled catalogue. The second
        /// waits until FirstScreen reports it is loaded.
        /// </summary>
        void Open(bool child)
        {
            if (child) Answer<LoginState>(cb => Users.LoginWithAccessToken(cb, "CLASS-MIA"));
            else Answer<LoginState>(cb => Users.Login(cb, "teacher@school.example", "Teach123"));
            Pump(() => DatabaseTables.bookTable.GetById("b4") != null && DatabaseTables.configDataTable.GetString("promo") != null);
            // MoreScreens is set before BuildApp so that the build can take in the extra screens;
            // Dispose sets it back to null.
            Scenes.MoreScreens = Screens;
            Scenes.BuildApp();
            Pump(() => PresenterNavigator.GetPresenterScreen("FirstScreen")?.IsLoaded == true);
        }

        /// <summary>
        /// Clears MoreScreens first, then lets ServerTest.Dispose restart the static state and
        /// restore CALRORIO_API_BASE.
        /// </summary>
        public override void Dispose() { Scenes.MoreScreens = null; base.Dispose(); }

        /// <summary>
        /// Reads a child's book user data straight from the server instead of the app's tables. It
        /// takes the current access token from AccountHandler's non-public static AccessToken
        /// property by reflection and sends it as a Bearer header. It blocks on Result and returns
        /// result.list from the JSON reply; a reply without a result object throws.
        /// </summary>
        static JArray ServerBookUserData(string childId)
        {
            var token = (string)typeof(APIRequestHandler).Assembly.GetType("Calrorio.DataConnection.API.AccountHandler")
                .GetProperty("AccessToken", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return (JArray)JObject.Parse(http.GetStringAsync(Server.BaseUrl + "api/mobile/child/" + childId + "/bookUserData").Result)["result"]["list"];
        }

        /// <summary>
        /// Single throws when no shelf, or more than one, carries the title, so a duplicated or
        /// absent shelf fails the test here.
        /// </summary>
        static IUIModel ShelfTitled(string query, string title) => Data(query).GetItems().Single(s => s.GetPropertyValue<string>("title") == title);

        [Fact]
        public void HomeShelvesListTheShelfBooksPopularBooksAndTheTopicOfInterest()
        {
            Open(child: true);
            DatabaseTables.bookTable.GetById("b4").terms = null; // a book the server sends without terms
            PresenterNavigator._OpenScreen("Library");
            Assert.Equal(new[] { "How Bees Build", "The Fox and the Moon" }, Titles(ShelfTitled("HomeScreenShelves", "New this month")));
            var shelves = Data("HomeScreenShelves").GetItems();
            // Maps the popular ids to titles in table order. The shelves must contain one whose
            // titles match this sequence exactly, and NotEmpty stops two empty sequences from
            // passing.
            var popular = DatabaseTables.popularBooksTable.GetItems().Select(id => DatabaseTables.bookTable.GetById(id).title).ToArray();
            Assert.NotEmpty(popular);
            Assert.Contains(shelves, s => Titles(s).SequenceEqual(popular));
            Assert.DoesNotContain(shelves, s => s.GetPropertyValue<string>("title") == "Free to read");
        }

        [Fact]
        public void BookDetailsShowTheBookAndTogglingFavouriteReachesTheTableTheServerAndTheShelf()
        {
            Open(child: true);
            DatabaseTables.bookTable.GetById("b1").terms = null;
            // The book id b3 reaches the screen only through the navigator parameters built by
            // Params.
            PresenterNavigator._OpenScreen("BookDetails", Params("BookDetails", "bookId", "b3"));
            var screen = PresenterNavigator.GetPresenterScreen("BookDetails").transform;
            Assert.Equal("The Fox and the Moon", screen.Find("BookDetails").GetComponent<Text>().text);
            var details = Data("BookDetails");
            Assert.Equal("Cleo Park", details.GetPropertyValue<string>("author"));
            // The expected Color32 is converted to Color so the comparison uses the same float
            // channels as the presenter value.
            Assert.Equal((Color)new Color32(214, 194, 255, 255), details.GetPropertyValue<Color>("levelColor"));
            Assert.NotEmpty(Titles(Data("SimilarBooksShelf")));
            Assert.DoesNotContain("The Fox and the Moon", Titles(Data("SimilarBooksShelf")));

            var idSource = Show(screen, "BookDetails", "id");
            idSource.screen = screen.GetComponent<PresenterScreen>();
            // A BookDetails component on a new object lets the test call the read-later and
            // favourite toggles directly, with the id presenter as their source.
            var buttons = new GameObject("favourite").AddComponent<Calrorio.DataConnection.Presenter.CustomScripts.BookDetails>();
            buttons.SwapReadLater(idSource);
            // Waits until the read-later record for b3 and user 2 has an id before the favourite
            // toggle runs against it.
            Pump(() => DatabaseTables.bookUserDataTable.SelectItem<int>(d => d.bookId == "b3" && d.userId == "2")?.id != null);
            buttons.SwapFavourite(idSource); // the pending change merges with the stored record
            Assert.True(DatabaseTables.bookUserDataTable.SelectItem<int>(d => d.bookId == "b3" && d.userId == "2").favourite);
            // Polls the server over HTTP until its copy of the record shows b3 as favourite, so
            // the change must have travelled from the table to the server.
            Pump(() => ServerBookUserData("2").Any(d => (string)d["bookId"] == "b3" && (bool?)d["favourite"] == true));
            PresenterNavigator._OpenScreen("Library");
            // Back on Library, the favourite book must appear on at least one of the
            // BSScreenShelves shelves.
            Assert.Contains("The Fox and the Moon", Data("BSScreenShelves").GetItems().SelectMany(Titles));
        }

        [Fact]
        public void RecommendListsTheClassChildAndSendsTheBookToHer()
        {
            Open(child: false);
            PresenterNavigator._OpenScreen("Recommend", Params("Recommend", "bookId", "b2"));
            // The teacher's Recommend list holds exactly one child, named Mia.
            Assert.Equal("Mia", Data("Recommend").GetItems().Single().GetPropertyValue<string>("name"));

            // The form is built by hand. Its Text holding b2 supplies RecommendReq's bookId
            // through a TextController, and a ToggleGroupController supplies userIdSelections from
            // the toggles beneath it.
            var form = Scenes.Object("form", PresenterNavigator.GetPresenterScreen("Recommend").transform);
            form.AddComponent<Text>().text = "b2";
            form.AddComponent<TextController>().param = new PresenterParamProperty { queryMethodName = "RecommendReq", paramName = "bookId" };
            form.AddComponent<ToggleGroupController>().param = new PresenterParamProperty { queryMethodName = "RecommendReq", paramName = "userIdSelections" };
            var toggle = Scenes.Object("Mia", form.transform);
            toggle.AddComponent<Toggle>().isOn = true;
            var id = toggle.AddComponent<ToggleIdPresenter>();
            // The toggle's id is read from row 0 of the Recommend list at depth 1, the row checked
            // above as Mia's.
            id.idSource = new PresenterPropertyProperty { queryMethodName = "Recommend", fieldName = "id", listDepth = 1 };
            id.listIndexes = new List<int> { 0 };
            var submit = form.AddComponent<ProcessSubmit>();
            submit.requestQuery = new PresenterQueryProperty { method = "RecommendReq" };
            // ProcessSubmit gathers its request parameters from the controllers on the form
            // object.
            submit.paramSources.Add(form);
            toggle.SetActive(true);
            form.SetActive(true);
            submit.OnSubmit();
            // Success is judged on the server: child 2's record for b2 must have parentRecommended
            // set.
            Pump(() => ServerBookUserData("2").Any(d => (string)d["bookId"] == "b2" && (bool?)d["parentRecommended"] == true));
        }

        [Fact]
        public void SearchByTextAndByTopicReturnsTheMatchingBooksOnly()
        {
            Open(child: false);
            DatabaseTables.bookTable.GetById("b4").terms = null;
            PresenterNavigator._OpenScreen("Library");
            // A text search for owl must switch to the search screen and return exactly one title.
            SearchText.text = "owl";
            SearchSubmit.Submit();
            Assert.True(Active("SearchScreen"));
            Assert.Equal(new[] { "The Owl Who Stayed Up" }, Titles(Data("ShelfSearch")));

            // With the text cleared, the topic t-space alone selects the books. The titles are
            // sorted before comparing, so their order does not matter.
            SearchText.text = "";
            Calrorio.App.UI.Search.searchTopic = "t-space";
            SearchSubmit.Submit();
            Assert.Equal(new[] { "Ten Small Stars", "The Fox and the Moon" }, Titles(Data("ShelfSearch")).OrderBy(t => t));
        }

        /// <summary>
        /// Runs once as the teacher and once as the child. The popup must be active only for the
        /// child, and only then is its text checked.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PromoIsShownOnlyWhenItsConditionHolds(bool child)
        {
            Open(child);
            PresenterNavigator._OpenScreen("Library");
            // CheckPromo is called directly with the Library screen rather than left to the
            // screen's own flow.
            Promo.CheckPromo(PresenterNavigator.GetPresenterScreen("Library"));
            Assert.Equal(child, Active("LibraryPopupPromo"));
            if (child) Assert.Equal("Reading week", PresenterNavigator.GetPresenterScreen("LibraryPopupPromo").GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void BookRewardsListTheBadgeAndSimilarBooks()
        {
            Open(child: true);
            PresenterNavigator._OpenScreen("BookRewards", Params("BookRewards", "bookId", "b1"));
            var rewards = Data("BookRewards");
            Assert.Equal("Animal friend", rewards.GetPropertyValue<string>("badgeTitle"));
            // The single item of BookRewards holds the similar books.
            var similar = Titles(rewards.GetItems().Single());
            Assert.NotEmpty(similar);
            Assert.DoesNotContain("The Owl Who Stayed Up", similar);

            // The reward strip, 1000 wide in a 300 wide view, centres its middle slot.
            var screen = PresenterNavigator.GetPresenterScreen("BookRewards").transform;
            var strip = Scenes.Object("RewardStrip", screen);
            ((RectTransform)strip.transform).sizeDelta = new Vector2(300, 100);
            var scroll = strip.AddComponent<ScrollRect>();
            scroll.content = (RectTransform)Scenes.Object("Content", strip.transform).transform;
            scroll.content.sizeDelta = new Vector2(1000, 100);
            var positioner = strip.AddComponent<Calrorio.App.UI.BookRewardContentPositioner>();
            (positioner.scrollRect, positioner.horizontalLayout) = (scroll, scroll.content.gameObject.AddComponent<HorizontalLayoutGroup>());
            positioner.contentSizeFitter = scroll.content.gameObject.AddComponent<ContentSizeFitter>();
            positioner.bookTotalCountPresenter = Show(screen, "BookRewards", "bookTotalCount");
            strip.SetActive(true);
            // Content 1000 wide in a 300-wide view scrolls over 700 units. At position 0.5 the
            // offset is 350, so the view's centre sits at 350 + 150 = 500, the middle of the
            // content. The position is read right after activation and compared to three decimal
            // places.
            Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 3);
        }

        [Fact]
        public void NewAssignmentOpensThePopupOnce()
        {
            Open(child: true);
            // Waits for an assign notification for user 2 before opening Library, so the popup has
            // an assignment to show.
            Pump(() => DatabaseTables.notificationTable.SelectItems(n => n.userId == "2" && n.type == "assign", null).Any());
            PresenterNavigator._OpenScreen("Library");
            Assert.True(Active("NewBookAssignment"));
            Assert.Equal("Ten Small Stars", Titles(Data("NewBookAssignments")).Single());
            // Leaving Library and coming back must not raise the popup again for the same
            // assignment.
            PresenterNavigator._OpenScreen("BookDetails", Params("BookDetails", "bookId", "b2"));
            PresenterNavigator._OpenScreen("Library");
            Assert.False(Active("NewBookAssignment"));
        }
    }
}
