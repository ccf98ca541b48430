/*
 * Remembers, in static properties, the screen and tab that were active before the trial flow, and
 * later points a SubmitController back to them.
 */
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    public class StartTrial : MonoBehaviour
    {
        public static string returnScreen { get; private set; } = "";
        public static int returnTab { get; private set; } = -1;

        public void SetReturnToActivePresenterScreen()
        {
            var activeScreen = PresenterNavigator.GetActivePresenterScreen();
            if(activeScreen == null)
            {
                // With no active screen, the stored return is cleared, so ApplyReturn then leaves
                // the submit controller unchanged.
                returnScreen = "";
                returnTab = -1;
                return;
            }
            returnScreen = activeScreen.gameObject.name;
            returnTab = activeScreen.GetActiveTab();
        }

        public void ApplyReturn(SubmitController submit)
        {
            if(returnScreen != "")
            {
                submit.screen = returnScreen;
                submit.activeTabIndex = returnTab;
            }
        }
    }
}
