/*
 * Turns a pending deep link into a screen to open when this object's screen is shown, falling back
 * to the Library screen. It opens that screen through PresenterNavigator after a half-second
 * delay.
 */
using Calrorio.Main;
using System.Collections;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter {
    public class DeepLinkLoader : MonoBehaviour {
        private static readonly float waitTime = 0.5f;
        private static readonly string defaultScreen = "Library";

        public void OnScreenDisplayed() {
            ProcessDeeplinkManager.DeepLinkScreen currentScreen = null;
            if (ProcessDeeplinkManager.Instance != null) {
                currentScreen = ProcessDeeplinkManager.Instance.ProcessDeepLink();
                // Clears the stored URL after reading it, so a later display does not act on the
                // same link again.
                ProcessDeeplinkManager.Instance.deepLinkUrl = "";
            }
            if (currentScreen == null) {
                currentScreen = new ProcessDeeplinkManager.DeepLinkScreen() { screen = defaultScreen };
            }
            StartCoroutine(OpenSelectedScreen(currentScreen));
        }

        IEnumerator OpenSelectedScreen(ProcessDeeplinkManager.DeepLinkScreen screen) {
            yield return new WaitForSeconds(waitTime);
            PresenterNavigator._OpenScreen(screen.screen, screen.query, screen.tab);
        }
    }
}
