/*
 * Ends an intro slideshow. Detect acts only on the last panel, and ImmediateReturn plays the
 * next-button sound and then opens a screen. The static fields set by AppIntroRedirecter choose
 * that screen: Login if returnScreen is null, otherwise a pending nextSlideShow, otherwise
 * returnScreen.
 */
using UnityEngine;
using Calrorio.App;
using DanielLochner.Assets.SimpleScrollSnap;
using Calrorio.DataConnection.Presenter;

public class DetectSlideshowEnd : MonoBehaviour
{
    public SimpleScrollSnap scrollSnap;
    public static string returnScreen;
    public static string nextSlideShow;
    public PlayInterfaceSound nextButtonInterfaceSound;
    public void Detect()
    {
        if (scrollSnap.CurrentPanel == scrollSnap.NumberOfPanels - 1)
        {
            ImmediateReturn();
        }
    }
    public void ImmediateReturn()
    {
        nextButtonInterfaceSound.Play();
        if (returnScreen == null)
        {
            PresenterNavigator._OpenScreen("Login");
        }
        else
        {
            if (nextSlideShow != null && nextSlideShow != "")
            {
                PresenterNavigator._OpenScreen(nextSlideShow);
                // Clearing the field makes a chained slideshow play only once, so the next end
                // returns to returnScreen.
                nextSlideShow = "";
            }
            else
            {
                PresenterNavigator._OpenScreen(returnScreen);
            }
        }
    }
}
