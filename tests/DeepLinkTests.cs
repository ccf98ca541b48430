/*
 * Tests deep links and the keyboard positioner. DeepLinkTests hands BuildScreens to
 * Scenes.MoreScreens, giving the app a loading screen with a DeepLinkLoader, a BookDetails screen
 * that shows the book id, and a Dashboard. A test activates links with DeepLinks.Activate, before
 * or after Scenes.Start, and uses Opened to wait for the navigator's active screen to change.
 * KeyboardPositionerTests builds a panel and one field by hand, selects the field and toggles
 * TouchScreenKeyboard.visible between single frames.
 */
using System.Collections.Generic;
using Calrorio.App.UI;
using Calrorio.DataConnection;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter;
using Calrorio.Start;
using Calrorio.Tests.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStub;
using Xunit;

namespace Calrorio.Tests
{
    /// <summary>J49 deep links: a book link opens its details, the subscription link the dashboard's tab.</summary>
    public class DeepLinkTests : ServerTest
    {
        Text bookId;
        /// <summary>
        /// Captured when the test object is built, so Dispose can undo the switch to Android in the
        /// subscription test.
        /// </summary>
        readonly RuntimePlatform platform = Application.platform;

        /// <summary>
        /// MoreScreens is set for each test of this class and cleared in Dispose, so other test
        /// classes get no extra screens.
        /// </summary>
        public DeepLinkTests() : base(startTables: false) { Scenes.MoreScreens = BuildScreens; }

        public override void Dispose()
        {
            base.Dispose();
            Scenes.MoreScreens = null;
            Application.platform = platform;
        }

        /// <summary>The loading screen with its DeepLinkLoader, the book details showing the book id, and the dashboard.</summary>
        void BuildScreens(Transform canvas)
        {
            PresenterScreen Screen(string name)
            {
                var screen = Scenes.Object(name, canvas).AddComponent<PresenterScreen>();
                // Every screen gets an empty tab list of its own.
                screen.presenterTabs = new List<PresenterTab>();
                return screen;
            }
            var loading = Screen("DeepLinkLoadingScreen");
            var loader = loading.gameObject.AddComponent<DeepLinkLoader>();
            // The loader starts its work only when the loading screen is about to be shown.
            loading.BeforeLoadScreen.AddListener(state => loader.OnScreenDisplayed());
            var id = new GameObject("Id");
            id.transform.SetParent(Screen("BookDetails").transform, false);
            bookId = id.AddComponent<Text>();
            // The presenter fills this Text from the id field of the BookDetails query, so
            // bookId.text shows which book the details screen opened.
            id.AddComponent<StringPresenter>().stringSource = new PresenterPropertyProperty { queryMethodName = "BookDetails", fieldName = "id" };
            Screen("Dashboard");
        }

        static PresenterScreen Opened(string name)
        {
            // Waits for the named screen to become active, then hands back the active screen for
            // the caller's checks.
            Pump(() => PresenterNavigator.GetActivePresenterScreen()?.name == name, 30);
            return PresenterNavigator.GetActivePresenterScreen();
        }

        [Fact]
        public void BookLinkOpensItsDetailsAndSubscriptionLinkTheDashboardTab()
        {
            Scenes.Start();
            Opened("AppIntroSlideshow");
            DeepLinks.Activate("bookrclass://book/b1");
            Opened("BookDetails");
            Assert.Equal("b1", bookId.text);

            // Only an adult or teacher on a phone gets the subscription tab.
            Assert.Equal((LoginState.LoggedIn, null), Answer<LoginState>(cb => Users.Login(cb, "teacher@school.example", "Teach123")));
            // A phone platform combined with the teacher login is what makes the subscription tab
            // available.
            Application.platform = RuntimePlatform.Android;
            DeepLinks.Activate("https://readerapp.example/app/subscription");
            // Tab index 3 is the one the subscription link is expected to select on the dashboard.
            Assert.Equal(3, Opened("Dashboard").GetActiveTab());
            // No callback threw during all the frames of this test.
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void LinkThatOpensTheAppGoesStraightToTheBookAndUnknownBooksAreIgnored()
        {
            // Here the link is activated before the app starts, so the first screen reached is
            // BookDetails, with no intro in between.
            DeepLinks.Activate("bookrclass://book/b1");
            Scenes.Start();
            Opened("BookDetails");
            Assert.Equal("b1", bookId.text);

            DeepLinks.Activate("bookrclass://book/no-such-book");
            // Sixty frames, two seconds of Time.time at the default step, give the loader time to
            // act on the unknown id. The details screen must still be the active one.
            Host.RunFrames(60);
            Assert.Equal("BookDetails", PresenterNavigator.GetActivePresenterScreen().name);
        }
    }

    /// <summary>The keyboard positioner lifts the panel so the selected field sits the padding below its top, and puts it back.</summary>
    public class KeyboardPositionerTests : EngineTest
    {
        /// <summary>
        /// The keyboard is hidden before the base cleanup, so the next test starts with it closed.
        /// </summary>
        public override void Dispose() { TouchScreenKeyboard.visible = false; base.Dispose(); }

        [Fact]
        public void PanelMovesByThePaddingWhileTheKeyboardShows()
        {
            var panel = new GameObject("Panel").AddComponent<RectTransform>();
            panel.sizeDelta = new Vector2(300, 400);
            panel.gameObject.AddComponent<KeyboardPositioner>();
            var field = new GameObject("Field").AddComponent<RectTransform>();
            field.SetParent(panel, false);
            field.sizeDelta = new Vector2(200, 40);
            // The field's centre sits 100 below the panel's centre. With a height of 40, its top
            // is at -80.
            field.localPosition = new Vector3(0, -100, 0);
            field.gameObject.AddComponent<KeyboardPositionerPadding>().PaddingTop = 30;
            // This first frame runs the components' start-up before anything is selected.
            Host.RunFrames(1);

            EventSystem.current.SetSelectedGameObject(field.gameObject);
            TouchScreenKeyboard.visible = true;
            Host.RunFrames(1);
            // Panel top 200, field top -80: lifted by 280 less the field's padding.
            Assert.Equal(250, panel.anchoredPosition.y, 3);

            TouchScreenKeyboard.visible = false;
            Host.RunFrames(1);
            // Once the keyboard hides, the panel returns to its original position.
            Assert.Equal(0, panel.anchoredPosition.y, 3);
        }
    }
}
