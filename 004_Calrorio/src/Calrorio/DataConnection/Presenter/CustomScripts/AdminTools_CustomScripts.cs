/*
 * Holds navigation targets in static members, so one UI action can record where to go and a later
 * submit or navigation step can use it. AddChild keeps a redirect screen and tab, and
 * ApplyRedirect writes them into a SubmitController. AvatarPicker and BadgeBooks each capture a
 * return screen and tab, often from the active presenter screen. They later copy these into a
 * SubmitController, a StateRedirectPresenter or a direct navigation call. AvatarPicker also
 * remembers a selected child user, and it sends a child to the library or to the topic picker
 * depending on whether the child has interested topics. The setters must run before the matching
 * apply call, and no apply method resets the stored values.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter.CustomScripts {
    public class AddChild : MonoBehaviour {
        /// <summary>
        /// Static, so one value is shared by every AddChild component and survives screen changes.
        /// An empty string means no redirect is pending.
        /// </summary>
        public static string redirectToScreen = "";
        /// <summary>
        /// -1 means the tab already set on the SubmitController is kept.
        /// </summary>
        public static int redirectToScreenTab = -1;

        public void SetRedirectScreen(string screen) {
            AddChild.redirectToScreen = screen;
        }

        /// <summary>
        /// On iOS or Android the screen stored earlier stays in place; it is not cleared.
        /// </summary>
        public void SetRedirectScreenNotOnAndroidIOS(string screen) {
            if (!Query.OnIosOrAndroid()) {
                AddChild.redirectToScreen = screen;
            }
        }

        public void SetRedirectScreenTab(int tab) {
            AddChild.redirectToScreenTab = tab;
        }

        public void SetRedirectScreenTabNotOnAndroidIOS(int tab) {
            if (!Query.OnIosOrAndroid()) {
                AddChild.redirectToScreenTab = tab;
            }
        }

        /// <summary>
        /// Example: with redirectToScreen "Settings" and tab 2, submit.screen becomes "Settings"
        /// and activeTabIndex becomes 2. With tab -1, only the screen changes. Nothing is applied
        /// when no screen is stored or submit is null.
        /// </summary>
        public void ApplyRedirect(SubmitController submit) {
            if (AddChild.redirectToScreen != "" && submit != null) {
                submit.screen = AddChild.redirectToScreen;
                if (AddChild.redirectToScreenTab != -1) {
                    submit.activeTabIndex = AddChild.redirectToScreenTab;
                }
            }
        }
    }

    public class AvatarPicker : MonoBehaviour {
        public static string returnScreen { get; private set; } = "";
        public static int returnTab { get; private set; } = -1;
        public static User currentChild { get; private set; } = null;

        /// <summary>
        /// Resolves the id through the user provider and stores the user only when it is a Child. A
        /// null id or a non-child user keeps the previous currentChild.
        /// </summary>
        public void SetCurrentChild(StringPresenter stringParam) {
            string childUserId = stringParam.GetPropertyValue<string>();
            if (childUserId != null) {
                User child = DatabaseTables.userProvider.GetUser(childUserId);
                if (child is Child) { // only set to child user
                    AvatarPicker.currentChild = child;
                }
            }
        }

        /// <summary>
        /// Records the active screen's GameObject name and its tab so the flow can come back to it.
        /// With no active screen, both values reset to "" and -1.
        /// </summary>
        public void SetReturnToActivePresenterScreen() {
            PresenterScreen activePresenterScreen = PresenterNavigator.GetActivePresenterScreen();
            if (activePresenterScreen == null) {
                AvatarPicker.returnScreen = "";
                AvatarPicker.returnTab = -1;
                return;
            }

            AvatarPicker.returnScreen = activePresenterScreen.gameObject.name;
            AvatarPicker.returnTab = activePresenterScreen.GetActiveTab();
        }

        public void SetReturnScreen(string screen) {
            AvatarPicker.returnScreen = screen;
        }

        /// <summary>
        /// Static twin of SetReturnScreen for callers that have no component instance;
        /// _SetReturnTab mirrors SetReturnTab in the same way.
        /// </summary>
        public static void _SetReturnScreen(string screen) {
            AvatarPicker.returnScreen = screen;
        }

        public void SetReturnTab(int tab) {
            AvatarPicker.returnTab = tab;
        }

        public static void _SetReturnTab(int tab) {
            AvatarPicker.returnTab = tab;
        }

        /// <summary>
        /// Unlike AddChild.ApplyRedirect, this copies the tab even when it is -1, as long as a
        /// screen is stored.
        /// </summary>
        public void ApplyReturn(SubmitController submit) {
            if (AvatarPicker.returnScreen != "") {
                submit.screen = AvatarPicker.returnScreen;
                submit.activeTabIndex = AvatarPicker.returnTab;
            }
        }

        public static void OpenReturnScreen() {
            if (AvatarPicker.returnScreen != "") {
                // Opens the stored screen with null as the second argument and the stored tab.
                PresenterNavigator._OpenScreen(AvatarPicker.returnScreen, null, AvatarPicker.returnTab);
            }
        }

        /// <summary>
        /// Replaces only index 1 of redirectScreens, and only when the list has at least two
        /// entries. For example, ["A", "B"] with returnScreen "Library" becomes ["A", "Library"].
        /// </summary>
        public void ApplyReturnByState(StateRedirectPresenter stateRedirect) {
            Debug.Log("ApplyReturnByState: " + returnScreen);
            if (AvatarPicker.returnScreen != "" && stateRedirect != null && stateRedirect.redirectScreens.Count >= 2) {
                stateRedirect.redirectScreens[1] = AvatarPicker.returnScreen;
            }
        }

        public void OnSaveButton() {
        }

        /// <summary>
        /// Does nothing unless the active user is a Child and submit is given. It sends submit to
        /// "Library" when the child has at least one interested topic, or to "TopicPickerReg" when
        /// the topics are null or empty.
        /// </summary>
        public void AvatarSelectorSkip(SubmitController submit) {
            User user = DatabaseTables.userProvider.GetActiveUser();
            if (user == null)
                return;
            if (!(user is Child))
                return;
            if (submit == null)
                return;

            Child child = (Child)user;

            string[] topics = child.interestedTopics;
            bool hasTopics = false;
            if (topics != null && topics.Length > 0) {
                hasTopics = true;
            }

            submit.screen = hasTopics ? "Library" : "TopicPickerReg";
        }
        /// <summary>
        /// Uses the same topic check as AvatarSelectorSkip, but stores the chosen destination as
        /// returnScreen and sends submit to "AvatarPickInProcess" first. A later ApplyReturn or
        /// OpenReturnScreen then continues to the library or the topic picker. returnTab is left as
        /// it was.
        /// </summary>
        public void AvatarSelectorContinue(SubmitController submit) {
            User user = DatabaseTables.userProvider.GetActiveUser();
            if (user == null)
                return;
            if (!(user is Child))
                return;
            if (submit == null)
                return;

            Child child = (Child)user;

            string[] topics = child.interestedTopics;
            bool hasTopics = false;
            if (topics != null && topics.Length > 0) {
                hasTopics = true;
            }

            AvatarPicker.returnScreen = hasTopics ? "Library" : "TopicPickerReg";
            submit.screen = "AvatarPickInProcess";
        }
    }

    public class BadgeBooks : MonoBehaviour {
        public static string returnScreen { get; private set; } = "";
        public static int returnTab { get; private set; } = -1;

        public void SetReturnToActivePresenterScreen() {
            PresenterScreen activePresenterScreen = PresenterNavigator.GetActivePresenterScreen();
            if (activePresenterScreen == null) {
                BadgeBooks.returnScreen = "";
                BadgeBooks.returnTab = -1;
                return;
            }

            BadgeBooks.returnScreen = activePresenterScreen.gameObject.name;
            BadgeBooks.returnTab = activePresenterScreen.GetActiveTab();
        }

        public void SetReturnScreen(string screen) {
            BadgeBooks.returnScreen = screen;
        }

        public void ApplyReturn(SubmitController submit) {
            // Copies both values as they stand, so with nothing captured the screen becomes "" and
            // the tab -1.
            submit.screen = BadgeBooks.returnScreen;
            submit.activeTabIndex = BadgeBooks.returnTab;
        }
    }
}
