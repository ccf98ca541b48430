/*
 * Points a SubmitController at a remembered screen once, then restores its first target. All state
 * is static and shared by every instance. SetBackScreenToActiveScreen records the active screen
 * and tab only when that screen is named BookDetails.
 */
using Calrorio.DataConnection.Presenter;
using UnityEngine;

public class DashboardBack : MonoBehaviour
{
    private static string originalBackScreen = "";
    private static int originalBackTab = -1;
    private static bool originalBackScreenInited = false;
    public static string backScreen ="";
    public static int backTab = -1;
    private static bool backIsSet = false;

    public void SetBackScreenToActiveScreen()
    {
        var screen = PresenterNavigator.GetActivePresenterScreen();
        if (screen == null) { return; }
        if(screen.gameObject.name != "BookDetails") {  return; }
        backScreen = screen.gameObject.name;
        backTab = screen.GetActiveTab();
        backIsSet = true;
      
    }

    public void ApplyBackScreen(SubmitController submit)
    {
        if (submit != null)
        {
            if(backIsSet)
            {
                // The submit's own target is saved only on the first redirect, and later calls
                // reuse it. Example: a target of Home, tab 0, is redirected to BookDetails, tab 2;
                // a later call with nothing recorded puts back Home, tab 0.
                if (!originalBackScreenInited)
                {
                    originalBackScreen = submit.screen;
                    originalBackTab = submit.activeTabIndex;
                    originalBackScreenInited = true;
                }
                submit.screen = backScreen;
                submit.activeTabIndex = backTab;
                backIsSet = false;

            } else  if(originalBackScreenInited)
            {
                submit.screen = originalBackScreen;
                submit.activeTabIndex = originalBackTab;
            }
        }
    }
}
