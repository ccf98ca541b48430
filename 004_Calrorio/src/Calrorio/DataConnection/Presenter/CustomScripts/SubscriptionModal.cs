using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    /// <summary>
    /// The modal that tells how a purchase, restore or trial went. Its button runs the callback
    /// (try again) when one is set, else opens the screen it redirects to.
    /// </summary>
    public class SubscriptionModal : MonoBehaviour
    {
        public Text submitText;
        public Text bodyText;
        public string redirectToScreen = "";
        public int redirectToScreenTab = -1;
        public UnityAction callback;

        public void OnSubmit()
        {
            if (callback != null)
            {
                UnityAction retry = callback;
                callback = null;
                retry();
                return;
            }
            if (!string.IsNullOrEmpty(redirectToScreen))
            {
                PresenterNavigator._OpenScreen(redirectToScreen, null, redirectToScreenTab);
            }
        }
    }
}
