/*
 * Runs the app's start sequence through Scenes.Start and checks which screen or window it ends on
 * under different login, network, server and version conditions. It also checks that texts
 * downloaded at start override the built-in translations. The base is built with startTables false
 * so each test decides when start-up happens. Process.Restart begins a new launch, and Host.Quit
 * saves tables and login between launches.
 */
using System;
using System.Linq;
using Calrorio.DataConnection;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter;
using Calrorio.Start;
using Calrorio.Tests.Helpers;
using UnityEngine;
using UnityStub;
using Xunit;

namespace Calrorio.Tests
{
    /// <summary>J1 start and J3 texts: the scenes as the start builds them, against the server stand-in.</summary>
    public class StartTests : ServerTest
    {
        public StartTests() : base(startTables: false) { }

        /// <summary>
        /// The navigator first shows a screen named FirstScreen; this pumps, with a limit of 30,
        /// until some other screen is active and returns its name.
        /// </summary>
        static string FirstScreen()
        {
            Pump(() => PresenterNavigator.GetActivePresenterScreen() is PresenterScreen s && s.name != "FirstScreen", 30);
            return PresenterNavigator.GetActivePresenterScreen().name;
        }

        [Fact]
        public void StartOpensTheIntroWhenLoggedOutAndTheProfileSelectorWhenLoggedIn()
        {
            Scenes.Start();
            Assert.Equal("AppIntroSlideshow", FirstScreen());
            // A logged-out start loads only the app scene.
            Assert.Equal(new[] { "app" }, Host.LoadedScenes);

            Assert.Equal(LoginState.LoggedIn, Answer<LoginState>(cb => Users.Login(cb, "teacher@school.example", "Teach123")).state);
            // Quitting saves the login, so the restarted start goes straight to ProfileSelector.
            Host.Quit();
            Process.Restart();
            Scenes.Start();
            Assert.Equal("ProfileSelector", FirstScreen());
        }

        /// <summary>The network up but the server refusing connections.</summary>
        static void ServerDown() => Environment.SetEnvironmentVariable("CALRORIO_API_BASE", $"http://127.0.0.1:{Loopback.FreePort()}/api/");

        [Fact]
        public void TablesAndLoginSavedOnQuitLetTheNextStartsRunOfflineAndWithTheServerDown()
        {
            Scenes.Start();
            Assert.Equal("AppIntroSlideshow", FirstScreen());
            Assert.Equal(LoginState.LoggedIn, Answer<LoginState>(cb => Users.Login(cb, "teacher@school.example", "Teach123")).state);
            Host.Quit();

            Process.Restart();
            // Offline, the start works from the tables and login saved on quit, so the book table
            // is not empty.
            Process.Online(false);
            Scenes.Start();
            Assert.Equal("ProfileSelector", FirstScreen());
            Assert.NotEmpty(DatabaseTables.bookTable.GetAll());
            Host.Quit();

            Process.Restart();
            Process.Online(true);
            // The API base points at a free loopback port, so connections are refused while the
            // network stays up.
            ServerDown();
            Scenes.Start();
            Assert.Equal("AppIntroSlideshow", FirstScreen()); // the failed token refresh logs out
        }

        [Fact]
        public void TooOldVersionShowsTheUpdateWindowAndLoadsNoScene()
        {
            // Application.version is static and shared with later tests, so it is restored in
            // finally.
            var version = Application.version;
            Application.version = "0.9";
            try
            {
                var splash = Scenes.Start();
                Pump(() => splash.mUpdateWindow.activeSelf);
                // The extra frames show that no scene gets loaded late either.
                Host.RunFrames(30);
                Assert.Empty(Host.LoadedScenes);
                Assert.True(splash.mUpdateButton.gameObject.activeSelf);
            }
            finally { Application.version = version; }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OfflineOrServerDownWithNothingCachedShowsNoInternet(bool serverDown)
        {
            // In both cases nothing was saved before, so the start has neither a cache nor a
            // server to fall back on.
            if (serverDown) ServerDown();
            else Process.Online(false);
            var splash = Scenes.Start();
            Pump(() => splash.mNoInternetWindow.activeSelf);
            Assert.Empty(Host.LoadedScenes);
        }

        [Fact]
        public void ServerTextReplacesTheBuiltInTranslation()
        {
            Scenes.Start();
            FirstScreen();
            Pump(() => DatabaseTables.textTable.GetAll().Length > 0);
            // The downloaded text must differ from the built-in English one for the same key.
            Assert.NotEqual(Translations.translations["pwd_recovery_failed"][Translations.Lang.en], TranslationManager._GetTranslation("pwd_recovery_failed"));
            Assert.Equal("We could not find that address.", TranslationManager._GetTranslation("pwd_recovery_failed"));
            Assert.Equal("Select a book", TranslationManager._GetTranslation("select_a_book"));
        }
    }
}
