/*
 * Builds the subscription screens in code, starts the app with them, and checks package listing,
 * buying, restoring and starting a trial. The constructor points the class API at the same server,
 * resets the store, sets one store price, and hands BuildScreens to Scenes.MoreScreens before
 * Start. It then waits until the IAP manager, reached by reflection, has its controller set, so
 * every test begins with the store ready. Dispose undoes these static changes so later tests start
 * from the defaults.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Calrorio.DataConnection;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.DataConnection.Presenter;
using Calrorio.DataConnection.Presenter.CustomScripts;
using Calrorio.Server;
using Calrorio.Start;
using Calrorio.Tests.Helpers;
using UnityEngine;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using Xunit;

namespace Calrorio.Tests
{
    /// <summary>
    /// J48 subscriptions, in scene "app" as the start builds it, with a subscription screen holding
    /// one package card per package (IAPHandler), the restore button (RestoreHandler), the trial
    /// button (ProcessSubmit of StartTrialReq) and the result modals (SubscriptionModal).
    /// </summary>
    public class SubscriptionTests : ServerTest
    {
        /// <summary>
        /// Set by BuildScreens during the start; the tests read them to see which modal opened and
        /// what its body says.
        /// </summary>
        PresenterScreen screen, error, done;
        Text errorBody;
        RestoreHandler restore;
        ProcessSubmit trial;

        public SubscriptionTests() : base(startTables: false)
        {
            Environment.SetEnvironmentVariable("CALRORIO_CLASSAPI_BASE", Server.BaseUrl + "classapi/");
            Process.Restart();
            UnityStub.Store.Reset();
            // Card prices come from the store, not the server: 7.49 here appears on the card as
            // "7.49 USD".
            UnityStub.Store.Prices["family_month"] = 7.49m;
            Scenes.MoreScreens = BuildScreens;
            Scenes.Start();
            Pump(() => PresenterNavigator.GetActivePresenterScreen() is PresenterScreen s && s.name != "FirstScreen", 30);
            var managerType = typeof(IAPHandler).Assembly.GetType("Calrorio.DataConnection.LocalDb.IAPManager");
            var controller = managerType.GetField("controller", BindingFlags.NonPublic | BindingFlags.Instance);
            // The wait ends only when the static Instance exists and its non-public controller
            // field holds a value.
            Pump(() => managerType.GetField("Instance").GetValue(null) is object manager && controller.GetValue(manager) != null);
        }

        public override void Dispose()
        {
            // The base is disposed first, then each static setting made for these tests is put
            // back.
            base.Dispose();
            Scenes.MoreScreens = null;
            UnityStub.Store.Reset();
            StandInServer.BillingGrants = false;
            Environment.SetEnvironmentVariable("CALRORIO_CLASSAPI_BASE", null);
        }

        /// <summary>
        /// Every card part and the list itself read from the SubscriptionPackages query, each by
        /// one field name at list depth 1.
        /// </summary>
        static PresenterPropertyProperty Package(string field) => new PresenterPropertyProperty { queryMethodName = "SubscriptionPackages", fieldName = field, listDepth = 1 };

        static T Part<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            // A string presenter part gets a Text on its object, which is where TextOf later reads
            // the shown value.
            if (typeof(T) == typeof(StringPresenter)) go.AddComponent<Text>();
            return go.AddComponent<T>();
        }

        PresenterScreen Screen(Transform canvas, string name, PresenterScreen.Type type)
        {
            // Each screen gets an empty tab list, so it carries no tabs of its own.
            var s = Scenes.Object(name, canvas).AddComponent<PresenterScreen>();
            s.type = type;
            s.presenterTabs = new List<PresenterTab>();
            return s;
        }

        void BuildScreens(Transform canvas)
        {
            screen = Screen(canvas, "Subscription", PresenterScreen.Type.Screen);
            Screen(canvas, "SubscriptionLoading", PresenterScreen.Type.Modal);
            error = Screen(canvas, "SubscriptionError", PresenterScreen.Type.Modal);
            errorBody = Part<Text>(error.transform, "body");
            // The error modal writes its message into errorBody, which the tests compare against
            // expected texts.
            error.gameObject.AddComponent<SubscriptionModal>().bodyText = errorBody;
            done = Screen(canvas, "SubscriptionDone", PresenterScreen.Type.Modal);
            done.gameObject.AddComponent<SubscriptionModal>().submitText = Part<Text>(done.transform, "submit");

            // The package card prefab: title, store ids, duration and price.
            var prefabs = Scenes.Object("prefabs");
            // The card prefab sits under "prefabs"; the ListPresenter below uses it to make one
            // card per package.
            var card = new GameObject("package");
            card.transform.SetParent(prefabs.transform, false);
            card.AddComponent<ListItemPresenter>().field = Package("");
            Part<StringPresenter>(card.transform, "title").stringSource = Package("title");
            // The buy handler reads the Google Play id and the duration from its presenters, fills
            // the price and per texts, and opens the modals by the screen names set below.
            var buy = card.AddComponent<IAPHandler>();
            (buy.googlePlayIdPresenter = Part<StringPresenter>(card.transform, "google")).stringSource = Package("googlePlayId");
            (buy.durationPresenter = Part<StringPresenter>(card.transform, "duration")).stringSource = Package("duration");
            buy.priceTexts.Add(Part<Text>(card.transform, "price"));
            buy.durationTexts.Add(Part<Text>(card.transform, "per"));
            buy.screenLoadName = "SubscriptionLoading";
            buy.screenErrorName = "SubscriptionError";
            buy.screenCompletedName = "SubscriptionDone";
            buy.submitCompletedTranslation = "close";

            var list = Part<ListPresenter>(screen.transform, "packages");
            list.field = Package("items");
            list.listItemPrefab = card;
            restore = screen.gameObject.AddComponent<RestoreHandler>();
            restore.screenErrorName = "SubscriptionError";
            restore.screenCompletedName = "SubscriptionDone";
            trial = screen.gameObject.AddComponent<ProcessSubmit>();
            trial.requestQuery = new PresenterQueryProperty { method = "StartTrialReq" };
        }

        /// <summary>Opens the subscription screen, as the dashboard's subscription tab does, and gives its package cards once shown.</summary>
        IAPHandler[] OpenPackages()
        {
            // After the screen is loaded and active, the test calls OnScreenDisplayed on each card
            // itself.
            PresenterNavigator._OpenScreen("Subscription");
            Pump(() => screen.IsLoaded && screen.gameObject.activeSelf);
            var cards = screen.GetComponentsInChildren<IAPHandler>();
            foreach (var card in cards) card.OnScreenDisplayed();
            return cards;
        }

        static string TextOf(Component card, string name) => card.transform.Find(name).GetComponent<Text>().text;

        void LogIn(string name, string password) => Assert.Equal(LoginState.LoggedIn, Answer<LoginState>(cb => Users.Login(cb, name, password)).state);

        [Fact]
        public void PackagesShowTheServersPackagesWithTheStoresPrices()
        {
            RegisterAndLogIn();
            var card = Assert.Single(OpenPackages());
            Assert.Equal("Family, one month", TextOf(card, "title"));
            Assert.Equal("7.49 USD", TextOf(card, "price"));
            Assert.Equal("/1 month", TextOf(card, "per"));
        }

        [Fact]
        public void BuyingAnswersUnpaidAndRestoreFindsNothing()
        {
            RegisterAndLogIn();
            var card = Assert.Single(OpenPackages());
            // With no purchase queued by CompleteNextPurchase, the buy ends in the error modal
            // with UserCancelled, and the user gets no subscription.
            card.OnBuyButton();
            Pump(() => error.gameObject.activeSelf);
            Assert.Equal("UserCancelled", errorBody.text);
            Assert.False(done.gameObject.activeSelf);
            Assert.Null(Users.GetLoggedInUser().subscription);
            Assert.False(Query.HasAppSubscription(Users.GetLoggedInUser()));

            // The body is cleared and the modal hidden so that the next pump sees only the
            // restore's own result.
            errorBody.text = "";
            error.gameObject.SetActive(false);
            restore.RestoreSubscription();
            Pump(() => error.gameObject.activeSelf);
            Assert.Equal("You have no subscription to restore.", errorBody.text);
            Assert.False(done.gameObject.activeSelf);
        }

        [Fact]
        public void TeachersTrialStartIsRefused()
        {
            LogIn("teacher@school.example", "Teach123");
            OpenPackages();
            // The codes of the ProcessResponses instance are replaced so that neither trial
            // outcome shows a result modal; the test reads the outcome from the listeners instead.
            var codes = typeof(ProcessResponses).GetField("codes", BindingFlags.NonPublic | BindingFlags.Instance);
            codes.SetValue(typeof(ProcessResponses).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), new[]
            {
                new ProcessResponseCode { responseCode = EProcessResponseCode.SuccessStartTrial, showResultModal = false },
                new ProcessResponseCode { responseCode = EProcessResponseCode.ErrorStartTrial, showResultModal = false },
            });
            UIModel refused = null, started = null;
            trial.processError.AddListener(m => refused = m);
            trial.processSuccess.AddListener(m => started = m);
            trial.OnSubmit();
            Pump(() => refused != null || started != null);
            Assert.IsType<StartTrialRequest>(refused);
            Assert.Null(started);
            var teacher = Assert.IsType<Teacher>(Users.GetLoggedInUser());
            // NotEqual with true accepts both null and false for trialStarted.
            Assert.NotEqual(true, teacher.trialStarted);
            Assert.False(Query.HasSchoolSubscription(teacher));
        }

        [Fact]
        public void ACompletedPurchaseSendsItsReceiptAndTheSubscriptionComesBack()
        {
            RegisterAndLogIn();
            var card = Assert.Single(OpenPackages());
            // A receipt is queued for the next purchase, and with BillingGrants on, the server
            // answers it with a subscription to package p1.
            UnityStub.Store.CompleteNextPurchase(new GooglePlayReceipt("family_month", "GPA.1", "app", "token-1", DateTime.UtcNow));
            StandInServer.BillingGrants = true;
            card.OnBuyButton();
            Pump(() => done.gameObject.activeSelf || error.gameObject.activeSelf);
            // If the error modal opened instead, its body text becomes the failure message.
            Assert.True(done.gameObject.activeSelf, errorBody.text);
            var user = Users.GetLoggedInUser();
            Assert.Equal("p1", user.subscription.subscriptionPackage.id);
            Assert.True(Query.HasAppSubscription(user));
        }
    }
}
