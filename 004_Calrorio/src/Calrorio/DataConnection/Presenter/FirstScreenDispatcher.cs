/*
 * Decides which screen to open first once this object's screen is shown. OnScreenDisplayed only
 * sets a flag, and the next Update runs the decision once. It runs at once if the login state is
 * already known, or otherwise after the user provider reports the state to OnLoginStateChanged.
 * OpenFirstScreen gives a pending deep link priority, then opens the intro slideshow for users who
 * must log in or hands logged-in users to ProfileSelector.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Presenter.CustomScripts;
using Calrorio.Main;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter {
    public class FirstScreenDispatcher : MonoBehaviour {
        public static string[] screens = new string[] { "AppIntroSlideshow", "Library" };
        private static int firstScreenIndex { get; set; } = 0;
        public static bool loggedInChecked { get; set; } = false;

        public const int defaultScreenIndex = 0;
        /// <summary>
        /// 0 means idle, 1 means shown and waiting to be handled, and 2 means handled, so the check
        /// runs only once per display.
        /// </summary>
        private int displayedState = 0;

        public void OnScreenDisplayed() {
            displayedState = 1;
        }

        private void Update() {
            if (displayedState == 1) {
                if (loggedInChecked) {
                    OpenFirstScreen();
                } else {
                    DatabaseTables.userProvider.IsLoggedIn(OnLoginStateChanged);
                }
                displayedState = 2;
            }
        }

        public static void SetFirstScreen(LoginState loginState) {
            // Login states other than these two leave both the index and loggedInChecked
            // unchanged.
            switch (loginState) {
                case LoginState.LoginNeeded:
                    firstScreenIndex = 0;
                    loggedInChecked = true;
                    break;
                case LoginState.LoggedIn:
                    firstScreenIndex = 1;
                    loggedInChecked = true;
                    break;
            }
        }

        private static void OpenFirstScreen() {
            if (ProcessDeeplinkManager.Instance != null && !string.IsNullOrEmpty(ProcessDeeplinkManager.Instance.deepLinkUrl)) {
                ProcessDeeplinkManager.DeepLinkScreen currentScreen = ProcessDeeplinkManager.Instance.ProcessDeepLink();
                ProcessDeeplinkManager.Instance.deepLinkUrl = "";
                // A link that yields no screen falls through to the normal first-screen choice.
                if (currentScreen != null) {
                    PresenterNavigator._OpenScreen(currentScreen.screen, currentScreen.query, currentScreen.tab);
                    return;
                }
            }
            // An index outside screens, or one that names an empty entry, falls back to
            // screens[defaultScreenIndex].
            if (screens.Length > firstScreenIndex && screens[firstScreenIndex] != "" && screens[firstScreenIndex] != "") {
                if (firstScreenIndex == 1) {
                    ProfileSelector.ProcessLoggedInFirstScreen();
                } else {
                    PresenterNavigator._OpenScreen(screens[firstScreenIndex]);
                }
            } else {
                PresenterNavigator._OpenScreen(screens[defaultScreenIndex]);
            }
        }

        private static void OnLoginStateChanged(LoginState loginState) {
            Debug.Log("OnLoginStateChanged");
            SetFirstScreen(loginState);
            OpenFirstScreen();
        }
    }
}
